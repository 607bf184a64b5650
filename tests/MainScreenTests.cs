/*
 * These tests sign in through the welcome screen and then drive the main screen. They check the
 * baby list, the cover picture, the list's refresh menu and, for an account with no babies, the
 * no-baby panel. Each test opens its own FormMain and disposes it at the end. The engine is shared
 * through the "Engine" collection. Avatars and covers appear later, so the tests wait with
 * TestEngine.WaitFor, which keeps the UI queue running until a condition holds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using app;
using BELMEZA.NorriLor.Engine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class MainScreenTests
    {
        /// <summary>
        /// Reads the single pixel at (300, 2) of the cover image, which must be a Bitmap at least
        /// 301 pixels wide and 3 high. The tests compare one of its channels with a threshold to
        /// tell that the cover has changed.
        /// </summary>
        private static Color CoverColor(MainPanel panel)
        {
            return ((Bitmap)Ui.Find<PictureBox>(panel, "pic_cover").Image).GetPixel(300, 2);
        }

        [Fact]
        public void BabiesShowWithAvatarsAndTheChosenOnesCover()
        {
            using (FormMain form = Ui.StartSignedIn())
            {
                var list = Ui.Field<BabyListControl>(form.MainPanel, "babyListControl");
                Assert.Equal(2001, list.CurrentBaby);
                // Waits until every BabyControl's private _avatar path names a file that exists on
                // disk.
                TestEngine.WaitFor(() => list.Controls.OfType<BabyControl>().All(c => File.Exists(Ui.Field<string>(c, "_avatar"))));
                TestEngine.WaitFor(() => CoverColor(form.MainPanel).G > 200);

                BabyControl[] babies = list.Controls.OfType<BabyControl>().ToArray();
                Ui.Call(babies[0], "OnKeyUp", new KeyEventArgs(Keys.Down));
                Assert.Equal(2002, list.CurrentBaby);
                Assert.Equal(2002, Engine.Instance.User.DefaultBaby);
                TestEngine.WaitFor(() => CoverColor(form.MainPanel).B > 150);

                Ui.Call(babies[0], "OnClick", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                Assert.Equal(2001, list.CurrentBaby);
                // A null list empties the control. The Refresh menu item then loads both babies
                // again, so the test waits for BabyNum to reach 2.
                list.SetBabyList(null);
                Assert.Equal(0, list.BabyNum);
                var menu = Ui.Field<ContextMenuStrip>(list, "contextMenuStrip");
                Ui.Call(list, "contextMenuStrip_ItemClicked", menu, new ToolStripItemClickedEventArgs(menu.Items["menuItemRefresh"]));
                TestEngine.WaitFor(() => list.BabyNum == 2);
            }
        }

        [Fact]
        public void AUserWithoutBabiesSeesTheNoBabyPanel()
        {
            using (FormMain form = Ui.StartSignedIn("solo@example.com", "solo123"))
            {
                Assert.Empty(Engine.Instance.User.BabyList);
                NoBabyPanel noBaby = Ui.Field<NoBabyPanel>(form.MainPanel, "_noBabyPanel");
                Assert.True(noBaby.Visible);

                // The link opens the site: the click reaches Process.Start, which has no browser to
                // run here.
                LinkLabel link = Ui.Find<LinkLabel>(noBaby, "linkLabel1");
                // Ui.Call invokes the handler through reflection, so the Win32Exception arrives
                // wrapped in a TargetInvocationException.
                Assert.IsType<Win32Exception>(Assert.Throws<TargetInvocationException>(() => Ui.Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]))).InnerException);
            }
        }
    }
}

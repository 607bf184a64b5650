/*
 * These tests cover uploading activities for a baby. FormAddNew sends several photos as one entry,
 * and the result is checked in the cloud state that TestEngine.CloudState returns. FormUploadList
 * re-uploads a failed entry and deletes another one. The engine is shared between tests, so
 * per-baby counts from ActivityUploader are read before acting and compared after. Files made for
 * a test go into a TempFolder, which is removed when it is disposed.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using app;
using BELMEZA.NorriLor.Base;
using BELMEZA.NorriLor.Engine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class UploadTests
    {
        /// <summary>
        /// This path is resolved four folders up from the test output directory. Its JPEG files
        /// serve as photos.
        /// </summary>
        private static readonly string Photos = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/cloud/files");

        [Fact]
        public void PhotosAreUploadedAsOneEntry()
        {
            using (FormMain form = Ui.StartSignedIn())
            using (var dir = new TempFolder())
            {
                // Saves an empty 300×200 image with an 8-bit indexed pixel format as PNG, so the
                // upload includes one indexed image next to the JPEGs.
                string palette = Path.Combine(dir.Path, "palette.png");
                using (var indexed = new Bitmap(300, 200, PixelFormat.Format8bppIndexed))
                    indexed.Save(palette, ImageFormat.Png);
                string[] files = new[] { "3101_p1.jpg", "3103_p3.jpg" }.Select(f => Path.Combine(Photos, f)).Concat(new[] { palette }).ToArray();
                // A fresh Guid makes the description unique, so finding it in the cloud state
                // proves that this run uploaded it.
                string des = "two photos " + Guid.NewGuid();
                ActivityUploader uploader = Engine.Instance.ActivityUploader;
                // Three files make one entry, so the success count must rise by exactly one from
                // this starting value.
                int done = uploader.GetSucceedCount(2001);
                using (var addNew = new FormAddNew { CurrentBabyID = 2001 })
                {
                    addNew.Show();
                    // OK stays disabled until files are added.
                    Assert.False(Ui.Find<Button>(addNew, "btnOK").Enabled);
                    addNew.AddFiles(files);
                    PhotoGallery gallery = Ui.Find<PhotoGallery>(addNew, "photoGallery");
                    // Thumbnails load later, so the test waits until every PictureBox in the
                    // gallery has an image.
                    TestEngine.WaitFor(() => gallery.Controls.OfType<PictureBox>().All(p => p.Image != null));
                    Ui.Find<TextBox>(addNew, "textBoxDes").Text = des;
                    Ui.Click(addNew, "btnOK");
                    Assert.Equal(DialogResult.OK, addNew.DialogResult);
                }
                TestEngine.WaitFor(() => uploader.GetSucceedCount(2001) == done + 1);
                string state = TestEngine.CloudState();
                Assert.Contains(des, state);
                // The state is JSON text, and these checks rely on its exact spacing after
                // "name":.
                Assert.Contains("\"name\": \"3103_p3.jpg\"", state);
                Assert.Contains("\"name\": \"palette.png\"", state);
                Label tip = Ui.Find<Label>(form.MainPanel, "labelTip");
                // The tip shows the new success count through the UploadTip1 format.
                TestEngine.WaitFor(() => tip.Text == string.Format(app.Properties.Resources.UploadTip1, done + 1));
            }
        }

        [Fact]
        public void UploadListReuploadsAndDeletesAFailedEntry()
        {
            using (FormMain form = Ui.StartSignedIn())
            using (var dir = new TempFolder())
            {
                string photo = Path.Combine(dir.Path, "later.jpg");
                // Ids and times come from the current UNIX time. The single item has type 0, and
                // its data is a LocalFileData pointing at the missing photo.
                var acti = new Activity
                {
                    bid = 2002, actid = Utils.GetCurrentUNIXTime(), actiTime = Utils.GetCurrentUNIXTime(), createTime = Utils.GetCurrentUNIXTime(), des = "missing photo",
                    itemList = new System.Collections.Generic.List<ActivityItem> { new ActivityItem { type = 0, data = Json.ToJson(new LocalFileData { filePath = photo }) } }
                };
                ActivityUploader uploader = Engine.Instance.ActivityUploader;
                Engine.Instance.AddActivity(acti);
                TestEngine.WaitFor(() => uploader.GetFailedCount(2002) == 1);

                using (var list = new FormUploadList { CurrentBabyID = 2002 })
                {
                    list.Show();
                    var view = Ui.Field<ListViewEX>(list, "listViewUpload");
                    TestEngine.WaitFor(() => view.Items.Count == 1);
                    Assert.IsType<ProgressBar>(view.GetEmbeddedControl(2, 0));
                    var menu = Ui.Field<ContextMenuStrip>(list, "contextMenuUploadFailed");

                    File.Copy(Path.Combine(Photos, "3102_p2.jpg"), photo);
                    view.Items[0].Selected = true;
                    Ui.Call(list, "contextMenuUploadFailed_ItemClicked", menu, new ToolStripItemClickedEventArgs(menu.Items["menuItemReupload"]));
                    TestEngine.WaitFor(() => uploader.GetFailedCount(2002) == 0 && view.Items[0].SubItems[2].Text == "100%");
                    Assert.Null(view.GetEmbeddedControl(2, 0));
                }

                var failed = new Activity { bid = 2002, actid = acti.actid + 1, actiTime = acti.actiTime, createTime = acti.createTime, itemList = acti.itemList };
                failed.itemList[0].data = Json.ToJson(new LocalFileData { filePath = photo + ".gone" });
                failed.itemList[0].local = null;
                Engine.Instance.AddActivity(failed);
                TestEngine.WaitFor(() => uploader.GetFailedCount(2002) == 1);
                using (var list = new FormUploadList { CurrentBabyID = 2002 })
                {
                    list.Show();
                    var view = Ui.Field<ListViewEX>(list, "listViewUpload");
                    TestEngine.WaitFor(() => view.Items.Count == 2);
                    // The failed entry is the only row with an embedded control, so this finds it
                    // whatever order the rows are in.
                    int row = view.Items.Cast<ListViewItem>().Single(i => view.GetEmbeddedControl(2, i.Index) != null).Index;
                    view.Items[row].Selected = true;
                    var menu = Ui.Field<ContextMenuStrip>(list, "contextMenuUploadFailed");
                    // Delete removes the row and the failed entry at once, so the checks that
                    // follow need no wait.
                    Ui.Call(list, "contextMenuUploadFailed_ItemClicked", menu, new ToolStripItemClickedEventArgs(menu.Items["menuItemDelete"]));
                    Assert.Single(view.Items);
                    Assert.Equal(0, uploader.GetFailedCount(2002));
                }
            }
        }
    }
}

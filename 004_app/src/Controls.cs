using System.Windows.Forms;

namespace app
{
    /// <summary>
    /// The app's flat button.
    /// </summary>
    public class BTButton : Button
    {
        public BTButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderColor = Config.BorderColor;
            FlatAppearance.MouseDownBackColor = Config.MouseDownBackColor;
            FlatAppearance.MouseOverBackColor = Config.MouseOverBackColor;
        }
    }

    /// <summary>
    /// A label with a transparent background.
    /// </summary>
    public class LabelEx : Label
    {
        public LabelEx()
        {
            BackColor = System.Drawing.Color.Transparent;
        }
    }

    /// <summary>
    /// A picture box that knows the file it shows.
    /// </summary>
    public class PictureBoxEx : PictureBox
    {
        public string FileName { get; set; }
    }
}

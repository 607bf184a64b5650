/*
 * Fixed RGB colours that the forms and custom controls read from one place: the yellow title bar,
 * the background shades, and the flat buttons' border, pressed and hover colours.
 */
using System.Drawing;

namespace app
{
    /// <summary>
    /// The colours the screens share.
    /// </summary>
    public static class Config
    {
        public static readonly Color BackColorYellow = Color.FromArgb(245, 152, 46);
        public static readonly Color BackColorWhite = Color.FromArgb(248, 248, 248);
        public static readonly Color BackColorGray = Color.FromArgb(244, 244, 244);
        public static readonly Color BorderColor = Color.FromArgb(162, 162, 162);
        public static readonly Color MouseDownBackColor = Color.FromArgb(230, 230, 230);
        public static readonly Color MouseOverBackColor = Color.FromArgb(244, 244, 244);
    }
}

/*
 * Gives forms the application icon on load and a helper that paints a thin grey frame over a
 * control's whole window, border included, through a Win32 device context.
 */
namespace app
{
    public class BaseForm : System.Windows.Forms.Form
    {
        public BaseForm()
        {
        }

        protected override void OnLoad(System.EventArgs e)
        {
            // Set before base.OnLoad so that handlers of the Load event already see the icon.
            Icon = Properties.Resources.Icon;
            base.OnLoad(e);
        }

        protected void DrawBorder(System.Windows.Forms.Control control)
        {
            System.IntPtr hwnd = control.Handle;
            System.IntPtr hrgn = System.IntPtr.Zero;
            // DCX_WINDOW covers the whole window rectangle rather than just the client area.
            uint flags = (uint)((Win32API.DCX.DCX_CACHE | Win32API.DCX.DCX_LOCKWINDOWUPDATE | Win32API.DCX.DCX_WINDOW));
            System.IntPtr hdc = Win32API.GetDCEx(hwnd, hrgn, flags);
            if (hdc != System.IntPtr.Zero)
            {
                // draw a thin border around the edge of the window
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHdc(hdc))
                {
                    // DrawRectangle spans width plus one pixels, so a 100-pixel-wide control uses
                    // width 99 to draw columns 0 through 99.
                    System.Drawing.Rectangle area = new System.Drawing.Rectangle(0, 0, control.Width - 1, control.Height - 1);
                    using (System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(134, 134, 134), 1))
                    {
                        g.DrawRectangle(pen, area);
                    }
                }
                // Released only after the Graphics built on this DC has been disposed.
                Win32API.ReleaseDC(hwnd, hdc);
            }
        }
    } // class BaseForm
} // namespace app

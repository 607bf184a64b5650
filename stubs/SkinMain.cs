// Stand-in for QBBUI.SkinMain, the maker's form base class: a plain borderless form. The
// forms that derive from it draw their own title strip, close button and dragging.
using System.Windows.Forms;

namespace QBBUI
{
    public class SkinMain : Form
    {
        public SkinMain()
        {
            FormBorderStyle = FormBorderStyle.None;
        }
    }
}

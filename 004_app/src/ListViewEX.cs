using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace app
{
    /// <summary>
    /// A details ListView that hosts controls in its cells. The hosted controls sit over the list
    /// in its parent (so that the list's own drawing never covers them) and are laid over their
    /// cells again whenever the list paints, scrolls, lays out, resizes or loses a row.
    /// </summary>
    public class ListViewEX : ListView
    {
        private class EmbeddedControl
        {
            public Control Control;
            public int Column;
            public int Row;
            public int Width;
            public int Height;
        }

        private const int WM_PAINT = 0x000F;
        private const int WM_HSCROLL = 0x0114;
        private const int WM_VSCROLL = 0x0115;
        private const int WM_MOUSEWHEEL = 0x020A;

        private readonly List<EmbeddedControl> _embedded = new List<EmbeddedControl>();

        public ListViewEX()
        {
            View = View.Details;
        }

        /// <summary>
        /// Space kept between a hosted control and its cell's edges.
        /// </summary>
        public int ControlPadding { get; set; }

        /// <summary>
        /// Hosts control in the cell; a width or height of -1 takes the cell's.
        /// </summary>
        public void AddEmbeddedControl(Control control, int column, int row, int width, int height)
        {
            _embedded.Add(new EmbeddedControl { Control = control, Column = column, Row = row, Width = width, Height = height });
            (Parent ?? this).Controls.Add(control);
            PositionControls();
        }

        public Control GetEmbeddedControl(int column, int row)
        {
            foreach (EmbeddedControl ec in _embedded)
            {
                if (ec.Column == column && ec.Row == row)
                    return ec.Control;
            }
            return null;
        }

        public void RemoveEmbeddedControl(Control control)
        {
            int index = _embedded.FindIndex(ec => ec.Control == control);
            if (index < 0)
                return;
            _embedded.RemoveAt(index);
            control.Parent.Controls.Remove(control);
            control.Dispose();
        }

        /// <summary>
        /// Removes the row with its hosted controls; the controls of the rows below move up.
        /// </summary>
        public void RemoveRow(int row)
        {
            foreach (EmbeddedControl ec in _embedded.FindAll(e => e.Row == row))
                RemoveEmbeddedControl(ec.Control);
            foreach (EmbeddedControl ec in _embedded)
            {
                if (ec.Row > row)
                    ec.Row--;
            }
            Items.RemoveAt(row);
            PositionControls();
        }

        private void PositionControls()
        {
            foreach (EmbeddedControl ec in _embedded)
            {
                if (ec.Row >= Items.Count || ec.Column >= Columns.Count)
                {
                    ec.Control.Visible = false;
                    continue;
                }
                Rectangle cell = Items[ec.Row].SubItems.Count > ec.Column
                    ? Items[ec.Row].SubItems[ec.Column].Bounds
                    : Items[ec.Row].Bounds;
                if (ec.Column == 0)
                    cell.Width = Columns[0].Width;
                int width = ec.Width < 0 ? cell.Width - 2 * ControlPadding : ec.Width;
                int height = ec.Height < 0 ? cell.Height - 2 * ControlPadding : ec.Height;
                Point origin = ec.Control.Parent == this ? Point.Empty : Location;
                ec.Control.Bounds = new Rectangle(origin.X + cell.X + (cell.Width - width) / 2, origin.Y + cell.Y + (cell.Height - height) / 2, width, height);
                ec.Control.Visible = cell.Bottom > 0 && cell.Top < ClientSize.Height;
                ec.Control.BringToFront();
            }
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == WM_PAINT || m.Msg == WM_HSCROLL || m.Msg == WM_VSCROLL || m.Msg == WM_MOUSEWHEEL)
                PositionControls();
        }

        protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            PositionControls();
        }

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            PositionControls();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            PositionControls();
        }
    }
}

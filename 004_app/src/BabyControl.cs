/*
 * Shows one baby entry as a selectable row: a masked avatar, name, birthday and recorder labels,
 * and a highlight state. Setting Avatar loads the image file, crops and scales it, and writes it
 * into one reused 48x48 ARGB buffer. The mask resource becomes per-pixel alpha when its size
 * matches that buffer, and the default avatar is drawn when loading fails. Setting Checked swaps
 * the label colours, shows the side accent bar and changes the background. Left clicks and two key
 * values are passed to the owner through the BabyClick, PrevControl and NextControl events.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using BELMEZA.NorriLor.Base;
using BELMEZA.NorriLor.Engine;

namespace app
{
    public class BabyControl : UserControl
    {
        #region const val
        private static Color _normalColor = Color.FromArgb(255, 248, 248, 248);
        /// <summary>
        /// Half-transparent white, used as the background only while Checked is true.
        /// </summary>
        private static Color _checkedColor = Color.FromArgb(128, 255, 255, 255);
        private static Color _overColor = Color.FromArgb(255, 244, 244, 244);
        private static Color _fontColor_namechecked = Color.FromArgb(255, 255, 168, 17);
        /// <summary>
        /// Dark grey used for the name when unchecked and, while checked, for the birthday and
        /// recorder labels as well.
        /// </summary>
        private static Color _fontColor_nameunchecked = Color.FromArgb(255, 50, 50, 50);
        private static Color _fontColor_birthday = Color.FromArgb(255, 150, 150, 150);
        #endregion
        /// <summary>
        /// Raised only for a left mouse click on the control itself; see BabyControl_Click.
        /// </summary>
        public event EventHandler BabyClick;
        /// <summary>
        /// Raised from KeyUp when the key value is 38; NextControl is raised for 40.
        /// </summary>
        public event EventHandler PrevControl;
        public event EventHandler NextControl;


        private long _babyID;
        private bool _checked;
        /// <summary>
        /// Last path given to Avatar, kept so that setting the same path again skips a reload.
        /// </summary>
        private string _avatar;
        /// <summary>
        /// Avatar buffer owned by this control and handed to pbAvatar.Image on every load, so it is
        /// redrawn in place rather than replaced.
        /// </summary>
        private Bitmap _image;
        private Bitmap _mask;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // The avatar buffer and the mask are disposed here after the base control.
            if (disposing && _image != null)
                _image.Dispose();
            if (disposing && _mask != null)
                _mask.Dispose();
        }

        private void InitializeComponent()
        {
            this.pbAvatar = new System.Windows.Forms.PictureBox();
            this.labelName = new System.Windows.Forms.Label();
            this.labelBirthday = new System.Windows.Forms.Label();
            this.labelRecorder = new System.Windows.Forms.Label();
            this.pbLine = new System.Windows.Forms.PictureBox();
            this.pic_line = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbAvatar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbLine)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_line)).BeginInit();
            this.SuspendLayout();
            // 
            // pbAvatar
            // 
            this.pbAvatar.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.pbAvatar.Enabled = false;
            this.pbAvatar.Location = new System.Drawing.Point(20, 20);
            this.pbAvatar.Margin = new System.Windows.Forms.Padding(0);
            this.pbAvatar.Name = "pbAvatar";
            this.pbAvatar.Size = new System.Drawing.Size(48, 48);
            this.pbAvatar.TabIndex = 0;
            this.pbAvatar.TabStop = false;
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Font = new System.Drawing.Font("Microsoft YaHei", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.labelName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
            this.labelName.Location = new System.Drawing.Point(78, 20);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(40, 17);
            this.labelName.TabIndex = 0;
            this.labelName.Text = "name";
            // 
            // labelBirthday
            // 
            this.labelBirthday.AutoSize = true;
            this.labelBirthday.Font = new System.Drawing.Font("Microsoft YaHei", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.labelBirthday.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(150)))), ((int)(((byte)(150)))), ((int)(((byte)(150)))));
            this.labelBirthday.Location = new System.Drawing.Point(78, 51);
            this.labelBirthday.Margin = new System.Windows.Forms.Padding(0);
            this.labelBirthday.Name = "labelBirthday";
            this.labelBirthday.Size = new System.Drawing.Size(56, 17);
            this.labelBirthday.TabIndex = 1;
            this.labelBirthday.Text = "birthday";
            // 
            // labelRecorder
            // 
            this.labelRecorder.AutoSize = true;
            this.labelRecorder.Font = new System.Drawing.Font("Microsoft YaHei", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.labelRecorder.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(150)))), ((int)(((byte)(150)))), ((int)(((byte)(150)))));
            this.labelRecorder.Location = new System.Drawing.Point(78, 70);
            this.labelRecorder.Margin = new System.Windows.Forms.Padding(0);
            this.labelRecorder.Name = "labelRecorder";
            this.labelRecorder.Size = new System.Drawing.Size(59, 17);
            this.labelRecorder.TabIndex = 2;
            this.labelRecorder.Text = "recorder";
            // 
            // pbLine
            // 
            this.pbLine.BackgroundImage = global::app.Properties.Resources.line;
            this.pbLine.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pbLine.Location = new System.Drawing.Point(0, 107);
            this.pbLine.Margin = new System.Windows.Forms.Padding(0);
            this.pbLine.Name = "pbLine";
            this.pbLine.Size = new System.Drawing.Size(200, 1);
            this.pbLine.TabIndex = 3;
            this.pbLine.TabStop = false;
            this.pbLine.Visible = false;
            // 
            // pic_line
            // 
            this.pic_line.BackColor = app.Config.BackColorYellow;
            this.pic_line.Location = new System.Drawing.Point(0, 16);
            this.pic_line.Name = "pic_line";
            this.pic_line.Size = new System.Drawing.Size(4, 76);
            this.pic_line.TabIndex = 4;
            this.pic_line.TabStop = false;
            // 
            // BabyControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.pic_line);
            this.Controls.Add(this.pbLine);
            this.Controls.Add(this.labelRecorder);
            this.Controls.Add(this.labelBirthday);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.pbAvatar);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "BabyControl";
            this.Size = new System.Drawing.Size(200, 108);
            this.Click += new System.EventHandler(this.BabyControl_Click);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.BabyControl_KeyPressEventHandler);
            ((System.ComponentModel.ISupportInitialize)(this.pbAvatar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbLine)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_line)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        private PictureBox pbAvatar;
        private Label labelName;
        private Label labelBirthday;
        private Label labelRecorder;
        private PictureBox pbLine;
        private PictureBox pic_line;

        public BabyControl()
        {
            InitializeComponent();
            // Labels are disabled through Win32API, and their colours are set right after.
            Win32API.SetControlEnabled(labelName, false);
            Win32API.SetControlEnabled(labelBirthday, false);
            Win32API.SetControlEnabled(labelRecorder, false);
            labelName.ForeColor = _fontColor_nameunchecked;
            labelName.BackColor = Color.Transparent;
            labelBirthday.ForeColor = _fontColor_birthday;
            labelBirthday.BackColor = Color.Transparent;
            labelRecorder.ForeColor = _fontColor_birthday;
            labelRecorder.BackColor = Color.Transparent;
            pbAvatar.BackColor = Color.Transparent;
            this.BackColor = Color.Transparent;
            this.DoubleBuffered = true;
            pic_line.Visible = false;
            // Sized from pbAvatar after InitializeComponent, so it is 48x48; the mask is applied
            // only when it has exactly this size.
            _image = new Bitmap(pbAvatar.Size.Width,
                                            pbAvatar.Size.Height,
                                            System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            _mask = app.Properties.Resources.avater_mask;
        }

        public int AvatarHeight
        {
            get { return pbAvatar.Height; }
        }
        public int AvatarWidth
        {
            get { return pbAvatar.Width; }
        }
        public string Avatar
        {
            set
            {
                // The match ignores case, so "A.png" after "a.png" keeps the current image; while
                // _avatar is null, any value triggers a load, and null or empty draws the default
                // avatar.
                if (_avatar != null && _avatar.Equals(value, StringComparison.OrdinalIgnoreCase))
                    return;
                _avatar = value;
                LoadAvatar();
            }
        }
        public string BabyName
        {
            get { return labelName.Text; }
            set { labelName.Text = value; }
        }
        public string Birthday
        {
            get { return labelBirthday.Text; }
            set { labelBirthday.Text = value; }
        }
        public string Recorder
        {
            get { return labelRecorder.Text; }
            set { labelRecorder.Text = value; }
        }
        public long BabyID
        {
            get { return _babyID; }
            set { _babyID = value; }
        }
        public bool Checked
        {
            get { return _checked; }
            set
            {
                // Setting the same value does nothing, so colours are only reapplied on a real
                // change.
                if (_checked == value)
                    return;
                _checked = value;
                if (_checked)
                {
                    labelName.ForeColor = _fontColor_namechecked;
                    labelBirthday.ForeColor = _fontColor_nameunchecked;
                    labelRecorder.ForeColor = _fontColor_nameunchecked;
                    pic_line.Visible = true;
                    BackColor = _checkedColor;
                }
                else
                {
                    labelName.ForeColor = _fontColor_nameunchecked;
                    labelBirthday.ForeColor = _fontColor_birthday;
                    labelRecorder.ForeColor = _fontColor_birthday;
                    pic_line.Visible = false;
                    BackColor = Color.Transparent;
                }
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.Style &= ~0x02000000;  // turn off WS_CLIPCHILDREN
                return cp;
            }
        }

        /// <summary>
        /// Draws image scaled into a width x height area at the origin; a non-matching image is
        /// cropped to its centred square first, so it is never stretched unevenly.
        /// </summary>
        private void DrawImage(Graphics graphics, int width, int height, Image image)
        {
            graphics.CompositingQuality = CompositingQuality.HighQuality;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            if (image.Width != width || image.Height != height)
            {
                //不相等
                int size = Math.Min(image.Width, image.Height);
                // Centred crop, e.g. a 64x48 image gives size 48, x = 8, y = 0, and the 48x48
                // middle part is scaled into the target.
                int x = (image.Width - size) / 2;
                int y = (image.Height - size) / 2;
                graphics.DrawImage(image,
                                   new Rectangle(0, 0, width, height),
                                   new Rectangle(x, y, size, size),
                                   GraphicsUnit.Pixel);
            }
            else
            {
                graphics.DrawImage(image,
                                   new Rectangle(0, 0, width, height),
                                   new Rectangle(0, 0, width, height),
                                   GraphicsUnit.Pixel);
            }
        }

        /// <summary>
        /// Builds dst pixel by pixel: colour comes from src and alpha is the inverse of the mask.
        /// The same rectangle locks all three bitmaps, so src and mask must be at least as large as
        /// dst.
        /// </summary>
        private unsafe void DrawImage(Bitmap dst, Bitmap mask, Bitmap src)
        {
            Rectangle rect = new Rectangle(0, 0, dst.Width, dst.Height);
            System.Drawing.Imaging.BitmapData dstData = dst.LockBits(rect,
                System.Drawing.Imaging.ImageLockMode.WriteOnly,
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // Locking as 24bpp hands back 3-byte BGR pixels even if the source is stored in
            // another format, which the byte offsets below rely on.
            System.Drawing.Imaging.BitmapData srcData = src.LockBits(rect,
                System.Drawing.Imaging.ImageLockMode.ReadOnly,
                System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            System.Drawing.Imaging.BitmapData maskData = mask.LockBits(rect,
                System.Drawing.Imaging.ImageLockMode.ReadOnly,
                System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            byte* pDst, pSrc, pMask;
            for (int row = 0; row < dst.Height; row++)
            {
                // Each row starts at Scan0 plus row times Stride, because a row can be padded
                // beyond width times bytes per pixel.
                pDst = (byte*)dstData.Scan0 + row * dstData.Stride;
                pSrc = (byte*)srcData.Scan0 + row * srcData.Stride;
                pMask = (byte*)maskData.Scan0 + row * maskData.Stride;
                // Both layouts store blue, green, red in that order, with ARGB adding alpha as the
                // fourth byte, so the colour bytes copy across unchanged. Alpha is 255 minus the
                // mask's first byte: a mask value of 0 gives an opaque pixel and 255 a fully
                // transparent one.
                for (int col = 0; col < dst.Width; col++)
                {
                    *(pDst + col * 4 + 3) = (byte)(255 - *(pMask + (col * 3)));
                    *(pDst + col * 4) = *(pSrc + (col * 3));
                    *(pDst + col * 4 + 1) = *(pSrc + (col * 3 + 1));
                    *(pDst + col * 4 + 2) = *(pSrc + (col * 3 + 2));
                }
            }
            dst.UnlockBits(dstData);
            src.UnlockBits(srcData);
            mask.UnlockBits(maskData);
        }

        /// <summary>
        /// Clears the buffer, then draws the file from _avatar through the mask or the plain crop
        /// path, and falls back to the default avatar if nothing was drawn.
        /// </summary>
        private void LoadAvatar()
        {
            if (_image == null)
                return;
            bool drawflag = false;
            // drawflag stays false when the path is empty, the file cannot be loaded, the resize
            // yields no Bitmap, or drawing throws, and each of these leads to the default avatar.
            using (Graphics dstGraphics = Graphics.FromImage(_image))
            {
                SolidBrush brush = new SolidBrush(Color.Transparent);
                // Copied over, not blended, so the old avatar is cleared.
                dstGraphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                dstGraphics.FillRectangle(brush, new Rectangle(0, 0, _image.Width, _image.Height));
                // Later draws go back to normal blending, so the plain DrawImage path composites
                // over the cleared pixels.
                dstGraphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                brush.Dispose();
                if (!string.IsNullOrEmpty(_avatar))
                {
                    try
                    {
                        Bitmap srcImage;
                        // The file image is disposed as soon as the resized copy exists, so the
                        // file is not held open.
                        using (Image fileImage = Image.FromFile(_avatar))
                            srcImage = ImageUtil.ResizeToFitOut(fileImage, pbAvatar.Size) as Bitmap;
                        if (srcImage != null)
                        {
                            // The mask path replaces every pixel of the buffer, which is why it
                            // needs the mask to match the buffer size exactly.
                            if (_mask != null && _mask.Width == _image.Width && _mask.Height == _image.Height)
                            {
                                DrawImage(_image, _mask, srcImage);
                            }
                            else
                            {
                                DrawImage(dstGraphics, _image.Width, _image.Height, srcImage);
                            }
                            drawflag = true;
                            srcImage.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and swallowed; the control then shows the default
                        // avatar.
                        Engine.Instance.Log(MsgType.Error, Engine.GetLogInfo(), ex);
                        Console.WriteLine("{0} Exception caught.", ex);
                    }
                }
                if (!drawflag)
                {
                    using (Bitmap defaultAvatar = app.Properties.Resources.default_avater)
                        DrawImage(dstGraphics, _image.Width, _image.Height, defaultAvatar);
                }
                // Reassigning the same buffer makes the PictureBox show the new pixels.
                pbAvatar.Image = _image;
            }
        }

        private void BabyControl_Click(object sender, EventArgs e)
        {
            // A Click that does not carry MouseEventArgs, or comes from another button, is
            // ignored.
            MouseEventArgs eClick = e as MouseEventArgs;
            if (eClick != null && eClick.Button == MouseButtons.Left)
            {
                if (BabyClick != null)
                    BabyClick(this, e);
            }
        }
        private void BabyControl_KeyPressEventHandler(object sender, KeyEventArgs e)
        {
            // Key values are compared as raw numbers; all other keys are ignored.
            if (38 == e.KeyValue)
            {
                if (PrevControl != null)
                    PrevControl(this, e);
            }
            else if (40 == e.KeyValue)
            {
                if (NextControl != null)
                    NextControl(this, e);
            }
        }
    }
}

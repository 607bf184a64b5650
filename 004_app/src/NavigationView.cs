/*
 * Shows a carousel of images that slides from one image to the next, with row of position dots
 * along the bottom. Next and Previous set a target index, record a start time and invalidate.
 * OnPaint then reads the elapsed time, draws both images at their current offset, and invalidates
 * again until the duration has passed. When the slide ends, the current index is set to the
 * wrapped target. getDrawRect finds the part of each image to draw so that it covers the control,
 * cropped around its centre.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace app
{
    public class NavigationView : Control
    {
        //滚到的动画
        #region
        /// <summary>
        /// The images
        /// </summary>
        private List<Image> _listImage;
        /// <summary>
        /// The images
        /// </summary>
        private List<Image> _listDot;
        /// <summary>
        /// Current index        
        /// </summary>
        private int _currentIndex;
        /// <summary>
        /// Wether the control is animating        
        /// </summary>
        private bool _animating;
        /// <summary>
        /// Target of the running slide, or -1 when idle. Next can push it one past the last image,
        /// and it is wrapped with modulo when read.
        /// </summary>
        private int _nextIndex = -1;
        /// <summary>
        /// Gap in pixels between the outgoing and incoming image while they slide; _duration is the
        /// slide length in milliseconds.
        /// </summary>
        private int _margin = 10;
        private int _duration = 300;
        private bool _naviDot = true;
        /// <summary>
        /// Start at        
        /// </summary>
        private long _startTime;
        /// <summary>
        /// Write-only; it does not invalidate, so the change shows at the next repaint.
        /// </summary>
        public bool navieDot
        {
            set
            {
                _naviDot = value;
            }
        }
        #endregion
        #region
        public NavigationView()
        {
            _listImage = new List<Image>();
            _listDot = new List<Image>();
            _listDot.Add(global::app.Properties.Resources.t_indicator_dot_unfocused);
            _listDot.Add(global::app.Properties.Resources.t_indicator_dot_focused);
            _currentIndex = 0;
            _animating = false;
            // Double buffering keeps the repaint on every animation frame from flickering.
            DoubleBuffered = true;
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.Selectable, false);
        }
        #endregion
        #region
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _listImage.Clear();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region
        public void AddImage(Image img)
        {
            _listImage.Add(img);
        }
        #endregion
        #region
        /// <summary>
        /// Returns a source rectangle in image pixels for a scale that covers the control. The
        /// larger of the two ratios is used, so the image fills both sides and is cropped around
        /// its centre. Example: a 200x100 control and a 400x100 image give r = 1 and a clip of
        /// (100,0,200,100); offest 50 gives (150,0,150,100).
        /// </summary>
        private Rectangle getDrawRect(int offest, Image image)
        {
            //由图片的高度和控件的高度求出缩放比例  
            int w = Width;
            int h = Height;
            int iw = image.Width;
            int ih = image.Height;
            float rw = (float)w / (float)iw;
            float rh = (float)h / (float)ih;
            float r = Math.Max(rw, rh);
            //按照长的一方更改宽度
            int nwidth = (int)(iw * r + 0.5);
            int nheight = (int)(ih * r + 0.5);
            //暂定最终的控件要截取图片的区域.
            Rectangle clip = new Rectangle((nwidth - w) / 2, (nheight - h) / 2, w, h);
            // A positive offest drops the left part of the clip, for the outgoing image. A
            // negative one shortens it from the right, for the incoming image.
            if (offest > 0)
            {
                clip.X += offest;
                clip.Width -= offest;
            }
            else if (offest < 0)
            {
                clip.Width += offest;
            }
            if (clip.Width < 0)
            {
                clip.Width = 0;
            }
            //clip区域的范围都是图片上的点，这里都按照图片进行缩放，就是按照缩放时的来回比例计算
            clip.X = (int)(clip.X / r + 0.5);
            clip.Y = (int)(clip.Y / r + 0.5);
            clip.Width = (int)(clip.Width / r + 0.5);
            clip.Height = (int)(clip.Height / r + 0.5);
            return clip;
        }
        #endregion
        #region
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            base.OnPaintBackground(e);
            if (_listImage.Count <= 0)
            {
                return;
            }
            Graphics g = e.Graphics;

            if (_animating)
            {
                //确定时间片
                long time;
                // Get elapsed time in ms
                time = DateTime.UtcNow.Ticks;
                // Ticks are 100 ns units, so dividing by TicksPerMillisecond gives whole
                // milliseconds.
                long time_offset = time - _startTime;
                time_offset /= TimeSpan.TicksPerMillisecond;

                //时间还没有到
                if (time_offset <= 0)
                {
                    Invalidate();
                    return;
                }
                //动画结束的关键时刻
                if (time_offset >= _duration)
                {
                    _animating = false;
                    // The target is wrapped here, so Next past the last image lands on index 0.
                    _currentIndex = _nextIndex % _listImage.Count;
                    _nextIndex = -1;//Reset
                }
                else
                {
                    //需要重新绘制每一个控件
                    int offest = (int)((Width + _margin) * time_offset / _duration);
                    // Modulo wraps the index while the slide past the last image to the first runs.
                    Image cur = _listImage[_currentIndex % _listImage.Count];
                    Image next = _listImage[_nextIndex % _listImage.Count];
                    Rectangle newImagerect = getDrawRect(offest, cur);
                    if (!newImagerect.IsEmpty)
                    {
                        if (Width > offest)
                        {
                            // With offest 105 on a 200-wide control, the current image keeps x 0
                            // to 95.
                            Rectangle newRec = new Rectangle(0, 0, Width - offest, Height);
                            if (!newRec.IsEmpty)
                            {
                                g.DrawImage(cur, newRec, newImagerect, GraphicsUnit.Pixel);
                            }
                        }
                    }
                    // The offset of -(Width + _margin - offest) keeps only the left part of the
                    // next image. That part is offest - _margin wide, so 95 in the example, drawn
                    // from x 105 after a 10 px gap.
                    Rectangle newImagerect1 = getDrawRect(offest - Width - _margin, next);
                    if (!newImagerect1.IsEmpty)
                    {
                        if (offest > _margin)
                        {
                            Rectangle newRec = new Rectangle(Width - offest + _margin, 0, offest - _margin, Height);
                            if (!newRec.IsEmpty)
                            {
                                g.DrawImage(next, newRec, newImagerect1, GraphicsUnit.Pixel);
                            }
                        }
                    }
                    if (_naviDot)
                    {
                        DrawDots(e);
                    }
                    // Invalidating from inside OnPaint schedules the next frame, which keeps the
                    // animation running without a timer.
                    Invalidate();
                    return;
                }
            }
            // Reached when idle or on the frame where the slide has just finished, so the final
            // image is drawn at rest.
            Image img = _listImage[_currentIndex % _listImage.Count];
            Rectangle rect = getDrawRect(0, img);
            Rectangle dstrect = new Rectangle(0, 0, Width, Height);
            g.DrawImage(img, dstrect, rect, GraphicsUnit.Pixel);
            //在imagepicturebox上绘制小圆点
            if (_naviDot)
            {
                DrawDots(e);
            }
        }
        #endregion
        #region
        protected void DrawDots(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            SolidBrush brush = new SolidBrush(Color.White);
            // Dots are R wide and start 3R apart, so the row is Count*R + (Count-1)*2R wide and is
            // centred. Example: 3 images on a 200 px control put dots at x 79, 97 and 115.
            int R = 6;
            // While sliding, this is still the outgoing image, so the focused dot changes only
            // when the slide ends.
            int index = _currentIndex % _listImage.Count;//当前图片
            int x = (Width - (_listImage.Count * R + (_listImage.Count - 1) * R * 2)) / 2;
            for (int i = 0; i < _listImage.Count; i++)
            {
                Rectangle circle = new Rectangle(x + i * R * 3, Height - 10, R, R);
                if (index == i)
                {
                    g.DrawImage(_listDot[1], circle);
                }
                else
                {
                    g.DrawImage(_listDot[0], circle);
                }
            }
            brush.Dispose();
        }
        #endregion
        #region
        #region
        /// <summary>
        /// Returns wether it's the frst image        
        /// </summary>
        /// <returns>True if it is the first image; False otherwise        </returns>
        public bool IsFirst
        {
            // While sliding, the target index is reported, so the answer matches the image about
            // to be shown.
            get
            {
                if (_animating)
                {
                    return _nextIndex == 0;
                }
                return _currentIndex == 0;
            }
        }
        public bool IsLast
        {
            get
            {
                if (_animating)
                {
                    return _nextIndex == _listImage.Count - 1;
                }
                return _currentIndex == _listImage.Count - 1;
            }
        }
        /// <summary>
        /// Move to the next image        
        /// </summary>
        public void Next()
        {
            // Calls made during a running slide are ignored, not queued.
            if (_animating)
            {
                return;
            }
            // The index is not bounded here. It wraps when the slide ends, so past the last image
            // the first one is shown and counts as the first.
            _nextIndex = _currentIndex + 1;
            // Start animating
            _animating = true;
            // Get current cTime
            _startTime = DateTime.UtcNow.Ticks;
            Invalidate();
        }
        /// <summary>
        /// Move to the previous image        
        /// </summary>
        public void Previous()
        {
            if (_animating)
            {
                return;
            }
            // Unlike Next, this does not wrap; at the first image it does nothing.
            if (_currentIndex == 0)
            {
                return;
            }
            _nextIndex = _currentIndex - 1;
            // Start animating
            _animating = true;
            // Get cTime
            _startTime = DateTime.UtcNow.Ticks;
            Invalidate();
        }
        #endregion
        #endregion
    }
}

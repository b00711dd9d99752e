/*
 * Analog clock control drawn entirely in OnPaint. A Windows Forms timer invalidates the control
 * once a second, and each repaint fills and rims a circle inside PositionRect. It then draws
 * twelve tick marks, then the hour, minute and optional second hands for the current local time.
 * Every line goes through DrawHand, which turns a fraction of a full turn into an angle measured
 * clockwise from twelve o'clock. Style chooses dark or light colors, and disposing the control
 * also disposes the timer.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MyControls
{
    /// <summary>
    /// 指针式时钟：在 PositionRect 区域内画表盘和时、分、秒针，每秒刷新
    /// </summary>
    public class VistaClock : Control
    {
        public enum VistaClockStyle
        {
            Light,
            Dark
        }

        private Timer _timer = new Timer();
        private CustomRectangle _positionRect = new CustomRectangle(0, 0, 150, 150);

        public VistaClock()
        {
            // Double buffering and user painting avoid flicker when the whole face is redrawn
            // every second.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
            ShowSecond = true;
            _timer.Interval = 1000;
            // The timer ticks on the UI thread, so Invalidate is called on the control's own
            // thread.
            _timer.Tick += (sender, e) => Invalidate();
            _timer.Start();
        }

        /// <summary>
        /// 表盘所在区域
        /// </summary>
        public CustomRectangle PositionRect
        {
            get { return _positionRect; }
            // Assigning a new rectangle repaints at once, but changing the fields of the current
            // one only shows on the next tick.
            set { _positionRect = value; Invalidate(); }
        }

        /// <summary>
        /// 秒针逐秒跳动（为 false 时随毫秒平滑走动）
        /// </summary>
        public bool SecondSpring { get; set; }

        public bool ShowSecond { get; set; }

        public VistaClockStyle Style { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // The face is inset by 2 pixels on each side so the 2-pixel rim is not clipped: the
            // default 150x150 area gives a face at (2,2) sized 146x146.
            Rectangle face = new Rectangle(_positionRect.X + 2, _positionRect.Y + 2, _positionRect.Width - 4, _positionRect.Height - 4);
            bool dark = Style == VistaClockStyle.Dark;
            using (Brush back = new SolidBrush(dark ? Color.FromArgb(40, 40, 40) : Color.WhiteSmoke))
            using (Pen rim = new Pen(dark ? Color.Silver : Color.DimGray, 2))
            {
                g.FillEllipse(back, face);
                g.DrawEllipse(rim, face);
            }
            PointF center = new PointF(face.X + face.Width / 2f, face.Y + face.Height / 2f);
            // The radius comes from the width alone; with the default face it is 73, so the ticks
            // run from 62.05 to 69.35 pixels out.
            float radius = face.Width / 2f;
            Color hands = dark ? Color.White : Color.Black;
            for (int i = 0; i < 12; i++)
            {
                // Tick i sits at i/12 of a turn, the position of hour i.
                DrawHand(g, hands, 2, center, i / 12.0, radius * 0.85f, radius * 0.95f);
            }
            DateTime now = DateTime.Now;
            // At 12.250 seconds this gives 12.25 when SecondSpring is false and 12 when it is
            // true.
            double seconds = now.Second + (SecondSpring ? 0 : now.Millisecond / 1000.0);
            // At 3:30 the hour hand is at (3 + 0.5) / 12 = 0.2917 of a turn, that is 105 degrees.
            DrawHand(g, hands, 4, center, (now.Hour % 12 + now.Minute / 60.0) / 12, 0, radius * 0.5f);
            // The minute hand uses whole seconds, so it moves in steps of 1/3600 of a turn.
            DrawHand(g, hands, 3, center, (now.Minute + now.Second / 60.0) / 60, 0, radius * 0.75f);
            if (ShowSecond)
            {
                DrawHand(g, Color.Red, 1, center, seconds / 60, 0, radius * 0.85f);
            }
        }

        private static void DrawHand(Graphics g, Color color, float width, PointF center, double turn, float from, float to)
        {
            // A turn of 0 points straight up, and a turn of 0.25 points to three o'clock.
            double angle = turn * 2 * Math.PI;
            float sin = (float)Math.Sin(angle), cos = (float)Math.Cos(angle);
            using (Pen pen = new Pen(color, width))
            {
                // Screen y grows downward, so y subtracts cos: for a quarter turn sin is 1 and cos
                // is 0, and the line points right.
                g.DrawLine(pen, center.X + from * sin, center.Y - from * cos, center.X + to * sin, center.Y - to * cos);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer holds a reference to this control through its Tick handler, so it is
                // disposed along with the control.
                _timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

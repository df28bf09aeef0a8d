using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using daldenia.PSResourceLib.Drawing;

namespace daldenia.PSResourceLib.Drawing
{
    /// <summary>
    /// A font handed out by the resource props; converts implicitly to the Font it holds.
    /// </summary>
    public class PSFont
    {
        public PSFont(Font font)
        {
            Font = font;
        }

        public Font Font { get; private set; }

        public static implicit operator Font(PSFont font)
        {
            return font.Font;
        }
    }
}

namespace daldenia.PSResourceLib
{
    /// <summary>
    /// A text measured once with the graphics it is made with, and drawn at a point.
    /// </summary>
    public class TextPainter
    {
        public TextPainter(Graphics g, PSFont font, string text)
        {
            text_ = text;
            Size = g.MeasureString(text, font);
        }

        public SizeF Size { get; private set; }

        public void Draw(Graphics g, Point location, PSFont font, Brush brush)
        {
            g.DrawString(text_, font, brush, location);
        }

        #region member variables

        private string text_;

        #endregion
    }

    public static class GraphicsLib
    {
        /// <summary>
        /// Draws the element's part of its image stretched into rec.
        /// </summary>
        public static void DrawImage(Graphics g, Rectangle rec, ImageElement image)
        {
            g.DrawImage(image.Image, rec, image.Rect, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// The rectangle inside the margin.
        /// </summary>
        public static Rectangle AddMargin(Rectangle rec, Padding margin)
        {
            return new Rectangle(
                rec.X + margin.Left,
                rec.Y + margin.Top,
                rec.Width - margin.Horizontal,
                rec.Height - margin.Vertical);
        }

        /// <summary>
        /// Clips the graphics to a rectangle until disposed, then gives the earlier clip back.
        /// </summary>
        public class ClipRegionHolder : IDisposable
        {
            public ClipRegionHolder(Graphics g, Rectangle rec)
            {
                g_ = g;
                oldClip_ = g.Clip;
                g.SetClip(rec, CombineMode.Intersect);
            }

            public void Dispose()
            {
                g_.Clip = oldClip_;
                oldClip_.Dispose();
            }

            #region member variables

            private Graphics g_;
            private Region oldClip_;

            #endregion
        }

        /// <summary>
        /// Vertically centred formats.
        /// </summary>
        public static class StringFormats
        {
            public static readonly StringFormat MiddleRight = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center };
            public static readonly StringFormat MiddleCenter = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
        }
    }

    /// <summary>
    /// Implemented by a control that paints its own background behind a child control.
    /// </summary>
    public interface IBackgroundPainter
    {
        /// <summary>
        /// Paints the background behind rec, a child's area in this control; true when done.
        /// </summary>
        bool PaintBackground(Graphics g, Rectangle rec);
    }

    public static class PSDebug
    {
        /// <summary>
        /// True only while the forms designer hosts the control, false in a running program.
        /// </summary>
        public static bool IsDesignMode
        {
            get
            {
                return LicenseManager.UsageMode == LicenseUsageMode.Designtime;
            }
        }
    }
}

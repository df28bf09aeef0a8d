/*
 * Base class for notice panels that are painted as a single off-screen image. OnPaint draws the
 * resource's "bkgnd" image and then the subclass's OnPaintFullImage into a 24-bit bitmap the size
 * of BaseBounds, and copies it, stretched, onto the client area. Freeze records the client size
 * divided by a ratio; after that, BaseBounds stays fixed and later resizes scale the image instead
 * of laying the content out again. Panels start hidden and cannot be selected.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using daldenia.PSResourceLib;

namespace daldenia.PSResourceLib.Notify
{
    [ToolboxItem(false)]
    public partial class NotifyPanel : UserControl, IBackgroundPainter
    {
        /// <summary>
        /// Protected, so only subclasses create panels. The "NotifyBase" resource is skipped in
        /// design mode, and a subclass may replace it through Resource.
        /// </summary>
        protected NotifyPanel()
        {
            InitializeComponent();

            // Together with the empty OnPaintBackground, this leaves the whole client area to
            // OnPaint, which covers it with the bitmap.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
            Visible = false;

            if (!PSDebug.IsDesignMode)
            {
                Resource = PSResource.Instance.GetControl("NotifyBase");
            }
            SizeRatio = 1;
        }

        public ResControl Resource
        {
            get
            {
                return res_;
            }
            // The background image is re-read only when the resource actually changes. Setting
            // null keeps the image that is already loaded.
            set
            {
                if (res_ != value)
                {
                    res_ = value;
                    if (res_ != null)
                    {
                        bkgndImage_ = res_.TryGetImage("bkgnd");
                    }
                }
            }
        }

        public virtual NotifyType NotifyType { get; set; }

        #region Paintings
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            var ourClientRec = ClientRectangle;

            if (DesignMode)
            {
                graphics.FillRectangle(SystemBrushes.Control, ourClientRec);
                using (var font = new Font(FontFamily.GenericSansSerif, 10))
                {
                    graphics.DrawString(
                        "NofityPanel",
                        font,
                        Brushes.Gray,
                        new Point());
                }
                return;
            }

            // While BaseBounds equals the client rectangle, the copy is one to one. After Freeze,
            // for example a 370×79 base shown in a 740×158 client, the image is scaled by two.
            using (var img = new Bitmap(BaseBounds.Width, BaseBounds.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            using (var imageGraphics = Graphics.FromImage(img))
            {
                if (bkgndImage_ != null)
                {
                    GraphicsLib.DrawImage(imageGraphics, BaseBounds, bkgndImage_);
                }

                imageGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                OnPaintFullImage(imageGraphics, BaseBounds);

                graphics.DrawImage(img, ourClientRec, BaseBounds, GraphicsUnit.Pixel);
            }
        }

        protected virtual void OnPaintFullImage(Graphics g, Rectangle rec)
        {
        }

        /// <summary>
        /// Shifts the background by -rec.X and -rec.Y, so the panel point at rec.Location lands at
        /// the origin of g. Returns true even when there is no image.
        /// </summary>
        bool IBackgroundPainter.PaintBackground(System.Drawing.Graphics g, System.Drawing.Rectangle rec)
        {
            if (bkgndImage_ != null)
            {
                var ourBounds = BaseBounds;
                GraphicsLib.DrawImage(g, new Rectangle(-rec.X, -rec.Y, ourBounds.Width, ourBounds.Height), bkgndImage_);
            }

            return true;
        }
        #endregion

        public float SizeRatio { get; set; }

        /// <summary>
        /// Until Freeze is called, this follows the live client rectangle, and a value assigned
        /// through the setter is ignored.
        /// </summary>
        public Rectangle BaseBounds
        {
            get
            {
                if (!Freezed)
                {
                    return ClientRectangle;
                }
                else
                {
                    return baseBounds_;
                }
            }
            set
            {
                baseBounds_ = value;
            }
        }

        public bool Freezed { get; private set; }

        /// <summary>
        /// Keeps the current client rectangle at ratio 1 as BaseBounds, so later sizes stretch the
        /// drawing.
        /// </summary>
        public void Freeze(float sizeRatio)
        {
            var rec = ClientRectangle;
            // Divides by the ratio to get the size at ratio 1. For example, a 740×158 client
            // frozen with ratio 2 stores 370×79.
            BaseBounds = new Rectangle(rec.X, rec.Y, (int)(rec.Width / sizeRatio), (int)(rec.Height / sizeRatio));
            Freezed = true;
        }

        #region member variables

        private ResControl res_;
        private ImageElement bkgndImage_;
        private Rectangle baseBounds_;

        #endregion
    }
}

/*
 * Shows the volume as an icon, a slider bar filled in proportion to the value, and a text label;
 * when muted, it shows a mute icon and mute text instead. Everything is placed from the
 * "VolumeNotify" resource and its "icon" and "value" sub-controls. SetRange sets the bounds that
 * the fill and labels compare against, SetVolume stores the state and repaints at once, and
 * OnPaintFullImage draws into the base class's off-screen image.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace daldenia.PSResourceLib.Notify
{
    [System.ComponentModel.ToolboxItem(false)]
    public partial class VolumeNotifyPanel : NotifyPanel
    {
        public VolumeNotifyPanel(int minVolume, int maxVolume) : this()
        {
            SetRange(minVolume, maxVolume);
        }

        public VolumeNotifyPanel()
        {
            InitializeComponent();

            if (!PSDebug.IsDesignMode)
            {
                res_ = PSResource.Instance.GetControl("VolumeNotify");
                iconRes_ = res_.GetSubControl("icon");
                valueRes_ = res_.GetSubControl("value");

                // The size comes from the resource bounds and replaces the designer size; in
                // design mode, the designer size stays.
                Size = res_.Bounds.Size;
            }
        }

        public override NotifyType NotifyType
        {
            get
            {
                return Notify.NotifyType.Volume;
            }
            // The type is fixed and any assignment throws, so this panel always passes the type
            // check in NotifyManager.SetVolumeNotify.
            set
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Painting divides by maxVolume minus minVolume whenever the volume is above the minimum,
        /// so the two bounds must differ.
        /// </summary>
        public void SetRange(int minVolume, int maxVolume)
        {
            this.minVolume_ = minVolume;
            this.maxVolume_ = maxVolume;
        }

        /// <summary>
        /// Refresh repaints synchronously, so a visible panel shows the new value before this call
        /// returns.
        /// </summary>
        public void SetVolume(bool mute, int volume)
        {
            this.mute_ = mute;
            this.volume_ = volume;

            Refresh();
        }

        protected override void OnPaintFullImage(Graphics g, Rectangle rec)
        {
            if (DesignMode)
            {
                g.FillRectangle(Brushes.White, rec);
                g.DrawString(
                    GetType().Name,
                    new Font(FontFamily.GenericSansSerif, 10),
                    Brushes.Black,
                    new Point());
                return;
            }

            if (res_ != null)
            {
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                string msg;

                {
                    // The icon keeps its own image size and is centred in the icon area. For
                    // example, an area at 10,10 of size 40×40 with a 24×24 image draws at 18,18.
                    ImageElement iconBase = mute_ ? iconRes_.GetImage("mute") : iconRes_.GetImage("nrm");
                    Rectangle r = iconRes_.Bounds;
                    r.X = r.X + ((r.Width - iconBase.Rect.Width) / 2);
                    r.Y = r.Y + ((r.Height - iconBase.Rect.Height) / 2);
                    r.Width = iconBase.Rect.Width;
                    r.Height = iconBase.Rect.Height;
                    GraphicsLib.DrawImage(g, r, iconBase);
                }

                if (mute_ == false)
                {
                    var valueBkgndImage = valueRes_.GetImage("sliderBkgnd");
                    var valueImage = valueRes_.GetImage("sliderValue");

                    Rectangle valueBkgndRec = valueRes_.Bounds;
                    GraphicsLib.DrawImage(g, valueBkgndRec, valueBkgndImage);

                    // Nothing is filled at the minimum or below, so the clip width never goes
                    // negative.
                    if (volume_ > minVolume_)
                    {
                        Rectangle imageRec = GraphicsLib.AddMargin(valueBkgndRec, valueRes_.Props.GetMargin("valueMargin"));
                        Rectangle clipRec = imageRec;
                        // The fill scales linearly using integer arithmetic, multiplying before
                        // dividing. For example, an inner width of 200, range 0 to 50 and volume
                        // 20 give 200 × 20 / 50 = 80.
                        clipRec.Width = clipRec.Width * (volume_ - minVolume_) / (maxVolume_ - minVolume_);
                        // The whole slider image is drawn into imageRec while this clip is held,
                        // so only its left clipRec portion appears.
                        using (var cl = new GraphicsLib.ClipRegionHolder(g, clipRec))
                        {
                            GraphicsLib.DrawImage(g, imageRec, valueImage);
                        }
                    }
                    // 音量値
                    if (volume_ == minVolume_)
                    {
                        // The two ends of the range show resource strings instead of numbers. Any
                        // other value, including one outside the range, is printed as a plain
                        // integer, right-aligned in valueTextRec.
                        msg = res_.Props.GetString("minVolumeMsg");
                    }
                    else if (volume_ == maxVolume_)
                    {
                        msg = res_.Props.GetString("maxVolumeMsg");
                    }
                    else
                    {
                        msg = string.Format("{0}", volume_);
                    }
                    var font = res_.Props.GetFont("font");
                    var textBrush = res_.Props.GetBrush("textBrush");
                    var valueTextRec = res_.Props.GetRect("valueTextRec");
                    g.DrawString(msg, font, textBrush, valueTextRec, GraphicsLib.StringFormats.MiddleRight);
                }
                else
                {
                    {
                        // When muted, no slider is drawn; only the mute icon above and the centred
                        // mute text appear.
                        var font = res_.Props.GetFont("font");
                        var textBrush = res_.Props.GetBrush("textBrush");
                        var muteTextRec = res_.Props.GetRect("muteTextRec");
                        msg = res_.Props.GetString("muteMsg");
                        g.DrawString(msg, font, textBrush, muteTextRec, GraphicsLib.StringFormats.MiddleCenter);
                    }
                }
            }
        }

        #region member variables

        /// <summary>
        /// Resources for the whole panel and for its icon and slider areas. In design mode all
        /// three stay null, and the res_ check skips drawing.
        /// </summary>
        ResControl res_;
        ResControl iconRes_;
        ResControl valueRes_;

        private bool mute_;
        private int volume_;
        /// <summary>
        /// These defaults give a range of 0 to 50 until SetRange is called.
        /// </summary>
        private int maxVolume_ = 50;
        private int minVolume_;

        #endregion
    }
}

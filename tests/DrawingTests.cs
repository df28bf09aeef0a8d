/*
 * Checks resource lookups and the painting of the notice panels. Each panel is rendered to a
 * bitmap and then probed by single pixels or by maps of its light pixels. Most expected geometry
 * is read from the same ResControl and ResProps entries the panels use, so the tests follow the
 * resource file's layout; only a few sizes, names and colours are fixed. Panels shown through a
 * Host need its shown form, while the frozen and background tests make a VolumeNotifyPanel alone
 * and dispose it themselves.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using daldenia.PSResourceLib.Notify;
using Xunit;

namespace daldenia.PSResourceLib.Tests
{
    public class DrawingTests
    {
        /// <summary>
        /// Read once for the whole class. The first touch of PSResource.Instance loads the file, so
        /// a missing or malformed file fails this type's initializer and with it every test here.
        /// </summary>
        private static readonly ResControl volumeRes_ = PSResource.Instance.GetControl("VolumeNotify");
        /// <summary>
        /// The exact opaque colours expected where the slider is filled and where it is empty;
        /// GetPixel on the rendered bitmap must return these values.
        /// </summary>
        private static readonly Color fill_ = Color.FromArgb(255, 160, 0);
        private static readonly Color sliderBkgnd_ = Color.FromArgb(96, 96, 96);

        [Fact]
        public void ResourceLookups()
        {
            // Bounds come from the control's bounds attribute through the Rectangle type
            // converter; only the size is fixed here, not the position.
            Assert.Equal(new Size(240, 60), volumeRes_.Bounds.Size);
            Assert.Equal(6, PSResource.Instance.GetControl("NotifyMgr").Props.GetInt("notifyInterval"));
            Assert.Equal("DejaVu Sans", volumeRes_.Props.GetFont("font").Font.Name);
            // ToArgb compares the colour value alone, because a named Color such as White does not
            // equal an unnamed one with the same channels.
            Assert.Equal(Color.White.ToArgb(), ((SolidBrush)volumeRes_.Props.GetBrush("textBrush")).Color.ToArgb());
            // Props are looked up on the sub-control that holds them, not on its parent.
            Assert.Equal(new Padding(2), volumeRes_.GetSubControl("value").Props.GetMargin("valueMargin"));

            var icon = volumeRes_.GetSubControl("icon");
            // Images are loaded whole, so Rect is the full bitmap from the origin.
            Assert.Equal(new Size(32, 32), icon.GetImage("nrm").Rect.Size);
            // A missing image name gives null from TryGetImage but KeyNotFoundException from the
            // dictionary in GetImage.
            Assert.Null(icon.TryGetImage("bkgnd"));
            Assert.Throws<KeyNotFoundException>(() => icon.GetImage("bkgnd"));
            Assert.Throws<KeyNotFoundException>(() => PSResource.Instance.GetControl("Missing"));
        }

        [Fact]
        public void MessageNoticeFitsAndShowsItsTexts()
        {
            // Every expected size is rebuilt from MsgNotify's props and measured with the view's
            // own graphics, so the checks hold for whatever fonts the file names.
            var props = PSResource.Instance.GetControl("MsgNotify").Props;
            Padding margin = props.GetMargin("margin");
            int interval = props.GetInt("titleMsgInterval");
            const string title = "Title", msg = "A much longer message line";
            using (var host = new Host())
            using (var g = host.View.CreateGraphics())
            {
                // Measured sizes are rounded up to whole pixels before the panel's size is
                // predicted.
                SizeF titleSize = g.MeasureString(title, props.GetFont("titleFont"));
                SizeF msgSize = g.MeasureString(msg, props.GetFont("msgFont"));
                int titleHeight = (int)Math.Ceiling(titleSize.Height);
                // ShowNotify returns an id, and GetNotify turns that id back into the panel.
                var panel = host.Manager.GetNotify(host.Manager.ShowNotify(NotifyType.Notify, msg, title));
                // Width follows the longer message, not the title. Height stacks the title row,
                // the titleMsgInterval gap and the message row inside the vertical margin.
                Assert.Equal(margin.Horizontal + (int)Math.Ceiling(msgSize.Width), panel.Width);
                Assert.Equal(margin.Vertical + titleHeight + interval + (int)Math.Ceiling(msgSize.Height), panel.Height);

                var bmp = Host.Render(panel);
                // The message band starts below the top margin, the title row and the gap.
                int msgTop = margin.Top + titleHeight + interval;
                // Light marks each pixel brighter than 200 in every channel with '#', so these
                // checks only prove that some light text lies in each band.
                Assert.Contains("#", Host.Light(bmp, new Rectangle(0, margin.Top, panel.Width, titleHeight)));
                Assert.Contains("#", Host.Light(bmp, new Rectangle(0, msgTop, panel.Width, panel.Height - msgTop)));
                // The resource's background image shows beside the short title.
                Assert.Equal(Color.FromArgb(32, 64, 112), bmp.GetPixel(panel.Width * 3 / 4, margin.Top + titleHeight / 2));

                // Without a title, the height holds the message alone, with no title row and no
                // interval.
                var single = host.Manager.GetNotify(host.Manager.ShowNotify(NotifyType.Error, msg));
                Assert.Equal(margin.Vertical + (int)Math.Ceiling(msgSize.Height), single.Height);
            }
        }

        [Fact]
        public void VolumePanelDrawsSliderValueAndMute()
        {
            var valueRes = volumeRes_.GetSubControl("value");
            // fill is the value sub-control's bounds shrunk by valueMargin, and y is its middle
            // row. At 25 of the range 0 to 50, the fill ends at the centre: with fill.X 10 and
            // width 100 it ends at 60, so x 57 is filled and x 63 is not.
            Rectangle fill = GraphicsLib.AddMargin(valueRes.Bounds, valueRes.Props.GetMargin("valueMargin"));
            Rectangle valueText = volumeRes_.Props.GetRect("valueTextRec");
            Rectangle icon = volumeRes_.GetSubControl("icon").Bounds;
            Point iconCentre = new Point(icon.X + icon.Width / 2, icon.Y + icon.Height / 2);
            int y = fill.Y + fill.Height / 2;
            using (var host = new Host())
            {
                host.Manager.SetVolumeNotify(new VolumeNotifyPanel(0, 50));
                var panel = (VolumeNotifyPanel)host.Manager.VolumeNotify;
                // The panel's size is expected to equal the resource bounds of VolumeNotify.
                Assert.Equal(volumeRes_.Bounds.Size, panel.Size);
                panel.SetVolume(false, 25);
                host.Manager.ShowNotify(panel);

                var bmp = Host.Render(panel);
                Assert.Equal(Color.FromArgb(0, 192, 0), bmp.GetPixel(iconCentre.X, iconCentre.Y));
                Assert.Equal(fill_, bmp.GetPixel(fill.X + fill.Width / 2 - 3, y));
                Assert.Equal(sliderBkgnd_, bmp.GetPixel(fill.X + fill.Width / 2 + 3, y));
                // The light map of the value text is kept as a string so that three volumes can be
                // compared.
                string half = Host.Light(bmp, valueText);
                Assert.Contains("#", half);

                panel.SetVolume(false, 0);
                string min = Host.Light(Host.Render(panel), valueText);
                panel.SetVolume(false, 50);
                bmp = Host.Render(panel);
                Assert.Equal(fill_, bmp.GetPixel(fill.X + fill.Width * 3 / 4, y));
                string max = Host.Light(bmp, valueText);
                // Three different maps show that the value text changes with the volume; what the
                // text says is not checked.
                Assert.Equal(3, new HashSet<string> { half, min, max }.Count);

                // Muted at the same volume, the icon pixel changes, both slider probes lose their
                // unmuted colours, and muteTextRec holds light text.
                panel.SetVolume(true, 25);
                bmp = Host.Render(panel);
                Assert.Equal(Color.FromArgb(192, 0, 0), bmp.GetPixel(iconCentre.X, iconCentre.Y));
                Assert.NotEqual(fill_, bmp.GetPixel(fill.X + fill.Width / 4, y));
                Assert.NotEqual(sliderBkgnd_, bmp.GetPixel(fill.X + fill.Width * 3 / 4, y));
                Assert.Contains("#", Host.Light(bmp, volumeRes_.Props.GetRect("muteTextRec")));
            }
        }

        [Fact]
        public void FrozenPanelStretchesItsDrawing()
        {
            using (var panel = new VolumeNotifyPanel(0, 50))
            {
                Rectangle icon = volumeRes_.GetSubControl("icon").Bounds;
                Rectangle baseBounds = panel.ClientRectangle;
                // After Freeze(1), BaseBounds keeps the unscaled client rectangle while the size
                // doubles.
                panel.Freeze(1);
                panel.Size = new Size(panel.Width * 2, panel.Height * 2);
                Assert.Equal(baseBounds, panel.BaseBounds);
                // The icon's far corner lands twice as far out.
                var bmp = Host.Render(panel);
                // The doubled icon spans 2*icon.X to 2*icon.Right. The probe at icon.Right +
                // icon.Width/2 lies outside the unscaled icon but inside the doubled one whenever
                // icon.X is at most 1.5 times icon.Width.
                Assert.Equal(Color.FromArgb(0, 192, 0), bmp.GetPixel(icon.Right + icon.Width / 2, icon.Bottom + icon.Height / 2));

                // A second Freeze keeps the first BaseBounds rather than taking the doubled size.
                panel.Freeze(2);
                Assert.Equal(baseBounds, panel.BaseBounds);
            }
        }

        [Fact]
        public void PanelPaintsBackgroundBehindChild()
        {
            using (var panel = new VolumeNotifyPanel(0, 50))
            using (var bmp = new Bitmap(panel.Width, panel.Height))
            using (var g = Graphics.FromImage(bmp))
            {
                // A child at X 100 sees the panel's background only for the panel's remaining width.
                Assert.True(((IBackgroundPainter)panel).PaintBackground(g, new Rectangle(100, 0, 50, 20)));
                // The background ends at panel.Width - 100 in the child's coordinates. Ten pixels
                // before that edge it is painted, and ten pixels past it the new bitmap stays
                // transparent, with alpha 0.
                Assert.Equal(Color.FromArgb(48, 48, 48), bmp.GetPixel(panel.Width - 100 - 10, 10));
                Assert.Equal(0, bmp.GetPixel(panel.Width - 100 + 10, 10).A);
            }
        }
    }
}

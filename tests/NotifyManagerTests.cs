/*
 * Drives a NotifyManager on a Host's shown view and checks where notices land, which ids they get
 * and when they close. Expected positions are built from the NotifyMgr props: leftOffset anchors
 * the error stack at top left, rightOffset anchors the right column, and notifyInterval is the gap
 * between stacked panels. Text notices get generated ids. A caller's panel may bring its own id,
 * and ShowNotify returns 0 for the program and volume panels. Host counts each NotifyClosed raise
 * in Closed, which several tests check after every call that may close a notice.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using daldenia.PSResourceLib.Notify;
using Xunit;

namespace daldenia.PSResourceLib.Tests
{
    public class NotifyManagerTests
    {
        /// <summary>
        /// These are the props the layout is checked against; the static fields read them once for
        /// the class.
        /// </summary>
        private static readonly ResProps mgrProps_ = PSResource.Instance.GetControl("NotifyMgr").Props;
        private static readonly Size left_ = mgrProps_.GetSize("leftOffset");
        private static readonly Size right_ = mgrProps_.GetSize("rightOffset");
        private static readonly int interval_ = mgrProps_.GetInt("notifyInterval");

        /// <summary>
        /// A notice a test can click.
        /// </summary>
        private class ClickablePanel : MessageNotifyPanel
        {
            /// <summary>
            /// The base constructor takes only a type and a message, so this notice has no title.
            /// </summary>
            public ClickablePanel() : base(NotifyType.Notify, "click me")
            {
            }

            public void PerformClick()
            {
                // OnClick is protected, so this subclass raises it to stand in for a user's click.
                OnClick(EventArgs.Empty);
            }
        }

        [Fact]
        public void TextNoticesAreLaidOutByType()
        {
            using (var host = new Host())
            {
                var manager = host.Manager;
                int error1 = manager.ShowNotify(NotifyType.Error, "first");
                int error2 = manager.ShowNotify(NotifyType.Error, "second", "Error");
                // Passing NotifyHideReason.User as the last argument keeps this notice from
                // expiring while the layout is checked.
                int notify = manager.ShowNotify(NotifyType.Notify, "note", "Title", (int)NotifyHideReason.User);
                int message = manager.ShowNotify(NotifyType.Message, "hello", "Message");

                // Generated ids are expected to have four digits and to be distinct.
                Assert.All(new[] { error1, error2, notify, message }, id => Assert.InRange(id, 1000, 9999));
                Assert.Equal(4, new[] { error1, error2, notify, message }.Distinct().Count());
                Control e1 = manager.GetNotify(error1), e2 = manager.GetNotify(error2);
                Control n = manager.GetNotify(notify), m = manager.GetNotify(message);
                Assert.All(new[] { e1, e2, n, m }, c => Assert.True(c.Visible && c is MessageNotifyPanel));
                Assert.Equal(new Point(left_), e1.Location);
                // The second error sits one interval below the first, at the same left offset.
                Assert.Equal(new Point(left_.Width, e1.Bottom + interval_), e2.Location);
                // The Notify notice is right-aligned, with its right edge rightOffset.Width in
                // from the view's edge.
                Assert.Equal(new Point(host.View.Width - right_.Width - n.Width, right_.Height), n.Location);
                Size view = host.View.ClientSize;
                // Message notices are centred, with the interval taken off the height before
                // halving. A 200 by 60 panel in an 800 by 480 view with an interval of 6 lands at
                // (300, 207).
                Assert.Equal(new Point((view.Width - m.Width) / 2, (view.Height - m.Height - interval_) / 2), m.Location);
            }
        }

        [Fact]
        public void InvalidCallsThrowArgumentException()
        {
            using (var host = new Host())
            {
                var manager = host.Manager;
                // ProgramInfo and Volume cannot be shown as text, and a null message with a null
                // title is refused.
                Assert.Throws<ArgumentException>(() => manager.ShowNotify(NotifyType.ProgramInfo, "info"));
                Assert.Throws<ArgumentException>(() => manager.ShowNotify(NotifyType.Volume, "volume"));
                Assert.Throws<ArgumentException>(() => manager.ShowNotify(NotifyType.Error, null, null));
                // The program slot refuses a Notify panel, and the volume slot refuses a
                // ProgramInfo text panel.
                Assert.Throws<ArgumentException>(() => manager.SetProgramNotify(new MessageNotifyPanel(NotifyType.Notify, "x")));
                Assert.Throws<ArgumentException>(() => manager.SetVolumeNotify(new MessageNotifyPanel(NotifyType.ProgramInfo, "x")));
                var panel = new MessageNotifyPanel(NotifyType.Notify, "x");
                // Ids of -1 and 101 are both refused, while the next test shows that 5 is
                // accepted.
                Assert.Throws<ArgumentException>(() => manager.ShowNotify(-1, panel, 0));
                Assert.Throws<ArgumentException>(() => manager.ShowNotify(101, panel, 0));
            }
        }

        [Fact]
        public void FixedPanelsStackAtTopRightAboveNotices()
        {
            using (var host = new Host())
            {
                var manager = host.Manager;
                var info = new MessageNotifyPanel(NotifyType.ProgramInfo, "Now playing", "Channel 4");
                manager.SetProgramNotify(info);
                manager.SetVolumeNotify(new VolumeNotifyPanel(0, 50));
                Assert.Same(info, manager.ProgramNotify);
                var volume = manager.VolumeNotify;
                // This is the right edge of the right column, which all fixed panels and Notify
                // notices align to.
                int right = host.View.Width - right_.Width;

                // Showing a fixed panel returns 0, not an id, and alone it takes the top anchor.
                Assert.Equal(0, manager.ShowNotify(volume));
                Assert.Equal(new Point(right - volume.Width, right_.Height), volume.Location);

                Assert.Equal(0, manager.ShowNotify(info));
                Assert.True(info.Visible);
                // Once shown, the program panel takes the anchor and pushes the volume panel one
                // interval below it.
                Assert.Equal(new Point(right - info.Width, right_.Height), info.Location);
                Assert.Equal(new Point(right - volume.Width, info.Bottom + interval_), volume.Location);
                var notify = manager.GetNotify(manager.ShowNotify(NotifyType.Notify, "below"));
                // Notify notices stack below the fixed panels in the same column.
                Assert.Equal(volume.Bottom + interval_, notify.Top);

                // Hiding the program panel moves the volume panel back to the anchor, and the
                // notice follows it up.
                manager.HideNotify(info);
                Assert.Equal(right_.Height, volume.Top);
                Assert.Equal(volume.Bottom + interval_, notify.Top);
            }
        }

        [Fact]
        public void OwnPanelsKeepTheirIds()
        {
            using (var host = new Host())
            {
                var manager = host.Manager;
                var first = new MessageNotifyPanel(NotifyType.Notify, "first");
                var second = new MessageNotifyPanel(NotifyType.Error, "second");
                // Showing the same panel again under its own id returns that id and counts no
                // close.
                Assert.Equal(5, manager.ShowNotify(5, first, (int)NotifyHideReason.User));
                Assert.Equal(5, manager.ShowNotify(5, first, (int)NotifyHideReason.User));
                Assert.Same(first, manager.GetNotify(5));
                Assert.Equal(0, host.Closed);

                // A different panel under a taken id disposes the old panel and counts as one
                // close.
                manager.ShowNotify(5, second, (int)NotifyHideReason.User);
                Assert.True(first.IsDisposed);
                Assert.Same(second, manager.GetNotify(5));
                Assert.Equal(1, host.Closed);

                var own = new MessageNotifyPanel(NotifyType.Error, "own");
                // A caller's panel shown without an id gets a generated four-digit one.
                int id = manager.ShowNotify(own);
                Assert.InRange(id, 1000, 9999);
                Assert.Same(own, manager.GetNotify(id));
                // An id with no panel gives null rather than throwing.
                Assert.Null(manager.GetNotify(6));
            }
        }

        [Fact]
        public void HideCallsCloseNotices()
        {
            using (var host = new Host())
            {
                var manager = host.Manager;
                var info = new MessageNotifyPanel(NotifyType.ProgramInfo, "info");
                manager.SetProgramNotify(info);
                manager.ShowNotify(info);
                int byId = manager.ShowNotify(NotifyType.Error, "by id");
                var byPanel = new MessageNotifyPanel(NotifyType.Notify, "by panel");
                manager.ShowNotify(byPanel);
                // Both panels carry the custom reason 7, so one HideNotifyByReason(7) closes both
                // yet raises NotifyClosed only once, taking Closed from 2 to 3.
                int custom = manager.ShowNotify(new MessageNotifyPanel(NotifyType.Error, "custom"), 7);
                manager.ShowNotify(new MessageNotifyPanel(NotifyType.Error, "custom too"), 7);
                // A message is always kept until closed, whatever reason it is shown with.
                int message = manager.ShowNotify(NotifyType.Message, "message", null, (int)NotifyHideReason.Timeout);

                // Each call that closes something raises NotifyClosed once.
                manager.HideNotify(byId);
                Assert.Equal(1, host.Closed);
                manager.HideNotify(byPanel);
                Assert.Null(manager.GetNotify(byId));
                Assert.True(byPanel.IsDisposed);
                manager.HideNotifyByReason(7);
                Assert.Null(manager.GetNotify(custom));
                Assert.Equal(3, host.Closed);
                // Nothing is closed for Timeout, so no event is raised and Closed stays at 3 until
                // the program panel is hidden.
                manager.HideNotifyByReason((int)NotifyHideReason.Timeout);
                Assert.NotNull(manager.GetNotify(message));
                manager.HideNotify(info);
                // The program panel is only hidden, not disposed, so it can be shown again.
                Assert.False(info.Visible);
                Assert.False(info.IsDisposed);
                Assert.Equal(4, host.Closed);

                // HideAllNotify closes the remaining message, which is one more close.
                manager.HideAllNotify();
                Assert.Null(manager.GetNotify(message));
                Assert.Equal(5, host.Closed);
            }
        }

        [Fact]
        public void ClickClosesNotice()
        {
            using (var host = new Host())
            {
                var panel = new ClickablePanel();
                int id = host.Manager.ShowNotify(panel);
                // A click alone removes the notice, disposes it and raises one close.
                panel.PerformClick();
                Assert.Null(host.Manager.GetNotify(id));
                Assert.True(panel.IsDisposed);
                Assert.Equal(1, host.Closed);
            }
        }

        [Fact]
        public void TimedNoticesExpire()
        {
            using (var host = new Host())
            {
                var manager = host.Manager;
                var info = new MessageNotifyPanel(NotifyType.ProgramInfo, "info");
                manager.SetProgramNotify(info);
                manager.SetVolumeNotify(new VolumeNotifyPanel(0, 50));
                manager.ShowNotify(info);
                manager.ShowNotify(manager.VolumeNotify, (int)NotifyHideReason.User);
                int error = manager.ShowNotify(NotifyType.Error, "error");
                int message = manager.ShowNotify(NotifyType.Message, "message");

                // Pumps the message loop for at most 8 seconds so that timed hiding can run. The
                // loop stops early once the program panel and the error are both gone.
                DateTime end = DateTime.Now.AddSeconds(8);
                while (DateTime.Now < end && (info.Visible || manager.GetNotify(error) != null))
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }

                Assert.False(info.Visible);
                Assert.Null(manager.GetNotify(error));
                // The volume panel was shown with the User reason, so it outlives the timeout, and
                // the message is kept as well.
                Assert.True(manager.VolumeNotify.Visible);
                Assert.NotNull(manager.GetNotify(message));
                Assert.NotEqual(0, host.Closed);
            }
        }

        [Fact]
        public void LayoutFollowsViewSizeAndRatioOffset()
        {
            using (var host = new Host())
            {
                var notify = host.Manager.GetNotify(host.Manager.ShowNotify(NotifyType.Notify, "note"));
                var error = host.Manager.GetNotify(host.Manager.ShowNotify(NotifyType.Error, "error"));

                // The view docks to fill the form, so a form resize alone re-aligns the notice to
                // the new right edge.
                host.Form.ClientSize = new Size(600, 400);
                Assert.Equal(600 - right_.Width, notify.Right);

                // Changing RatioOffset needs an explicit UpdateLayout; the offset is then added to
                // both the left and the right anchors.
                host.View.RatioOffset = new Size(7, 9);
                host.Manager.UpdateLayout();
                Assert.Equal(new Point(left_.Width + 7, left_.Height + 9), error.Location);
                Assert.Equal(new Point(600 - right_.Width + 7, right_.Height + 9), new Point(notify.Right, notify.Top));
            }
        }

        [Fact]
        public void DisposeReleasesFixedPanelsAndView()
        {
            using (var host = new Host())
            {
                var manager = host.Manager;
                var info = new MessageNotifyPanel(NotifyType.ProgramInfo, "info");
                var volume = new VolumeNotifyPanel(0, 50);
                manager.SetProgramNotify(info);
                manager.SetVolumeNotify(volume);
                var notify = manager.GetNotify(manager.ShowNotify(NotifyType.Notify, "note"));
                Point location = notify.Location;

                // Dispose disposes the program and volume panels that were set. A later view
                // resize then leaves the remaining notice where it was.
                manager.Dispose();
                Assert.True(info.IsDisposed);
                Assert.True(volume.IsDisposed);
                host.Form.ClientSize = new Size(600, 400);
                Assert.Equal(location, notify.Location);
            }
        }
    }
}

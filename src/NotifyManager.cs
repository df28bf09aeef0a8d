/*
 * Manages the notices shown over a PSView. There are two fixed panels, program info and volume,
 * that are registered once and only ever hidden. Any number of transient panels are tracked in
 * notifyData_ by id, added to the view on show and disposed when hidden. The ShowNotify overloads
 * funnel into showNotify, which records a deadline, lays the panel out and enables a one-second
 * timer. timer__Tick hides expired panels, and checkRunTimer stops the timer when nothing timed is
 * left. Hide paths raise NotifyClosed and rerun updateLayout, which stacks errors top-left,
 * notices and fixed panels top-right, and messages centred.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using daldenia.PSResourceLib.Controls;

namespace daldenia.PSResourceLib.Notify
{
    public partial class NotifyManager : IDisposable
    {
        #region public events

        public event EventHandler NotifyClosed;

        #endregion

        #region private classes

        /// <summary>
        /// Record for one transient notice: its id, its panel, its hide reason as an int (a
        /// NotifyHideReason value or any caller-defined value), and the moment after which the
        /// timer may hide it.
        /// </summary>
        private class NotifyShowData
        {
            public int NotifyId;
            public NotifyPanel Notify;
            public int HideReason;
            public DateTime HideTime;
        }

        #endregion

        #region constants

        /// <summary>
        /// Display times in milliseconds. One of these is added to DateTime.Now when a notice is
        /// shown with the Timeout reason.
        /// </summary>
        private const int PROGRAMINFO_SHOW_TIME = 5000;
        private const int VOLUME_NOTIFY_SHOW_TIME = 5000;
        private const int ERROR_NOTIFY_SHOW_TIME = 5000;
        private const int MESSAGE_NOTIFY_SHOW_TIME = 5000;

        #endregion

        #region member variables

        private PSView notifyParent_;
        private Size leftOffset_;
        private Size rightOffset_;
        private int notifyInterval_;
        private NotifyPanel progInfoPanel_;
        private NotifyPanel volumeNotifyPanel_;

        /// <summary>
        /// Transient notices in the order they were first shown. updateLayout stacks them in this
        /// order, so earlier notices sit nearer the top of their column.
        /// </summary>
        private List<NotifyShowData> notifyData_ = new List<NotifyShowData>();

        /// <summary>
        /// Deadlines for the two fixed panels are kept apart from notifyData_, because those panels
        /// are never listed there. DateTime.MaxValue means the timer never hides the panel.
        /// </summary>
        private DateTime progInfoHideTime_;
        private DateTime volumeHideTime_;

        private NotifyIDGenerator notifyIdGen_ = new NotifyIDGenerator();

        /// <summary>
        /// This is a Windows Forms timer, so ticks run on the UI thread. It polls every second, so
        /// a notice can stay up to about a second past its deadline.
        /// </summary>
        private Timer timer_ = new Timer();

        #endregion

        #region constructing/destructing

        /// <summary>
        /// Hooks the view's Resize event so notices are repositioned, and reads the two corner
        /// offsets and the stacking gap from the "NotifyMgr" resource. The timer stays disabled
        /// until a timed notice is shown.
        /// </summary>
        public NotifyManager(PSView notifyParent)
        {
            this.notifyParent_ = notifyParent;

            notifyParent_.Resize += notifyParent__Resize;

            timer_.Interval = 1000;
            timer_.Tick += timer__Tick;

            var res = PSResource.Instance.GetControl("NotifyMgr");
            leftOffset_ = res.Props.GetSize("leftOffset");
            rightOffset_ = res.Props.GetSize("rightOffset");
            notifyInterval_ = res.Props.GetInt("notifyInterval");
        }

        #region IDisposable

        /// <summary>
        /// Unhooks the handlers this class added and disposes the timer and the two fixed panels.
        /// timer_ is set to null so a repeated call skips the timer.
        /// </summary>
        public void Dispose()
        {
            if (timer_ != null)
            {
                timer_.Dispose();
                timer_ = null;
            }
            notifyParent_.Resize -= notifyParent__Resize;

            if (progInfoPanel_ != null)
            {
                progInfoPanel_.Click -= onNotifyClick;
                progInfoPanel_.Dispose();
            }
            if (volumeNotifyPanel_ != null)
            {
                volumeNotifyPanel_.Click -= onNotifyClick;
                volumeNotifyPanel_.Dispose();
            }
        }

        #endregion

        #endregion

        #region events

        private void notifyParent__Resize(object sender, EventArgs e)
        {
            UpdateLayout();
        }

        #endregion

        #region properties

        /// <summary>
        /// Registers the program-info panel. It is added to the view here and afterwards is only
        /// made invisible, never removed or disposed by the hide methods. A panel reporting another
        /// type throws ArgumentException.
        /// </summary>
        public void SetProgramNotify(NotifyPanel notifyPanel)
        {
            if (notifyPanel.NotifyType != NotifyType.ProgramInfo)
            {
                throw new ArgumentException();
            }

            progInfoPanel_ = notifyPanel;
            notifyParent_.Controls.Add(progInfoPanel_);
            progInfoPanel_.Click += onNotifyClick;
        }

        public NotifyPanel ProgramNotify
        {
            get
            {
                return progInfoPanel_;
            }
        }

        /// <summary>
        /// Same as SetProgramNotify, but for the volume panel, which must report NotifyType.Volume.
        /// VolumeNotifyPanel always does.
        /// </summary>
        public void SetVolumeNotify(NotifyPanel notifyPanel)
        {
            if (notifyPanel.NotifyType != NotifyType.Volume)
            {
                throw new ArgumentException();
            }

            volumeNotifyPanel_ = notifyPanel;
            notifyParent_.Controls.Add(volumeNotifyPanel_);
            volumeNotifyPanel_.Click += onNotifyClick;
        }

        public NotifyPanel VolumeNotify
        {
            get
            {
                return volumeNotifyPanel_;
            }
        }
        #endregion

        #region events

        /// <summary>
        /// A click hides the clicked panel. A fixed panel just becomes invisible without raising
        /// NotifyClosed. A transient one is removed, disposed and reported. For an unknown sender,
        /// Find returns null, which hideNotify ignores, but NotifyClosed is still raised.
        /// </summary>
        void onNotifyClick(object sender, EventArgs e)
        {
            if (sender == progInfoPanel_)
            {
                progInfoPanel_.Visible = false;
            }
            else if (sender == volumeNotifyPanel_)
            {
                volumeNotifyPanel_.Visible = false;
            }
            else
            {
                hideNotify(notifyData_.Find(nsd => (nsd.Notify == sender)));
                raiseNotifyClosed();
            }

            UpdateLayout();
        }

        #endregion

        #region event callers

        /// <summary>
        /// Listeners learn only that some notice closed, not which one.
        /// </summary>
        private void raiseNotifyClosed()
        {
            if (NotifyClosed != null)
            {
                NotifyClosed(this, EventArgs.Empty);
            }
        }


        #endregion

        #region public things

        /// <summary>
        /// Returns null for an unknown id, and also for the fixed panels, which never receive an
        /// id.
        /// </summary>
        public NotifyPanel GetNotify(int id)
        {
            var nsd = notifyData_.Find(n => n.NotifyId == id);
            if (nsd == null)
            {
                return null;
            }

            return nsd.Notify;
        }

        public int ShowNotify(NotifyType notify, string msg)
        {
            return ShowNotify(notify, msg, null, (int)NotifyHideReason.Timeout);
        }

        public int ShowNotify(NotifyType notify, string msg, string title)
        {
            return ShowNotify(notify, msg, title, (int)NotifyHideReason.Timeout);
        }

        /// <summary>
        /// Builds a MessageNotifyPanel from the text. Program info and volume are rejected because
        /// those panels come only through SetProgramNotify and SetVolumeNotify.
        /// </summary>
        public int ShowNotify(NotifyType notify, string msg, string title, int hideReason)
        {
            if (notify == NotifyType.ProgramInfo || notify == NotifyType.Volume)
            {
                throw new ArgumentException();
            }

            return ShowNotify(new MessageNotifyPanel(notify, msg, title), hideReason);
        }

        public int ShowNotify(NotifyPanel notify)
        {
            return ShowNotify(notify, (int)NotifyHideReason.Timeout);
        }

        /// <summary>
        /// The automatic id is 1000 or more, so it cannot collide with the 0 to 100 range accepted
        /// by the explicit-id overload.
        /// </summary>
        public int ShowNotify(NotifyPanel notify, int hideReason)
        {
            return showNotify(notifyIdGen_.Generate(), notify, hideReason);
        }

        /// <summary>
        /// Explicit ids must lie between 0 and 100 inclusive. Reusing an id that is already in use
        /// replaces or refreshes that notice, as showNotify describes.
        /// </summary>
        public int ShowNotify(int id, NotifyPanel notify, int hideReason)
        {
            if (id < 0 || 100 < id)
            {
                throw new ArgumentException();
            }

            return showNotify(id, notify, hideReason);
        }

        private int showNotify(int id, NotifyPanel notify, int hideReason)
        {
            if (notify == null)
            {
                throw new ArgumentNullException();
            }

            // The fixed panels bypass notifyData_ and always return 0. Any reason other than
            // Timeout gives them a MaxValue deadline, so they stay visible until hidden
            // explicitly.
            if (notify == progInfoPanel_)
            {
                if (hideReason == (int)NotifyHideReason.Timeout)
                {
                    progInfoHideTime_ = (DateTime.Now + TimeSpan.FromMilliseconds(PROGRAMINFO_SHOW_TIME));
                }
                else
                {
                    progInfoHideTime_ = DateTime.MaxValue;
                }
                showNotify(progInfoPanel_);
                if (hideReason == (int)NotifyHideReason.Timeout)
                {
                    timer_.Enabled = true;
                }
                return 0;
            }
            if (notify == volumeNotifyPanel_)
            {
                if (hideReason == (int)NotifyHideReason.Timeout)
                {
                    volumeHideTime_ = DateTime.Now + TimeSpan.FromMilliseconds(VOLUME_NOTIFY_SHOW_TIME);
                }
                else
                {
                    volumeHideTime_ = DateTime.MaxValue;
                }
                showNotify(volumeNotifyPanel_);
                if (hideReason == (int)NotifyHideReason.Timeout)
                {
                    timer_.Enabled = true;
                }
                return 0;
            }

            int hideTime;
            // Message notices override the given reason with User and wait to be closed. A
            // ProgramInfo or Volume panel that is not the registered fixed panel falls to the
            // default case and throws.
            switch (notify.NotifyType)
            {
            case NotifyType.Notify:
                // Notify notices use the program-info display time.
                hideTime = PROGRAMINFO_SHOW_TIME;
                break;
            case NotifyType.Error:
                hideTime = ERROR_NOTIFY_SHOW_TIME;
                break;
            case NotifyType.Message:
                hideTime = -1;
                hideReason = (int)NotifyHideReason.User;
                break;
            default:
                throw new ApplicationException("unknown NotifyType specified");
            }

            // If the id belongs to a different panel, the old panel is disposed and NotifyClosed
            // is raised before the new one takes the id. The same panel under the same id only has
            // its reason and deadline refreshed, so it is not added to the controls or subscribed
            // twice.
            NotifyShowData nsd = notifyData_.Find(n => n.NotifyId == id);
            if (nsd != null && nsd.Notify != notify)
            {
                hideNotify(nsd);
                nsd = null;
                raiseNotifyClosed();
            }
            if (nsd == null)
            {
                nsd = new NotifyShowData();
                nsd.NotifyId = id;
                nsd.Notify = notify;
                // The Click subscription lets a click close the notice. The panel stays among the
                // view's controls until hideNotify removes and disposes it.
                notify.Click += onNotifyClick;
                notifyParent_.Controls.Add(notify);
                notifyData_.Add(nsd);
            }

            nsd.HideReason = hideReason;
            // hideTime -1 marks a message. MaxValue keeps it up, and because its reason is User,
            // the timer skips it in any case.
            if (hideTime == -1)
            {
                nsd.HideTime = DateTime.MaxValue;
            }
            else
            {
                nsd.HideTime = (DateTime.Now + TimeSpan.FromMilliseconds(hideTime));
            }

            showNotify(nsd.Notify);

            // Only the Timeout reason starts the timer. Notices with User or custom reasons stay
            // until a click, HideNotify, HideNotifyByReason or HideAllNotify.
            if (hideReason == (int)NotifyHideReason.Timeout)
            {
                timer_.Enabled = true;
            }

            return nsd.NotifyId;
        }

        /// <summary>
        /// Layout runs before Visible is set, with this panel passed in, so the still-hidden panel
        /// already reserves its place in the stack. BringToFront keeps it above the view's other
        /// controls.
        /// </summary>
        private void showNotify(NotifyPanel notify)
        {
            updateLayout(notify);

            notify.Visible = true;
            notify.BringToFront();
            notify.Refresh();
        }

        /// <summary>
        /// Stops the timer first. The loop ends because hideNotify removes the first entry on each
        /// pass; notifyData_ never holds the fixed panels, which could not be removed. NotifyClosed
        /// is raised once, and only if a transient notice was removed.
        /// </summary>
        public void HideAllNotify()
        {
            timer_.Stop();

            notifyParent_.SuspendLayout();
            if (progInfoPanel_ != null)
            {
                progInfoPanel_.Visible = false;
            }
            if (volumeNotifyPanel_ != null)
            {
                volumeNotifyPanel_.Visible = false;
            }

            bool hidden = false;

            while (0 < notifyData_.Count)
            {
                hideNotify(notifyData_[0]);
                hidden = true;
            }

            if (hidden)
            {
                raiseNotifyClosed();
            }

            notifyParent_.ResumeLayout();

            UpdateLayout();
        }

        /// <summary>
        /// Hides every transient notice whose stored reason equals hideReason, so one
        /// caller-defined value closes a whole group at once.
        /// </summary>
        public void HideNotifyByReason(int hideReason)
        {
            var ns = notifyData_.FindAll(nsd => (nsd.HideReason == hideReason));
            if (hideNotify(ns))
            {
                raiseNotifyClosed();
                UpdateLayout();
            }
        }

        public void HideNotify(int notifyId)
        {
            var ns = notifyData_.Find(nsd => (nsd.NotifyId == notifyId));
            if (hideNotify(ns))
            {
                raiseNotifyClosed();
                UpdateLayout();
            }
        }

        public void HideNotify(NotifyPanel notify)
        {
            if (notify == null)
            {
                throw new ArgumentNullException();
            }

            // A fixed panel is only made invisible and always raises NotifyClosed, even if it was
            // already hidden. A transient panel raises NotifyClosed only when it is found and
            // disposed.
            if (notify == progInfoPanel_ || notify == volumeNotifyPanel_)
            {
                notify.Visible = false;
                raiseNotifyClosed();
                UpdateLayout();
            }
            else if (hideNotify(notifyData_.Find(nsd => (nsd.Notify == notify))))
            {
                raiseNotifyClosed();
                UpdateLayout();
            }
        }

        /// <summary>
        /// The input is copied first so that removing entries from notifyData_ cannot disturb an
        /// enumeration over it; the later Remove then finds nothing. A null input returns false
        /// without checking the timer.
        /// </summary>
        private bool hideNotify(IEnumerable<NotifyShowData> notifies)
        {
            bool closed = false;

            if (notifies != null)
            {
                foreach (NotifyShowData nsd in new List<NotifyShowData>(notifies))
                {
                    nsd.Notify.Visible = false;
                    hideNotify(nsd);
                    notifyData_.Remove(nsd);
                    closed = true;
                }

                checkRunTimer();
            }

            return closed;
        }

        /// <summary>
        /// Only transient notices are removed, detached from the view and disposed, which yields
        /// true. A fixed panel is only hidden and yields false, so callers raise no event for it.
        /// </summary>
        private bool hideNotify(NotifyShowData nsd)
        {
            bool closed = false;

            if (nsd != null)
            {
                nsd.Notify.Visible = false;
                if (nsd.Notify != progInfoPanel_ && nsd.Notify != volumeNotifyPanel_)
                {
                    notifyData_.Remove(nsd);
                    notifyParent_.Controls.Remove(nsd.Notify);
                    nsd.Notify.Dispose();
                    closed = true;
                }
            }

            return closed;
        }
        #endregion

        #region private things

        #region event handlers

        /// <summary>
        /// Walks notifyData_ from the end because hideNotify removes entries, which would shift
        /// later indices in a forward loop. A notice shown with 5000 ms is hidden by the first tick
        /// more than five seconds later, so it lingers up to one extra second.
        /// </summary>
        private void timer__Tick(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            bool updateLayout = false;

            if (progInfoPanel_ != null && progInfoPanel_.Visible && now > progInfoHideTime_)
            {
                progInfoPanel_.Visible = false;
                updateLayout = true;
            }
            if (volumeNotifyPanel_ != null && volumeNotifyPanel_.Visible && now > volumeHideTime_)
            {
                volumeNotifyPanel_.Visible = false;
                updateLayout = true;
            }

            for (int i = notifyData_.Count - 1; i >= 0; --i)
            {
                NotifyShowData nsd = notifyData_[i];
                if (nsd.HideReason == (int)NotifyHideReason.Timeout && nsd.HideTime < now)
                {
                    hideNotify(notifyData_[i]);
                    updateLayout = true;
                }
            }

            // Runs after hiding, so the timer stops on the same tick that hid the last timed
            // notice.
            checkRunTimer();

            if (updateLayout)
            {
                raiseNotifyClosed();
                UpdateLayout();
            }
        }

        #endregion

        /// <summary>
        /// Counts every visible fixed panel, whatever its deadline, plus each transient notice with
        /// the Timeout reason. This method only ever disables the timer, so every show path must
        /// enable it itself.
        /// </summary>
        private void checkRunTimer()
        {
            int timeoutObjCount = 0;

            if (progInfoPanel_ != null && progInfoPanel_.Visible)
            {
                ++timeoutObjCount;
            }
            if (volumeNotifyPanel_ != null && volumeNotifyPanel_.Visible)
            {
                ++timeoutObjCount;
            }

            for (int i = 0; i < notifyData_.Count; ++i)
            {
                if (notifyData_[i].HideReason == (int)NotifyHideReason.Timeout)
                {
                    ++timeoutObjCount;
                }
            }

            if (timeoutObjCount == 0)
            {
                timer_.Enabled = false;
            }
        }

        #region layout

        /// <summary>
        /// Called after hides and resizes. Passing null means only fixed panels that are already
        /// visible reserve space.
        /// </summary>
        public void UpdateLayout()
        {
            updateLayout(null);
        }

        /// <summary>
        /// Places everything in one pass: first the fixed panels at the top right, then the
        /// transient notices in list order, each column moving down by the panel height plus the
        /// gap. sizeRatio is fixed at 1.0, so every scaled value equals its resource value.
        /// </summary>
        private void updateLayout(NotifyPanel visiblePanel)
        {
            Rectangle parentRec = notifyParent_.ClientRectangle;
            // The view's RatioOffset shifts both corner anchors by the same amount.
            Point topLeft = new Point(parentRec.Left, parentRec.Top) + notifyParent_.RatioOffset;
            Point topRight = new Point(parentRec.Right, parentRec.Top) + notifyParent_.RatioOffset;
            Rectangle messageRec = parentRec;
            float sizeRatio = 1.0F;

            int notifyInterval = (int)(this.notifyInterval_ * sizeRatio);

            // top-left notify : errors
            topLeft.X += (int)(leftOffset_.Width * sizeRatio);
            topLeft.Y += (int)(leftOffset_.Height * sizeRatio);

            // top-right : information
            topRight.X -= (int)(rightOffset_.Width * sizeRatio);
            topRight.Y += (int)(rightOffset_.Height * sizeRatio);

            if (progInfoPanel_ != null)
            {
                // configure ProgramInfo notify
                progInfoPanel_.Location = new Point(topRight.X - progInfoPanel_.Width, topRight.Y);
                progInfoPanel_.SizeRatio = sizeRatio;

                // A hidden fixed panel still gets a position but takes no room. The panel being
                // shown counts as visible before its Visible flag is set.
                if (progInfoPanel_.Visible || visiblePanel == progInfoPanel_)
                {
                    topRight.Y += progInfoPanel_.Height + notifyInterval;
                }
            }

            if (volumeNotifyPanel_ != null)
            {
                volumeNotifyPanel_.Location = new Point(topRight.X - volumeNotifyPanel_.Width, topRight.Y);
                volumeNotifyPanel_.SizeRatio = sizeRatio;

                if (volumeNotifyPanel_.Visible || visiblePanel == volumeNotifyPanel_)
                {
                    topRight.Y += volumeNotifyPanel_.Height + notifyInterval;
                }
            }

            // size of a message box
            int notifyWidth = 0;
            int notifyHeight = 0;
            for (int i = 0; i < notifyData_.Count; ++i)
            {
                Control notify = notifyData_[i].Notify;
                if (notifyData_[i].Notify.NotifyType == NotifyType.Message)
                {
                    notifyWidth = Math.Max(notifyWidth, notify.Width);
                    notifyHeight += notify.Height + notifyInterval;
                }
            }
            messageRec.X += (messageRec.Width - notifyWidth) / 2;
            messageRec.Y += (messageRec.Height - notifyHeight) / 2;
            messageRec.Width = notifyWidth;
            messageRec.Height = notifyHeight;

            for (int i = 0; i < notifyData_.Count; ++i)
            {
                NotifyPanel notify = notifyData_[i].Notify;
                notify.SizeRatio = sizeRatio;

                // Transient Notify notices continue below the fixed panels on the right. Any other
                // type is given no position here.
                switch (notifyData_[i].Notify.NotifyType)
                {
                case NotifyType.Error:
                    notify.Location = new Point(topLeft.X, topLeft.Y);
                    topLeft.Y += notify.Height + notifyInterval;
                    break;
                case NotifyType.Notify:
                    notify.Location = new Point(topRight.X - notify.Width, topRight.Y);
                    topRight.Y += notify.Height + notifyInterval;
                    break;
                case NotifyType.Message:
                    // Each message is centred inside the block. In the example above, the 200-wide
                    // message goes to X 300; the first message sits at Y 245 and the second at Y
                    // 305.
                    notify.Location = new Point(messageRec.X + (messageRec.Width - notify.Width) / 2, messageRec.Y);
                    messageRec.Y += notify.Height + notifyInterval;
                    break;
                }

            }
        }

        #endregion

        #endregion
    }
}

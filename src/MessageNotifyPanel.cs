/*
 * Shows a notice made of an optional title line above an optional message line, each drawn with
 * its own font and brush from the "MsgNotify" resource. The parameterless constructor loads the
 * fonts, brushes, margin and title-to-message gap. SetMessage then measures both strings, places
 * their rectangles inside the margin and sizes the control to fit. OnPaintFullImage draws each
 * non-empty string at the rectangle SetMessage chose. Until SetMessage runs, title_ and msg_ are
 * null and nothing is drawn.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace daldenia.PSResourceLib.Notify
{
    [System.ComponentModel.ToolboxItem(false)]
    public partial class MessageNotifyPanel : NotifyPanel
    {

        public MessageNotifyPanel()
        {
            InitializeComponent();

            res_ = PSResource.Instance.GetControl("MsgNotify");
            Resource = res_;

            titleFont_ = res_.Props.GetFont("titleFont");
            titleBrush_ = res_.Props.GetBrush("titleBrush");
            msgFont_ = res_.Props.GetFont("msgFont");
            msgBrush_ = res_.Props.GetBrush("msgBrush");
            margin_= res_.Props.GetMargin("margin");
            titleMsgInterval_ = res_.Props.GetInt("titleMsgInterval");
        }

        public MessageNotifyPanel(NotifyType notifyType, string msg)
            : this(notifyType, msg, null)
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the fonts, margin and interval are
        /// loaded before SetMessage measures with them.
        /// </summary>
        public MessageNotifyPanel(NotifyType notifyType, string msg, string title) : this()
        {
            NotifyType = notifyType;

            SetMessage(title, msg);
        }

        public void SetMessage(string title, string msg)
        {
            // At least one part must be non-null. An empty string passes this check but is then
            // laid out like a missing part.
            if (title == null && msg == null)
            {
                throw new ArgumentException();
            }

            title_ = title;
            msg_ = msg;

            // This Graphics is used only to measure the text, and it is released before the new
            // size is applied.
            using (Graphics g = this.CreateGraphics())
            {
                if (!string.IsNullOrEmpty(title))
                {
                    titlePainter_ = new TextPainter(g, titleFont_, title);
                    SizeF size = titlePainter_.Size;
                    titleRec_ = new Rectangle(
                        margin_.Left,
                        margin_.Top,
                        (int)Math.Ceiling(size.Width),
                        (int)Math.Ceiling(size.Height));
                }
                else
                {
                    titleRec_ = new Rectangle();
                }

                if (!string.IsNullOrEmpty(msg))
                {
                    msgPainter_ = new TextPainter(g, msgFont_, msg);
                    SizeF size = msgPainter_.Size;
                    int top;
                    // The gap below the title applies only when a title exists. For example,
                    // margin top 8, title height 20 and interval 4 place the message at top 32;
                    // with no title it sits at 8.
                    if (!string.IsNullOrEmpty(title_))
                    {
                        top = margin_.Top + titleRec_.Height + titleMsgInterval_;
                    }
                    else
                    {
                        top = margin_.Top;
                    }
                    msgRec_ = new Rectangle(
                        margin_.Left,
                        top,
                        (int)Math.Ceiling(size.Width),
                        (int)Math.Ceiling(size.Height));
                }
                else
                {
                    msgRec_ = new Rectangle();
                }

            }

            // サイズ計算
            {
                Size s = new Size();
                // Width is the wider of the two texts plus the left and right margins. A missing
                // part contributes an empty, zero-width rectangle.
                s.Width = margin_.Horizontal + Math.Max(msgRec_.Width, titleRec_.Width);
                // The interval counts only when both parts are shown. For example, vertical margin
                // 16, title 20, interval 4 and message 30 give 70; without the title the height is
                // 16 + 0 + 30 = 46.
                if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(msg))
                {
                    s.Height = margin_.Vertical + titleRec_.Height + titleMsgInterval_ + msgRec_.Height;
                }
                else
                {
                    s.Height = margin_.Vertical + titleRec_.Height + msgRec_.Height;
                }
                Size = s;
            }
        }

        protected override void OnPaintFullImage(Graphics g, Rectangle rec)
        {
            // title_ and msg_ decide which painters draw. A painter from an earlier SetMessage may
            // still be held after that part became empty, and this check keeps it from being
            // drawn.
            if (res_ != null)
            {
                if (!string.IsNullOrEmpty(title_))
                {
                    titlePainter_.Draw(g, titleRec_.Location, titleFont_, titleBrush_);
                }
                if (!string.IsNullOrEmpty(msg_))
                {
                    msgPainter_.Draw(g, msgRec_.Location, msgFont_, msgBrush_);
                }
            }
        }

        #region member variables

        private string title_;
        private string msg_;
        private TextPainter titlePainter_;
        private TextPainter msgPainter_;
        private Rectangle titleRec_;
        private Rectangle msgRec_;

        private ResControl res_;
        private daldenia.PSResourceLib.Drawing.PSFont titleFont_;
        private daldenia.PSResourceLib.Drawing.PSFont msgFont_;
        private Brush titleBrush_;
        private Brush msgBrush_;
        private Padding margin_;
        private int titleMsgInterval_;

        #endregion
    }
}

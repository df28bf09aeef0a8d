/*
 * Defines the reasons a notice can be hidden and the kinds of notice panel that NotifyManager
 * places.
 */
using System.Windows.Forms;

namespace daldenia.PSResourceLib.Notify
{
    public enum NotifyHideReason
    {
        User = 0,
        Timeout = 1,
        CustomReason = 2,
    }

    public enum NotifyType
    {
        ProgramInfo,
        Volume,
        Notify,
        Error,
        Message,
    }
}

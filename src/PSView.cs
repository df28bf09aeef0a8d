using System.Drawing;
using System.Windows.Forms;

namespace daldenia.PSResourceLib.Controls
{
    /// <summary>
    /// The view a NotifyManager puts its notices on.
    /// </summary>
    public class PSView : UserControl
    {
        /// <summary>
        /// Added to the corner anchors of the notices; empty unless a caller sets it.
        /// </summary>
        public Size RatioOffset { get; set; }
    }
}

/*
 * Hands out automatic notice ids. The counter starts at 1 and wraps at 9000, so ids start at 1001
 * and then cycle through 1000 to 9999, above the 0 to 100 range allowed for explicit ids.
 */
using System.Windows.Forms;

namespace daldenia.PSResourceLib.Notify
{
    public partial class NotifyManager
    {
        private class NotifyIDGenerator
        {
            private const int MIN_ID = 1000;
            private const int MAX_ID = 10000;

            private int nextId_ = 1;

            public NotifyIDGenerator()
            {
            }

            public int Generate()
            {
                int r = nextId_++;
                nextId_ %= (MAX_ID - MIN_ID);
                return MIN_ID + r;
            }
        }

    }
}

using System;
using System.Drawing;
using System.Windows.Forms;

using daldenia.PSResourceLib.Controls;
using daldenia.PSResourceLib.Notify;

// The notices live on one X display and in one message loop at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace daldenia.PSResourceLib.Tests
{
    /// <summary>
    /// A shown form holding a PSView with a NotifyManager on it, as the example joins them.
    /// </summary>
    internal sealed class Host : IDisposable
    {
        public Host()
        {
            Form = new Form { ClientSize = new Size(800, 480) };
            View = new PSView { Dock = DockStyle.Fill };
            Form.Controls.Add(View);
            Form.Show();
            Application.DoEvents();

            Manager = new NotifyManager(View);
            Manager.NotifyClosed += (sender, e) => ++Closed;
        }

        public Form Form { get; private set; }

        public PSView View { get; private set; }

        public NotifyManager Manager { get; private set; }

        public int Closed { get; private set; }

        public static Bitmap Render(Control control)
        {
            var bmp = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bmp, new Rectangle(Point.Empty, control.Size));
            return bmp;
        }

        /// <summary>
        /// Which pixels of rec are light, as text in the resource's white or light brushes is.
        /// </summary>
        public static string Light(Bitmap bmp, Rectangle rec)
        {
            var s = new System.Text.StringBuilder();
            for (int y = rec.Top; y < rec.Bottom; ++y)
            {
                for (int x = rec.Left; x < rec.Right; ++x)
                {
                    Color c = bmp.GetPixel(x, y);
                    s.Append(c.R > 200 && c.G > 200 && c.B > 200 ? '#' : '.');
                }
            }
            return s.ToString();
        }

        public void Dispose()
        {
            Manager.Dispose();
            Form.Dispose();
        }
    }
}

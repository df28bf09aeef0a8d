using System;
using System.Drawing;
using System.Windows.Forms;

using daldenia.PSResourceLib.Controls;

namespace daldenia.PSResourceLib.Notify.Example
{
    /// <summary>
    /// Shows every kind of notice on a view; Up and Down change the volume, M toggles mute.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            var form = new Form { Text = "Notify example", ClientSize = new Size(800, 480), KeyPreview = true };
            var view = new PSView { Dock = DockStyle.Fill };
            form.Controls.Add(view);

            var manager = new NotifyManager(view);
            var volumePanel = new VolumeNotifyPanel(0, 50);
            manager.SetVolumeNotify(volumePanel);

            bool mute = false;
            int volume = 20;
            volumePanel.SetVolume(mute, volume);

            // Shown once the view is on screen, so the stacks see which panels are visible; the text
            // panel makes its handle to measure itself, and under Mono it must join a view that has one.
            form.Shown += (sender, e) =>
            {
                manager.SetProgramNotify(new MessageNotifyPanel(NotifyType.ProgramInfo, "Now playing: the evening news", "Channel 4"));
                manager.ShowNotify(manager.ProgramNotify);
                manager.ShowNotify(manager.VolumeNotify);
                manager.ShowNotify(NotifyType.Error, "The tuner did not answer.", "Error");
                manager.ShowNotify(NotifyType.Notify, "A recording starts in 5 minutes.");
                manager.ShowNotify(NotifyType.Message, "Click a notice to close it.", "Welcome");
            };

            // Arrow keys reach KeyDown only as input keys of the focused view.
            view.PreviewKeyDown += (sender, e) => e.IsInputKey = true;
            form.KeyDown += (sender, e) =>
            {
                switch (e.KeyCode)
                {
                case Keys.Up:
                    volume = Math.Min(volume + 5, 50);
                    break;
                case Keys.Down:
                    volume = Math.Max(volume - 5, 0);
                    break;
                case Keys.M:
                    mute = !mute;
                    break;
                default:
                    return;
                }
                volumePanel.SetVolume(mute, volume);
                manager.ShowNotify(manager.VolumeNotify);
            };

            Application.Run(form);
        }
    }
}

using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace CalvaVo.FieldSoftware
{
    /// <summary>
    /// Plays the sounds the program registered (GlobalResources streams, by name).
    /// </summary>
    public interface ISoundPlayer
    {
        void Play(string name);
    }

    /// <summary>
    /// One step of a startup list shown with an icon: Execute runs its action, which sets the
    /// text, icon and error type the step ends with.
    /// </summary>
    public class RenderedProgressStep
    {
        private readonly Action<RenderedProgressStep> action;

        public RenderedProgressStep(string name, string text, Action<RenderedProgressStep> action)
        {
            Name = name;
            Text = text;
            this.action = action;
            ErrorType = ErrorType.Information;
        }

        public string Name { get; private set; }
        public string Text { get; set; }
        public string IconName { get; set; }
        public ErrorType ErrorType { get; set; }

        public void Execute()
        {
            action(this);
        }
    }
}

namespace CalvaVo.FieldSoftware.SoundPlayer
{
    /// <summary>
    /// Plays a registered .wav stream through the system's player; a name not registered plays
    /// nothing.
    /// </summary>
    public class ResourceSoundPlayer : ISoundPlayer
    {
        public void Play(string name)
        {
            var stream = GlobalResources.GetStream(name);
            if (stream == null)
                return;
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    using (stream)
                    using (var player = new System.Media.SoundPlayer(stream))
                        player.PlaySync();
                }
                catch (Exception)
                {
                    // A handheld without a sound device plays nothing.
                }
            });
        }
    }
}

namespace CalvaVo.FieldSoftware.Model
{
    /// <summary>
    /// Keeps the handheld awake while the route is read: the system idle timer is reset every few
    /// seconds between DisableSleep and EnableSleep.
    /// </summary>
    public static class PowerManipulation
    {
        private static Timer timer;

        [DllImport("coredll.dll")]
        private static extern void SystemIdleTimerReset();

        public static void DisableSleep()
        {
            lock (typeof(PowerManipulation))
            {
                if (timer == null)
                    timer = new Timer(state => SystemIdleTimerReset(), null, 0, 5000);
            }
        }

        public static void EnableSleep()
        {
            lock (typeof(PowerManipulation))
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }
    }
}

namespace CalvaVo.FieldSoftware.Messages
{
    /// <summary>
    /// The system told of a device arriving or leaving (WM_DEVICECHANGE).
    /// </summary>
    public class DeviceChanged
    {
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.Tests
{
    /// <summary>
    /// A program started by its own Main, as its users start it, in a directory of the test's own
    /// (the program's Settings.xml is there; with device rows given, it is written first). The
    /// test's steps run on the program's window once it shows; the window is closed after them
    /// (steps that make the program exit pump no more: Mono's message loop would miss the exit).
    /// Text dialogs are the program's own: each is answered with the button the test queued and
    /// kept as "caption|text"; one the test did not expect fails the run. Selection dialogs take
    /// the items the test queued.
    /// </summary>
    public class ProgramRun : ISelectionDialogDisplayer
    {
        public readonly Queue<object> Selections = new Queue<object>();
        public readonly Queue<string> Answers = new Queue<string>();
        public readonly List<string> Dialogs = new List<string>();
        /// <summary>
        /// Steps on the program's own dialog windows (BaseForm), one a tick while one shows (a text
        /// dialog a step brings up is answered between steps); a step that answers false is run
        /// again at the next tick.
        /// </summary>
        public readonly Queue<Func<Form, bool>> DialogSteps = new Queue<Func<Form, bool>>();
        private Exception error;
        private Form stepping;
        private DateTime stepStarted = DateTime.MaxValue;

        public IContainer Container { get; private set; }
        public ShellForm Shell { get; private set; }
        public bool Exited { get; private set; }

        public static void Start(string exe, string directory, IEnumerable<string> devices, Action<ProgramRun> steps, params string[] args)
        {
            var run = new ProgramRun();
            File.Delete(Path.Combine(directory, "Settings.xml"));
            // Main adds its first-run defaults under this name; a row list given here stands for them.
            Settings.DefaultAssignments.Remove("Hardware Setting");
            if (devices != null)
            {
                var settings = new Settings(Path.Combine(directory, "Settings.xml"));
                settings["DeviceDefaultsAssigned"] = bool.TrueString;
                foreach (var device in devices.Select(item => item.Split('@')))
                    settings.DeviceSettings.Add(new Dictionary<string, string> { { "Type", device[0] }, { "Port", device[1] } });
                settings.Save();
            }

            var answering = new Timer { Interval = 100 };
            answering.Tick += (sender, e) => run.Answer();
            EventHandler shown = null;
            shown = (sender, e) =>
            {
                Application.Idle -= shown;
                run.Container = IocContainer.Container.Instance;
                run.Shell = run.Container.GetInstance<ShellForm>();
                run.Container.Inject<ISelectionDialogDisplayer>(run);
                run.Container.GetInstance<IMediator>().Subscribe<ExitApplication>(message => run.Exited = true);
                answering.Start();
                try
                {
                    steps(run);
                }
                catch (Exception exception)
                {
                    run.error = run.error ?? exception;
                }
                answering.Dispose();
                if (!run.Shell.IsDisposed)
                    run.Shell.Close();
            };
            System.Threading.ThreadExceptionEventHandler failed = (sender, e) => run.error = run.error ?? e.Exception;

            var current = Environment.CurrentDirectory;
            Environment.CurrentDirectory = directory;
            Application.Idle += shown;
            Application.ThreadException += failed;
            try
            {
                Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe)).EntryPoint.Invoke(null, new object[] { args });
            }
            catch (TargetInvocationException exception)
            {
                run.error = run.error ?? exception.InnerException;
            }
            finally
            {
                Application.Idle -= shown;
                Application.ThreadException -= failed;
                Environment.CurrentDirectory = current;
            }
            if (run.error != null)
                ExceptionDispatchInfo.Capture(run.error).Throw();
        }

        private void Answer()
        {
            var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal);
            if (dialog == null || dialog == stepping)
                return;
            if (dialog is BaseForm && DialogSteps.Count > 0)
            {
                // A run that failed, or a step that waits in vain, closes the window it is on.
                if (error == null && DateTime.UtcNow - stepStarted > TimeSpan.FromSeconds(40))
                    error = new TimeoutException("A dialog step did not get there");
                if (error != null)
                {
                    dialog.Close();
                    return;
                }
                stepping = dialog;
                if (stepStarted == DateTime.MaxValue)
                    stepStarted = DateTime.UtcNow;
                try
                {
                    if (DialogSteps.Peek()(dialog))
                    {
                        DialogSteps.Dequeue();
                        stepStarted = DateTime.MaxValue;
                    }
                }
                catch (Exception exception)
                {
                    error = error ?? exception;
                    dialog.Close();
                }
                stepping = null;
                return;
            }
            // Its texts, and the boxes it has ticked (an extended status window's indicators).
            var shown = string.Join("|", All(dialog).OfType<Label>().Select(label => label.Text).Reverse().Concat(All(dialog).OfType<CheckBox>().Where(box => box.Checked).Select(box => box.Text)));
            Dialogs.Add(shown);
            var buttons = All(dialog).OfType<Button>().ToList();
            var queued = Answers.Count > 0 ? Answers.Dequeue() : null;
            var answer = buttons.FirstOrDefault(button => button.Text == queued);
            if (answer == null)
                error = error ?? new InvalidOperationException("A dialog the test did not answer: " + shown);
            (answer ?? buttons.Last()).PerformClick();
        }

        public T Select<T>(ISynchronizer owner, string caption, IEnumerable<T> items, T selected)
        {
            return (T)Selections.Dequeue();
        }

        /// <summary>
        /// Lets the window handle what is waiting; an error it met fails the test.
        /// </summary>
        public void Pump()
        {
            for (var i = 0; i < 5; i++)
                Application.DoEvents();
            if (error != null)
                throw new InvalidOperationException("The program failed", error);
        }

        public void WaitFor(Func<bool> done)
        {
            var timer = System.Diagnostics.Stopwatch.StartNew();
            while (!done())
            {
                if (timer.Elapsed > TimeSpan.FromSeconds(40))
                    throw new TimeoutException("The program did not get there; open: " + string.Join(", ", Application.OpenForms.Cast<Form>().Select(form => form.GetType().Name + (form.Modal ? " (modal)" : ""))) + "; page: " + Shell.CurrentPage + "; dialogs: " + string.Join(" / ", Dialogs));
                Pump();
                System.Threading.Thread.Sleep(100);
            }
        }

        public T Find<T>(Func<T, bool> match) where T : Control
        {
            return Find(Shell, match);
        }

        public static T Find<T>(Control window, Func<T, bool> match) where T : Control
        {
            return All(window).OfType<T>().First(match);
        }

        public static bool Shows(Control window, string text)
        {
            return All(window).Any(control => control.Visible && control.Text == text);
        }

        /// <summary>
        /// Opens a list item as a double tap does.
        /// </summary>
        public void Open(ListBox list, int index)
        {
            list.SelectedIndex = index;
            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
        }

        private static IEnumerable<Control> All(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(All(child)));
        }
    }

    internal static class TestDirectory
    {
        public static string Create()
        {
            var directory = Path.Combine(Path.GetTempPath(), "fieldsoftware-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            return directory;
        }

        /// <summary>
        /// The checkout the tests were built in.
        /// </summary>
        public static string Repository()
        {
            var directory = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(directory, "stubs")))
                directory = Path.GetDirectoryName(directory.TrimEnd('/'));
            return directory;
        }

        public static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}

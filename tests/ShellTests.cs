using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.View;
using Xunit;

namespace CalvaVo.FieldSoftware.Tests
{
    /// <summary>
    /// Dialogs that answer as the test says and remember what they showed.
    /// </summary>
    public class ScriptedDialogs : ITextDialogDisplayer, ISelectionDialogDisplayer
    {
        public readonly List<string> Captions = new List<string>();
        public TextDialogResult Answer = TextDialogResult.Yes;
        public readonly Queue<object> Selections = new Queue<object>();

        public TextDialogResult Show(string text, string caption) { return Show(text, caption, TextDialogButtons.OK); }
        public TextDialogResult Show(string text, string caption, TextDialogButtons buttons) { Captions.Add(caption); return Answer; }
        public TextDialogResult ShowOn(ISynchronizer owner, string text, string caption) { return Show(text, caption); }
        public TextDialogResult ShowOn(ISynchronizer owner, string text, string caption, TextDialogButtons buttons) { return Show(text, caption, buttons); }
        public T Select<T>(ISynchronizer owner, string caption, IEnumerable<T> items, T selected) { return (T)Selections.Dequeue(); }
    }

    /// <summary>
    /// A program's shell built from its own assemblies, as ModuleApplication builds it, with
    /// settings in a directory of the test's own and scripted dialogs.
    /// </summary>
    public class ShellHarness : IDisposable
    {
        public readonly IContainer Container;
        public readonly ShellForm Shell;
        public readonly ScriptedDialogs Dialogs = new ScriptedDialogs();
        public readonly Settings Settings;

        public ShellHarness(params string[] assemblies)
            : this(configExp => { }, assemblies)
        {
        }

        public ShellHarness(Action<ConfigurationExpression> configure, params string[] assemblies)
        {
            Settings = new Settings(Path.Combine(TestDirectory.Create(), "Settings.xml"));
            Settings["DeviceDefaultsAssigned"] = "True";
            Container = new ModuleApplication("test-" + Guid.NewGuid()).Configure(configure).BuildContainer(assemblies.Select(Assembly.Load));
            Container.Inject(Settings);
            Container.Inject<ITextDialogDisplayer>(Dialogs);
            Container.Inject<ISelectionDialogDisplayer>(Dialogs);
            Shell = Container.GetInstance<ShellForm>();
            Shell.Show();
        }

        public void Publish<T>(T message)
        {
            Container.GetInstance<IMediator>().Publish(message);
            Pump();
        }

        public void Pump()
        {
            Exception error = null;
            System.Threading.ThreadExceptionEventHandler handler = (sender, e) => error = error ?? e.Exception;
            Application.ThreadException += handler;
            for (var i = 0; i < 5; i++)
                Application.DoEvents();
            Application.ThreadException -= handler;
            if (error != null)
                throw new InvalidOperationException("The shell failed", error);
        }

        public T Find<T>(Func<T, bool> match) where T : Control
        {
            return All(Shell).OfType<T>().First(match);
        }

        private static IEnumerable<Control> All(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(All(child)));
        }

        public void Dispose()
        {
            Shell.Close();
            Shell.Dispose();
        }
    }

    [Collection("Shell")]
    public class ESeriesProgrammerShellTests
    {
        private static ShellHarness Start()
        {
            // as ESeriesProgrammer's Main configures it
            return new ShellHarness(configExp => configExp.For<IPagePresenter>().Add<TimeVerificationPagePresenter>().Named("Time Verification")
                .OnCreation(instance => instance.NextPage("E-Series Ultrasonic Splash")), "CalvaVo.FieldSoftware.ESeriesProgrammer", "CalvaVo.FieldSoftware.ESeriesProgrammer.WinForms", "ESeriesProgrammer");
        }

        [Fact]
        public void E1_TimeCheckThenSplashWithPinLicenseTrademarksAndExit()
        {
            using (var app = Start())
            {
                app.Shell.Navigate("Time Verification", false);
                app.Shell.PressLeft();
                app.Pump();
                Assert.Equal("E-Series Ultrasonic Splash", app.Shell.CurrentPage);
                Assert.Empty(app.Shell.History);

                var pin = app.Find<TextBox>(box => true);
                pin.Text = "12";
                Assert.False(app.Shell.LeftEnabled);
                pin.Text = "123";
                Assert.True(app.Shell.LeftEnabled);

                app.Find<Button>(button => button.Text == "View License").PerformClick();
                app.Find<Button>(button => button.Text == "View Trademarks").PerformClick();
                Assert.Equal(new[] { "License", "Trademarks" }, app.Dialogs.Captions);

                app.Shell.PressLeft();
                app.Pump();
                Assert.Equal("E-Series Ultrasonic", app.Shell.CurrentPage);

                app.Shell.Navigate("E-Series Ultrasonic Splash", false);
                app.Pump();
                Assert.Equal("E-Series Ultrasonic", app.Shell.CurrentPage);
            }
        }

        [Fact]
        public void E1_RightKeyOnTheSplashExits()
        {
            using (var app = Start())
            {
                app.Shell.Navigate("E-Series Ultrasonic Splash", false);
                app.Shell.PressRight();
                app.Pump();
                Assert.False(app.Shell.Visible);
            }
        }

        [Fact]
        public void E3_MainMenuReachesEachPageAndExits()
        {
            using (var app = Start())
            {
                app.Shell.Navigate("E-Series Ultrasonic", false);
                var list = app.Find<ListBox>(box => true);
                Assert.Equal(new[] { "IR Detection", "RF Detection", "Hardware Settings", "Exit" }, list.Items.Cast<object>().Select(item => item.ToString()));

                InvokeItem(list, 2);
                app.Pump();
                Assert.Equal("Hardware Settings", app.Shell.CurrentPage);
                Assert.Contains("IR Valve Actuation", app.Shell.MenuTexts);

                app.Shell.PressRight();
                app.Pump();
                Assert.Equal("E-Series Ultrasonic", app.Shell.CurrentPage);

                InvokeItem(app.Find<ListBox>(box => true), 3);
                app.Pump();
                Assert.False(app.Shell.Visible);
            }
        }

        [Fact]
        public void E8_HardwareSettingsAddsEditsAndRemovesDeviceRows()
        {
            using (var app = Start())
            {
                app.Shell.Navigate("Hardware Settings", false);
                app.Shell.RunMenu("Add Device");
                app.Pump();
                Assert.Equal("Add Device", app.Shell.CurrentPage);
                app.Dialogs.Selections.Enqueue("IR Head");
                app.Dialogs.Selections.Enqueue("COM3");
                var fields = app.Find<ListBox>(box => true);
                fields.SelectedIndex = 0;
                fields.SelectedIndex = 1;
                InvokeItem(fields, 0);
                InvokeItem(fields, 1);
                app.Shell.PressLeft();
                app.Pump();
                Assert.Equal("Hardware Settings", app.Shell.CurrentPage);
                Assert.Equal("IR Head (COM3)", app.Find<ListBox>(box => true).Items[0].ToString());

                app.Find<ListBox>(box => true).SelectedIndex = 0;
                app.Shell.RunMenu("Edit Device");
                app.Pump();
                app.Dialogs.Selections.Enqueue("COM4");
                InvokeItem(app.Find<ListBox>(box => true), 1);
                app.Shell.PressLeft();
                app.Pump();

                var saved = new Settings(SettingsFile(app));
                Assert.Equal("COM4", saved.DeviceSettings.Single()["Port"]);

                app.Find<ListBox>(box => true).SelectedIndex = 0;
                app.Shell.RunMenu("Remove Device");
                Assert.Empty(new Settings(SettingsFile(app)).DeviceSettings);
            }
        }

        private static string SettingsFile(ShellHarness app)
        {
            return (string)typeof(Settings).GetField("fileName", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(app.Settings);
        }

        private static void InvokeItem(ListBox list, int index)
        {
            list.SelectedIndex = index;
            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
        }
    }

    [Collection("Shell")]
    public class NavigationTests
    {
        public class Page : BasePresenter, IPagePresenter
        {
            private readonly IMediator mediator;
            public static bool CancelRight;

            public Page(IMediator mediator)
            {
                this.mediator = mediator;
                mediator.Subscribe<RightSoftKeyPressed>(OnRight);
            }

            private void OnRight(RightSoftKeyPressed message) { message.Cancel = CancelRight; }
            public void Attach(IMenuHost host) { }
            protected override void DisposeManaged() { mediator.Unsubscribe<RightSoftKeyPressed>(OnRight); }
        }

        [Fact]
        public void HistoryBackAndClearBackHistory()
        {
            var mediator = new Mediator();
            var pages = new Container(c => { foreach (var name in new[] { "A", "B", "C", "D" }) c.For<IPagePresenter>().Add<Page>().Named(name); c.For<IMediator>().Use(() => mediator); });
            using (var shell = new ShellForm(pages, mediator))
            {
                Action<object> publish = message => { mediator.Publish((dynamic)message); Application.DoEvents(); };
                shell.Navigate("A", false);
                publish(new ChangePage("B"));
                publish(new ChangePage("C", false));
                publish(new ChangePage("D"));
                Assert.Equal(new[] { "A", "C" }, shell.History);

                publish(new BackPage(2));
                Assert.Equal("A", shell.CurrentPage);
                Assert.Empty(shell.History);

                publish(new ChangePage("B"));
                publish(new ChangePage("C"));
                publish(new ClearBackHistory("A"));
                Assert.Equal(new[] { "B" }, shell.History);

                Page.CancelRight = true;
                shell.PressRight();
                Application.DoEvents();
                Assert.Equal("C", shell.CurrentPage);
                Page.CancelRight = false;
                shell.PressRight();
                Application.DoEvents();
                Assert.Equal("B", shell.CurrentPage);
            }
        }
    }
}

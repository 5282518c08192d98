/*
 * Tests the shell's back history, using four named pages that all resolve to the same Page
 * presenter. Each message goes through one shared mediator and is followed by
 * Application.DoEvents, so the shell acts on it before the next assertion.
 */
using System;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using Xunit;

namespace CalvaVo.FieldSoftware.Tests
{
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
                // The dynamic cast makes Publish bind to the message's runtime type rather than to
                // object.
                Action<object> publish = message => { mediator.Publish((dynamic)message); Application.DoEvents(); };
                shell.Navigate("A", false);
                publish(new ChangePage("B"));
                // Passing false leaves B out of the history when moving on. Leaving A and leaving
                // C are recorded, which gives A, C.
                publish(new ChangePage("C", false));
                publish(new ChangePage("D"));
                Assert.Equal(new[] { "A", "C" }, shell.History);

                // Going back two steps passes C and ends on A, which empties the history.
                publish(new BackPage(2));
                Assert.Equal("A", shell.CurrentPage);
                Assert.Empty(shell.History);

                publish(new ChangePage("B"));
                publish(new ChangePage("C"));
                // After A to B to C the history is A, B; clearing A leaves only B.
                publish(new ClearBackHistory("A"));
                Assert.Equal(new[] { "B" }, shell.History);

                // CancelRight is static and shared by every page. When true, the handler cancels
                // the right soft key and the shell stays on C; it is reset so later runs go back
                // normally.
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

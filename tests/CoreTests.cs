/*
 * Tests of the IoC container, of the settings file's first-run defaults, and of line exchange over
 * TCP through ASCIIClient. The container tests register through a ConfigurationExpression subclass
 * or a lambda. They check named instances, singletons, Func factories, constructor arguments
 * chosen by name, creation callbacks, injected instances and errors for unknown names or types.
 * The settings test and the configuration-count test touch static state, so each one resets or
 * removes what it adds. The TCP test pairs a listener on a free loopback port with a client and
 * waits on events for at most five seconds before checking what each side received.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Model;
using Xunit;

namespace CalvaVo.FieldSoftware.Tests
{
    public class ContainerTests
    {
        public interface IPage { string Name { get; } }
        public class PageA : IPage { public string Name { get; set; } = "A"; public PageA Rename(string name) { Name = name; return this; } }
        public class PageB : IPage { public string Name { get { return "B"; } } }
        public class Shared { }
        public class Consumer
        {
            public readonly Shared Shared; public readonly Func<Shared> Factory; public readonly Func<string, IPage> Pages; public readonly IPage Page;
            public Consumer(Shared shared, Func<Shared> factory, Func<string, IPage> pages, IPage page) { Shared = shared; Factory = factory; Pages = pages; Page = page; }
        }

        private class Registrations : ConfigurationExpression
        {
            public Registrations()
            {
                For<Shared>().Use<Shared>().Singleton();
                // OnCreation renames each PageA made under the name "A" to "A1", so the Name
                // checks below see "A1" and not the class default "A".
                For<IPage>().Add<PageA>().Named("A").OnCreation(page => page.Rename("A1"));
                For<IPage>().Add<PageB>().Named("B");
                // The parameter named page gets the IPage instance named "B", which the test
                // confirms through consumer.Page being a PageB.
                For<Consumer>().Use<Consumer>().Ctor<IPage>("page").Use("B");
            }
        }

        [Fact]
        public void BuildsNamedInstancesSingletonsFactoriesAndCtorArguments()
        {
            var container = new Container(c => c.Registry<Registrations>());

            Assert.Equal("A1", container.GetInstance<IPage>("A").Name);
            Assert.IsType<PageB>(container.GetInstance<IPage>("B"));
            // Without Singleton, a named instance is expected to be built anew on every request.
            Assert.NotSame(container.GetInstance<IPage>("A"), container.GetInstance<IPage>("A"));
            Assert.Same(container.GetInstance<Shared>(), container.GetInstance<Shared>());

            var consumer = container.GetInstance<Consumer>();
            // The Func<Shared> is expected to resolve through the container, so it returns the
            // same singleton the constructor received directly.
            Assert.Same(consumer.Shared, consumer.Factory());
            Assert.Equal("A1", consumer.Pages("A").Name);
            Assert.IsType<PageB>(consumer.Page);
            // The keys are sorted before comparing, so the test fixes only which two names are
            // registered and not the order Model gives.
            Assert.Equal(new[] { "A", "B" }, container.Model.Get(typeof(IPage)).Keys.OrderBy(k => k));
        }

        [Fact]
        public void OnCreationWithContextAndInjectedInstances()
        {
            var injected = new Shared();
            // The two-argument OnCreation form gets a context, and the callback resolves Shared
            // through it; the name "injected" shows that the instance passed to Inject after
            // configuration was used.
            var container = new Container(c => c.For<IPage>().Use<PageA>().OnCreation((context, page) => { page.Name = context.GetInstance<Shared>() == injected ? "injected" : "other"; }));
            container.Inject(injected);

            Assert.Equal("injected", container.GetInstance<IPage>().Name);
            Assert.True(container.Model.ContainsEntry(typeof(IPage)));
        }

        [Fact]
        public void UnknownNameOrUnregisteredInterfaceIsAnError()
        {
            var container = new Container(c => c.Registry<Registrations>());

            Assert.Throws<InvalidOperationException>(() => container.GetInstance<IPage>("C"));
            Assert.Throws<InvalidOperationException>(() => container.GetInstance<IDisposable>());
        }

        /// <summary>
        /// Building a Derived also runs Counted's constructor, so Runs stays at 1 only if a single
        /// one of the two configurations is constructed.
        /// </summary>
        public class Counted : ConfigurationExpression { public static int Runs; public Counted() { Runs++; } }
        public class Derived : Counted { }

        [Fact]
        public void AProgramsConfigurationThatAnotherDerivesFromRunsOnce()
        {
            // Runs is static and survives earlier runs in the same process, so it is reset first.
            Counted.Runs = 0;
            new Shell.ModuleApplication("test-" + Guid.NewGuid()).BuildContainer(new[] { typeof(Counted).Assembly }).Dispose();
            Assert.Equal(1, Counted.Runs);
        }
    }

    public class SettingsTests
    {
        [Fact]
        public void DefaultAssignmentsRunOnlyWhenTheFileIsNew()
        {
            var file = Path.Combine(TestDirectory.Create(), "Settings.xml");
            var runs = 0;
            var name = Guid.NewGuid().ToString();
            // DefaultAssignments is static, so a unique key keeps this entry apart from other
            // tests, and the finally block removes it.
            Settings.DefaultAssignments.Add(name, s => { runs++; s["Assigned"] = "yes"; });
            try
            {
                new Settings(file);
                var again = new Settings(file);
                // A second Settings on the same file must not run the assignment again and must
                // still read "yes" from the file the first one wrote.
                Assert.Equal(1, runs);
                Assert.Equal("yes", again["Assigned"]);
            }
            finally
            {
                Settings.DefaultAssignments.Remove(name);
            }
        }
    }

    public class ASCIIClientTests
    {
        [Fact]
        public void LinesAreExchangedAndTheCloseIsReported()
        {
            var port = TestDirectory.FreePort();
            var serverLines = new List<string>();
            var replies = new List<string>();
            var replied = new ManualResetEvent(false);
            var closed = new ManualResetEvent(false);
            using (new TcpConnectionListener(new IPEndPoint(IPAddress.Loopback, port), coms =>
                new ASCIIClient(coms, (client, line) => { serverLines.Add(line); client.Send(line == "ping" ? "pong" : "error"); }, client => closed.Set())))
            {
                var coms = new TcpCommunications(IPAddress.Loopback, port);
                var client = new ASCIIClient(coms, (c, line) => { replies.Add(line); if (replies.Count == 2) replied.Set(); });
                // "ping" is sent in two writes so the server has to join the pieces up to the CRLF
                // before it sees one line.
                coms.Write(System.Text.Encoding.ASCII.GetBytes("pi"));
                coms.Write(System.Text.Encoding.ASCII.GetBytes("ng\r\n"));
                // An unknown line gets "error", and the second reply sets replied.
                client.Send("unknown");
                Assert.True(replied.WaitOne(5000));
                client.Dispose();
                // Disposing the client should close the connection, and that close should reach
                // the server's close callback.
                Assert.True(closed.WaitOne(5000));
            }
            Assert.Equal(new[] { "ping", "unknown" }, serverLines);
            Assert.Equal(new[] { "pong", "error" }, replies);
        }
    }
}

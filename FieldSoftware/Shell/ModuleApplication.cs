using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Native;
using CalvaVo.FieldSoftware.Shell.Messages;

namespace CalvaVo.FieldSoftware.Shell
{
    /// <summary>
    /// Starts a program: builds the container from every ConfigurationExpression in the program's
    /// assemblies, holds the named mutex while it runs, connects the modules and shows the shell.
    /// The command line may name the pages to open (-page "A,B") and settings
    /// (/setting:"Key:Value").
    /// </summary>
    public class ModuleApplication
    {
        private readonly string name;
        private Action<ConfigurationExpression> configure = configExp => { };
        private Action<IApplicationHost> setup = host => { };
        private string startPage;

        public ModuleApplication(string name)
        {
            this.name = name;
        }

        public ModuleApplication Configure(Action<ConfigurationExpression> configure)
        {
            this.configure = configure;
            return this;
        }

        public ModuleApplication Setup(Action<IApplicationHost> setup)
        {
            this.setup = setup;
            return this;
        }

        public ModuleApplication StartPage(string page)
        {
            startPage = page;
            return this;
        }

        public void Run(string[] args, Assembly assembly)
        {
            var mutex = NativeMethods.CreateMutex(IntPtr.Zero, true, name);
            try
            {
                Application.EnableVisualStyles();
                var container = BuildContainer(FindAssemblies(assembly));
                // The program's own assembly, for what looks for files beside it.
                container.Inject(assembly);
                var pages = ApplyCommandLine(args, container.GetInstance<Settings>());
                var shell = (ShellForm)container.GetInstance<IApplicationShell>();
                setup(shell);

                var modules = container.GetInstance<IEnumerable<IModule>>().ToList();
                foreach (var module in modules)
                    module.Connect(container);

                shell.Load += (sender, e) =>
                {
                    for (var i = 0; i < pages.Count; i++)
                        shell.Navigate(pages[i], i > 0);
                };
                Application.Run(shell);

                foreach (var module in modules)
                    module.Disconnect();
                container.Dispose();
            }
            finally
            {
                NativeMethods.CloseHandle(mutex);
            }
        }

        /// <summary>
        /// The container of the program: the framework's registrations, then each configuration
        /// found in the program's assemblies, then the program's own Configure action. A
        /// configuration that another one derives from runs as that one's base only.
        /// </summary>
        public IContainer BuildContainer(IEnumerable<Assembly> assemblies)
        {
            var framework = typeof(ModuleApplication).Assembly;
            var found = assemblies.Concat(new[] { framework }).Distinct().SelectMany(item => item.GetTypes())
                .Where(type => typeof(ConfigurationExpression).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(ConfigurationExpression)
                    && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                .ToList();
            var configurations = found.Where(type => !found.Any(other => other.IsSubclassOf(type))).OrderBy(type => type.Assembly == framework ? 0 : 1);
            var container = new Container(configExp =>
            {
                foreach (var type in configurations)
                    configExp.Include((ConfigurationExpression)Activator.CreateInstance(type, true));
                configure(configExp);
            });
            Container.Instance = container;
            return container;
        }

        /// <summary>
        /// The program's assemblies: the framework, the program and every assembly beside it that
        /// is built on the framework.
        /// </summary>
        private static IEnumerable<Assembly> FindAssemblies(Assembly assembly)
        {
            var framework = typeof(ModuleApplication).Assembly;
            var assemblies = new List<Assembly> { framework };
            var directory = Path.GetDirectoryName(assembly.Location);
            foreach (var file in Directory.GetFiles(directory, "*.dll").Concat(Directory.GetFiles(directory, "*.exe")).OrderBy(item => item))
            {
                try
                {
                    var candidate = Assembly.LoadFrom(file);
                    if (candidate != framework && candidate.GetReferencedAssemblies().Any(item => item.Name == framework.GetName().Name))
                        assemblies.Add(candidate);
                }
                catch (BadImageFormatException)
                {
                }
            }
            if (!assemblies.Contains(assembly))
                assemblies.Add(assembly);
            return assemblies;
        }

        /// <summary>
        /// Applies /setting:"Key:Value" to the settings and returns the pages to open.
        /// </summary>
        public List<string> ApplyCommandLine(string[] args, Settings settings)
        {
            var pages = new List<string> { startPage };
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("/setting:", StringComparison.OrdinalIgnoreCase))
                {
                    var setting = args[i].Substring("/setting:".Length).Trim('"');
                    var separator = setting.IndexOf(':');
                    if (separator > 0)
                        settings[setting.Substring(0, separator)] = setting.Substring(separator + 1);
                }
                else if (args[i] == "-page" && i + 1 < args.Length)
                {
                    pages = args[++i].Trim('"').Split(',').Select(item => item.Trim()).Where(item => item.Length > 0).ToList();
                }
            }
            return pages;
        }
    }
}

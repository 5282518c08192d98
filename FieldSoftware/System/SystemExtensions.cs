using System.Collections.Generic;
using System.Linq;

namespace System.Reflection
{
    public static class AssemblyExtensions
    {
        // Without an entry assembly (a test host) the framework's own attributes stand in: the
        // calling assembly would depend on the frames between the caller and here.
        public static string GetCompany()
        {
            var assembly = Assembly.GetEntryAssembly() ?? typeof(AssemblyExtensions).Assembly;
            var attribute = assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false).OfType<AssemblyCompanyAttribute>().FirstOrDefault();
            // Empty when the assembly carries no AssemblyCompanyAttribute.
            return attribute != null ? attribute.Company : string.Empty;
        }

        public static string GetTitle()
        {
            var assembly = Assembly.GetEntryAssembly() ?? typeof(AssemblyExtensions).Assembly;
            var attribute = assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false).OfType<AssemblyTitleAttribute>().FirstOrDefault();
            // Without a title attribute, the assembly's simple name is used.
            return attribute != null ? attribute.Title : assembly.GetName().Name;
        }

        public static string GetCopyright()
        {
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
            var attribute = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false).OfType<AssemblyCopyrightAttribute>().FirstOrDefault();
            return attribute != null ? attribute.Copyright : string.Empty;
        }

        public static string GetProductVersion()
        {
            return GetProductVersion(Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly());
        }

        public static string GetProductVersion(this Assembly assembly)
        {
            // The full version, all four dot-separated parts.
            return assembly.GetName().Version.ToString();
        }
    }
}

namespace System.Globalization
{
    public static class CultureInfoExtensions
    {
        /// <summary>
        /// The neutral culture of the program and each culture that it has satellite resources for.
        /// </summary>
        public static IEnumerable<CultureInfo> GetAvailableCultures()
        {
            var directory = AppDomain.CurrentDomain.BaseDirectory;
            // en-US leads the list, and the Contains check below keeps an en-US folder from adding
            // it again.
            var cultures = new List<CultureInfo> { CultureInfo.GetCultureInfo("en-US") };
            foreach (var folder in IO.Directory.GetDirectories(directory))
            {
                try
                {
                    // A folder whose name GetCultureInfo rejects throws CultureNotFoundException,
                    // and the catch passes that folder over.
                    var culture = CultureInfo.GetCultureInfo(IO.Path.GetFileName(folder));
                    // A folder named for a culture counts only when it holds a satellite assembly;
                    // a "de" folder with one, for example, adds German.
                    if (IO.Directory.GetFiles(folder, "*.resources.dll").Any() && !cultures.Contains(culture))
                        cultures.Add(culture);
                }
                catch (CultureNotFoundException)
                {
                }
            }
            return cultures;
        }
    }
}

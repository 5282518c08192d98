using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace CalvaVo.FieldSoftware
{
    /// <summary>
    /// The culture of every module's resources, and the strings and embedded files the modules
    /// register for the shared views.
    /// </summary>
    public static class GlobalResources
    {
        private static readonly List<Action<CultureInfo>> onCultureChangedActions = new List<Action<CultureInfo>>();
        private static readonly Dictionary<string, Func<Stream>> streams = new Dictionary<string, Func<Stream>>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, ResourceManager> strings = new Dictionary<string, ResourceManager>();
        // A machine set to no language (the C locale) runs in the programs' own language, en-US,
        // as a handheld does.
        private static CultureInfo culture = CultureInfo.CurrentUICulture.Equals(CultureInfo.InvariantCulture) ? CultureInfo.GetCultureInfo("en-US") : CultureInfo.CurrentUICulture;

        public static IList<Action<CultureInfo>> OnCultureChangedActions
        {
            get { return onCultureChangedActions; }
        }

        public static CultureInfo Culture
        {
            get { return culture; }
            set
            {
                culture = value;
                foreach (var action in onCultureChangedActions.ToArray())
                    action(value);
            }
        }

        /// <summary>
        /// Registers embedded files of the assembly by file name (the end of the resource name).
        /// </summary>
        public static void RegisterResourceStreams(Assembly assembly, params string[] names)
        {
            var resourceNames = assembly.GetManifestResourceNames();
            foreach (var name in names)
            {
                var resourceName = resourceNames.FirstOrDefault(item => item.EndsWith(name, StringComparison.OrdinalIgnoreCase));
                if (resourceName != null)
                    streams[name] = () => assembly.GetManifestResourceStream(resourceName);
            }
        }

        public static void RegisterResourceStrings(ResourceManager resourceManager, params string[] names)
        {
            foreach (var name in names)
                strings[name] = resourceManager;
        }

        public static Stream GetStream(string name)
        {
            Func<Stream> stream;
            return streams.TryGetValue(name, out stream) ? stream() : null;
        }

        /// <summary>
        /// The registered text of a key in the current culture, or the key itself.
        /// </summary>
        public static string GetString(string name)
        {
            ResourceManager resourceManager;
            return strings.TryGetValue(name, out resourceManager) ? resourceManager.GetString(name, culture) ?? name : name;
        }
    }

    public class FieldItem<T>
    {
        public FieldItem()
        {
        }

        public FieldItem(T value, string displayName)
        {
            Value = value;
            DisplayName = displayName;
        }

        public T Value { get; set; }
        public string DisplayName { get; set; }

        public override string ToString()
        {
            return DisplayName;
        }
    }

    public static class ResourceManagerExtensions
    {
        /// <summary>
        /// The text of an enum value: the resource "Namespace_Type_Member" (the type's full name
        /// with '_' for '.'), else the member's name.
        /// </summary>
        public static string GetEnumString<T>(this ResourceManager resourceManager, T value, CultureInfo culture)
        {
            var name = value.ToString();
            return resourceManager.GetString(value.GetType().FullName.Replace('.', '_') + "_" + name, culture) ?? name;
        }

        /// <summary>
        /// The text as a resource key: each character that is not a letter or digit becomes '_'.
        /// </summary>
        public static string SanitizeResourceKey(this string key)
        {
            return new string(key.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
        }
    }
}

namespace CalvaVo.FieldSoftware.Model
{
    public class CultureInfoViewModel
    {
        public CultureInfoViewModel(CultureInfo value)
        {
            Value = value;
        }

        public CultureInfo Value { get; private set; }

        public override string ToString()
        {
            return Value.NativeName;
        }
    }
}

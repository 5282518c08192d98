/*
 * Keeps string settings in memory and saves them as an XML file. Its Settings root holds Setting
 * elements (Key and an optional Value) and Device elements made of nested Setting rows. The
 * constructor either loads that file or, when it is absent, runs the static DefaultAssignments and
 * saves at once, so those actions must be added before the first Settings is created. Changes in
 * memory reach disk only when Save is called. SettingsList maps a list of strings onto the
 * numbered keys of one Settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using CalvaVo.FieldSoftware.Collections;

namespace CalvaVo.FieldSoftware.Model
{
    /// <summary>
    /// The program's key/value settings and device rows, kept in an XML file. When the file does
    /// not exist yet, every DefaultAssignments action runs once and the result is saved.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Static, so it is shared by every Settings object in the process.
        /// </summary>
        private static readonly Dictionary<string, Action<Settings>> defaultAssignments = new Dictionary<string, Action<Settings>>();

        private readonly string fileName;
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public Settings(string fileName)
        {
            this.fileName = fileName;
            // Created before loading or defaults run, because either may fill it.
            DeviceSettings = new SettingsDictionaryList();

            if (File.Exists(fileName))
            {
                Load();
            }
            else
            {
                // ToArray copies the actions first, so an action that adds to DefaultAssignments
                // does not break the loop; the added action does not run.
                foreach (var assignment in DefaultAssignments.Values.ToArray())
                    assignment(this);
                Save();
            }
        }

        /// <summary>
        /// Actions that give a new settings file its first values, by name.
        /// </summary>
        public static IDictionary<string, Action<Settings>> DefaultAssignments
        {
            get { return defaultAssignments; }
        }

        /// <summary>
        /// One row a device: "Type" names the device, "Port" the port it is on.
        /// </summary>
        public SettingsDictionaryList DeviceSettings { get; private set; }

        /// <summary>
        /// The value of a key, or null when it is not set.
        /// </summary>
        public string this[string key]
        {
            get
            {
                lock (values)
                {
                    string value;
                    // A missing key and a key saved without a Value both read as null.
                    return values.TryGetValue(key, out value) ? value : null;
                }
            }
            set
            {
                lock (values)
                    values[key] = value;
            }
        }

        public IEnumerable<string> Keys
        {
            get
            {
                lock (values)
                    return values.Keys.ToArray();
            }
        }

        public void Remove(string key)
        {
            lock (values)
                values.Remove(key);
        }

        public void Save()
        {
            var directory = Path.GetDirectoryName(Path.GetFullPath(fileName));
            // Creates the folder on a first save; CreateDirectory does nothing when the folder
            // already exists.
            Directory.CreateDirectory(directory);

            var document = new XmlDocument();
            var root = document.AppendChild(document.CreateElement("Settings"));
            lock (values)
            {
                // Plain settings are written before device rows; Load sorts elements by name, so
                // their order does not matter on reading.
                foreach (var pair in values)
                    AppendSetting(root, pair.Key, pair.Value);
                foreach (var device in DeviceSettings)
                {
                    var element = root.AppendChild(document.CreateElement("Device"));
                    foreach (var pair in device)
                        AppendSetting(element, pair.Key, pair.Value);
                }
            }
            document.Save(fileName);
        }

        private static void AppendSetting(XmlNode parent, string key, string value)
        {
            var element = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement("Setting"));
            element.SetAttribute("Key", key);
            // A null value is written without a Value attribute, and ReadValue turns that back
            // into null.
            if (value != null)
                element.SetAttribute("Value", value);
        }

        private void Load()
        {
            var document = new XmlDocument();
            document.Load(fileName);
            // Only element children count, so comments and whitespace in the file are skipped.
            foreach (XmlElement element in document.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                if (element.Name == "Device")
                {
                    var device = new LazyDictionary<string, string>(key => string.Empty);
                    foreach (XmlElement setting in element.ChildNodes.OfType<XmlElement>())
                        device[setting.GetAttribute("Key")] = ReadValue(setting);
                    // Each Device element becomes one row of DeviceSettings, in file order.
                    DeviceSettings.Add(device);
                }
                else
                {
                    // Any element not named Device is read as a plain setting; if a Key repeats,
                    // the last value wins.
                    values[element.GetAttribute("Key")] = ReadValue(element);
                }
            }
        }

        private static string ReadValue(XmlElement setting)
        {
            return setting.HasAttribute("Value") ? setting.GetAttribute("Value") : null;
        }
    }

    /// <summary>
    /// A list of strings kept in the settings under "Name.0", "Name.1", ... ; Update writes it back.
    /// </summary>
    public class SettingsList : List<string>
    {
        private readonly Settings settings;
        private readonly string name;

        public SettingsList(Settings settings, string name)
        {
            this.settings = settings;
            this.name = name;
            // Reads Name.0, Name.1 and so on until the first missing key, so a gap ends the list:
            // with Name.0 and Name.2 set, only Name.0 is read.
            for (var index = 0; settings[Key(index)] != null; index++)
                Add(settings[Key(index)]);
        }

        public void Update()
        {
            // Removes stale keys above the new length first. For example, a list stored with 5
            // items that now holds 3 removes Name.3 and Name.4, then writes Name.0 to Name.2.
            // Nothing reaches disk until Settings.Save is called.
            for (var index = Count; settings[Key(index)] != null; index++)
                settings.Remove(Key(index));
            for (var index = 0; index < Count; index++)
                settings[Key(index)] = this[index];
        }

        private string Key(int index)
        {
            return name + "." + index;
        }
    }
}

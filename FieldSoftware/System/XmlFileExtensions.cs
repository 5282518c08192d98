using System;
using System.IO;
using System.Xml.Serialization;

namespace CalvaVo.FieldSoftware
{
    /// <summary>
    /// An object kept as an XML file of its own (XmlSerializer).
    /// </summary>
    public static class XmlFileExtensions
    {
        /// <summary>
        /// The object the file holds; null when there is no such file.
        /// </summary>
        public static T LoadFrom<T>(this FileInfo file) where T : class
        {
            if (!File.Exists(file.FullName))
                return null;
            using (var stream = file.OpenRead())
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        public static void SaveXml(this object value, FileInfo file)
        {
            using (var stream = file.Create())
                new XmlSerializer(value.GetType()).Serialize(stream, value);
            file.Refresh();
        }
    }
}

namespace CalvaVo.FieldSoftware
{
    public static class NullableDateTimeLocalExtensions
    {
        public static DateTime? ToLocalTime(this DateTime? value)
        {
            return value.HasValue ? value.Value.ToLocalTime() : (DateTime?)null;
        }
    }
}

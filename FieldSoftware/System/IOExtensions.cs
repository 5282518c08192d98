using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace CalvaVo.FieldSoftware
{
    /// <summary>
    /// Paths given as parts are from the root, as on Windows CE (which has no working folder):
    /// ("Hard Disk", "CONNECT") is /Hard Disk/CONNECT; a rooted first part stays as it is.
    /// </summary>
    public static class FileInfoExtensions
    {
        /// <summary>
        /// The file at the joined parts; its folder is created when missing, the file is not.
        /// </summary>
        public static FileInfo EnsureFileLocation(this string[] parts)
        {
            var file = new FileInfo(DirectoryInfoExtensions.Combine(parts));
            file.Directory.Create();
            return file;
        }

        public static FileInfo EnsureFileLocation(string path, params string[] parts)
        {
            return EnsureFileLocation(new[] { path }.Concat(parts).ToArray());
        }

        /// <summary>
        /// Adds the object, written as XML without a declaration, to the end of the file.
        /// </summary>
        public static void AppendFile(this FileInfo file, object value)
        {
            using (var stream = new StreamWriter(file.FullName, true))
            {
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true, CloseOutput = false }))
                    new XmlSerializer(value.GetType()).Serialize(writer, value);
                stream.WriteLine();
            }
            file.Refresh();
        }
    }

    public static class DirectoryInfoExtensions
    {
        /// <summary>
        /// The folder at the joined parts, created when missing.
        /// </summary>
        public static DirectoryInfo EnsureDirectoryLocation(params string[] parts)
        {
            return Directory.CreateDirectory(Combine(parts));
        }

        internal static string Combine(string[] parts)
        {
            return parts.Aggregate(Path.DirectorySeparatorChar.ToString(), Path.Combine);
        }
    }
}

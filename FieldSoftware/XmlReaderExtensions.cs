using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace CalvaVo.FieldSoftware
{
    /// <summary>
    /// Reading XML files element by element: an element's text as a value (the reader moves past
    /// the element), and the child elements of a name, each handed over with the reader on it and
    /// a reader of its subtree (already on the element).
    /// </summary>
    public static class XmlReaderExtensions
    {
        public static string ReadElementString(this XmlReader reader)
        {
            return reader.ReadElementContentAsString();
        }

        public static int? ReadElementInt(this XmlReader reader)
        {
            return reader.ReadElementString().NullableTrim().ToInt32();
        }

        public static double? ReadElementDouble(this XmlReader reader)
        {
            return reader.ReadElementString().NullableTrim().ToDouble();
        }

        public static DateTime? ReadElementDateTime(this XmlReader reader)
        {
            return reader.ReadElementString().NullableTrim().ToDateTime();
        }

        /// <summary>
        /// "1" and "true" are true, "0" and "false" false; anything else is null.
        /// </summary>
        public static bool? ReadElementBoolean(this XmlReader reader)
        {
            var text = reader.ReadElementString().NullableTrim();
            if (text == "1")
                return true;
            if (text == "0")
                return false;
            return text.ToBoolean();
        }

        /// <summary>
        /// The results for the children of that name, as the sequence is enumerated; the reader is
        /// then at the end of the current element.
        /// </summary>
        public static IEnumerable<T> ProcessChildren<T>(this XmlReader reader, string name, Func<XmlReader, XmlReader, T> process)
        {
            foreach (var child in Children(reader, name))
            {
                T result;
                using (var subtree = reader.ReadSubtree())
                {
                    subtree.Read();
                    result = process(reader, subtree);
                }
                yield return result;
            }
        }

        /// <summary>
        /// As above, the sequences given for the children in one.
        /// </summary>
        public static IEnumerable<T> ProcessChildren<T>(this XmlReader reader, string name, Func<XmlReader, XmlReader, IEnumerable<T>> process)
        {
            foreach (var child in Children(reader, name))
            {
                using (var subtree = reader.ReadSubtree())
                {
                    subtree.Read();
                    foreach (var item in process(reader, subtree))
                        yield return item;
                }
            }
        }

        public static void ProcessChildren(this XmlReader reader, string name, Action<XmlReader, XmlReader> process)
        {
            foreach (var item in ProcessChildren(reader, name, (parent, subtree) => { process(parent, subtree); return true; }))
            {
            }
        }

        private static IEnumerable<bool> Children(XmlReader reader, string name)
        {
            if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
                yield break;
            var depth = reader.Depth;
            while (reader.Read() && reader.Depth > depth)
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Depth == depth + 1 && string.Equals(reader.Name, name))
                    yield return true;
            }
        }
    }
}

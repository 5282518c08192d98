using System;
using System.IO;
using System.Text;

namespace CalvaVo.FieldSoftware
{
    /// <summary>
    /// Fixed-width fields of the route files: UTF-16 text of a number of characters, and
    /// little-endian numbers.
    /// </summary>
    public static class StreamFieldExtensions
    {
        public static bool NotAtEnd(this Stream stream)
        {
            return stream.Position < stream.Length;
        }

        /// <summary>
        /// The next count characters of UTF-16 text, without the NUL characters that end it (a space
        /// padding is kept); null at the end of the stream.
        /// </summary>
        public static string ReadUnicodeString(this Stream stream, int count)
        {
            var buffer = new byte[count * 2];
            var read = 0;
            int chunk;
            while (read < buffer.Length && (chunk = stream.Read(buffer, read, buffer.Length - read)) > 0)
                read += chunk;
            return read == 0 ? null : Encoding.Unicode.GetString(buffer, 0, read - read % 2).TrimEnd('\0');
        }

        public static double ReadDouble(this Stream stream)
        {
            var buffer = new byte[8];
            if (stream.Read(buffer, 0, 8) != 8)
                throw new EndOfStreamException();
            return BitConverter.ToDouble(buffer, 0);
        }

        public static void WriteDouble(this Stream stream, double value)
        {
            stream.Write(BitConverter.GetBytes(value), 0, 8);
        }

        public static void WriteLittleEndian(this Stream stream, short value)
        {
            StreamExtensions.WriteLittleEndian(stream, (ushort)value);
        }

        /// <summary>
        /// The text in exactly length characters: cut, or padded with the pad character.
        /// </summary>
        public static void WriteString(this Stream stream, string value, int length, char pad, Encoding encoding)
        {
            WriteString(stream, value, length, pad, null, encoding);
        }

        /// <summary>
        /// As above; with a terminator, the text is cut to leave room for it and it ends the text.
        /// </summary>
        public static void WriteString(this Stream stream, string value, int length, char pad, char? terminator, Encoding encoding)
        {
            var text = value ?? string.Empty;
            var room = terminator.HasValue ? length - 1 : length;
            if (text.Length > room)
                text = text.Substring(0, room);
            if (terminator.HasValue)
                text += terminator.Value;
            var bytes = encoding.GetBytes(text.PadRight(length, pad));
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}

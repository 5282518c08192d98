using System.IO;

namespace CalvaVo.FieldSoftware
{
    /// <summary>
    /// Little-endian numbers on streams, as the endpoints' messages carry them; padding and copies.
    /// </summary>
    public static class StreamExtensions
    {
        public static ushort ReadLittleEndianUInt16(this Stream stream)
        {
            return (ushort)(ReadByteOrThrow(stream) | ReadByteOrThrow(stream) << 8);
        }

        public static uint ReadLittleEndianUInt32(this Stream stream)
        {
            return ReadLittleEndianUInt16(stream) | (uint)ReadLittleEndianUInt16(stream) << 16;
        }

        public static void WriteLittleEndian(this Stream stream, ushort value)
        {
            stream.WriteByte((byte)value);
            stream.WriteByte((byte)(value >> 8));
        }

        public static void WriteLittleEndian(this Stream stream, uint value)
        {
            WriteLittleEndian(stream, (ushort)value);
            WriteLittleEndian(stream, (ushort)(value >> 16));
        }

        /// <summary>
        /// Writes the byte count times.
        /// </summary>
        public static void AddPadding(this Stream stream, byte value, int count)
        {
            for (var i = 0; i < count; i++)
                stream.WriteByte(value);
        }

        /// <summary>
        /// Writes the whole of the source, from its start, to the destination.
        /// </summary>
        public static void CopyTo(Stream source, Stream destination)
        {
            source.Seek(0, SeekOrigin.Begin);
            var buffer = new byte[4096];
            int count;
            while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
                destination.Write(buffer, 0, count);
        }

        private static int ReadByteOrThrow(Stream stream)
        {
            var value = stream.ReadByte();
            if (value < 0)
                throw new EndOfStreamException();
            return value;
        }
    }
}

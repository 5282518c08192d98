using System.IO;

namespace CalvaVo.FieldSoftware
{
    /// <summary>
    /// Little-endian numbers on streams, as the endpoints' messages carry them.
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

        private static int ReadByteOrThrow(Stream stream)
        {
            var value = stream.ReadByte();
            if (value < 0)
                throw new EndOfStreamException();
            return value;
        }
    }
}

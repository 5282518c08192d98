/*
 * Implements StreamBase's typed reads and writes in little-endian order, least significant byte
 * first, over a wrapped stream, with ASCII as the default text encoding. Reads assemble the value
 * by OR-ing each successive byte shifted eight bits further left. Writes emit the value's low byte
 * and then shift right by eight for each following byte. Each write returns this so calls can be
 * chained.
 */
using System.IO;
using System.Text;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer
{
    public class LittleEndianStream : StreamBase
    {
        /// <summary>
        /// Defaults to ASCII, which GetStringLength and the string reads and writes in StreamBase
        /// then use.
        /// </summary>
        public LittleEndianStream(Stream stream) : this(stream, Encoding.ASCII) { }

        public LittleEndianStream(Stream stream, Encoding encoding)
        {
            BaseStream = stream;
            Encoding = encoding;
            StreamIdentifier = 240;
        }

        /// <summary>
        /// Returns the wrapper typed as StreamBase, so it fits where a Stream-to-StreamBase factory
        /// is expected.
        /// </summary>
        public static StreamBase Create(Stream stream)
        {
            return new LittleEndianStream(stream);
        }

        public override short ReadInt16()
        {
            // The high byte is shifted into bits 8 to 15, and the cast to short makes it the sign
            // byte: bytes 0x01, 0xFF read as -255.
            short response = (short)BaseStream.ReadByte();
            response |= (short)(BaseStream.ReadByte() << 8);

            return response;
        }

        public override ushort ReadUInt16()
        {
            ushort response = (ushort)BaseStream.ReadByte();
            response |= (ushort)(BaseStream.ReadByte() << 8);

            return response;
        }

        /// <summary>
        /// Three bytes form a 24-bit value in the low bits of a uint: bytes 0x01, 0x02, 0x03 read
        /// as 0x030201.
        /// </summary>
        public override uint ReadUInt24()
        {
            uint response = (uint)BaseStream.ReadByte();
            response |= (uint)(BaseStream.ReadByte() << 8);
            response |= (uint)(BaseStream.ReadByte() << 16);

            return response;
        }

        public override int ReadInt32()
        {
            // The fourth byte shifted by 24 lands in the sign bit, so 0xFF there gives a negative
            // result.
            int response = BaseStream.ReadByte();
            response |= (BaseStream.ReadByte()) << 8;
            response |= (BaseStream.ReadByte()) << 16;
            response |= (BaseStream.ReadByte()) << 24;

            return response;
        }

        public override uint ReadUInt32()
        {
            uint response = (uint)BaseStream.ReadByte();
            response |= (uint)(BaseStream.ReadByte() << 8);
            response |= (uint)(BaseStream.ReadByte() << 16);
            response |= (uint)(BaseStream.ReadByte() << 24);

            return response;
        }

        public override long ReadInt64()
        {
            // Each byte is widened to long before shifting, because a shift of 32 or more on an
            // int would wrap the shift count and give the wrong value.
            long response = (long)(BaseStream.ReadByte());
            response |= (long)(BaseStream.ReadByte()) << 8;
            response |= (long)(BaseStream.ReadByte()) << 16;
            response |= (long)(BaseStream.ReadByte()) << 24;
            response |= (long)(BaseStream.ReadByte()) << 32;
            response |= (long)(BaseStream.ReadByte()) << 40;
            response |= (long)(BaseStream.ReadByte()) << 48;
            response |= (long)(BaseStream.ReadByte()) << 56;

            return response;
        }

        public override ulong ReadUInt64()
        {
            ulong response = (ulong)(BaseStream.ReadByte());
            response |= (ulong)(BaseStream.ReadByte()) << 8;
            response |= (ulong)(BaseStream.ReadByte()) << 16;
            response |= (ulong)(BaseStream.ReadByte()) << 24;
            response |= (ulong)(BaseStream.ReadByte()) << 32;
            response |= (ulong)(BaseStream.ReadByte()) << 40;
            response |= (ulong)(BaseStream.ReadByte()) << 48;
            response |= (ulong)(BaseStream.ReadByte()) << 56;

            return response;
        }

        public override StreamBase WriteInt16(short value)
        {
            // The byte cast keeps only the low eight bits, so WriteInt16(0x1234) writes 0x34 then
            // 0x12.
            BaseStream.WriteByte((byte)(value));
            BaseStream.WriteByte((byte)(value >> 8));

            return this;
        }

        public override StreamBase WriteUInt16(ushort value)
        {
            BaseStream.WriteByte((byte)(value));
            BaseStream.WriteByte((byte)(value >> 8));

            return this;
        }

        public override StreamBase WriteUInt24(uint value)
        {
            // Bits above 23 are dropped; WriteUInt24(0x01020304) writes 0x04, 0x03, 0x02.
            BaseStream.WriteByte((byte)(value));
            BaseStream.WriteByte((byte)(value >> 8));
            BaseStream.WriteByte((byte)(value >> 16));

            return this;
        }

        public override StreamBase WriteInt32(int value)
        {
            // Negative values are written in two's complement, e.g. -2 becomes FE FF FF FF.
            BaseStream.WriteByte((byte)(value));
            BaseStream.WriteByte((byte)(value >> 8));
            BaseStream.WriteByte((byte)(value >> 16));
            BaseStream.WriteByte((byte)(value >> 24));

            return this;
        }

        public override StreamBase WriteUInt32(uint value)
        {
            BaseStream.WriteByte((byte)(value));
            BaseStream.WriteByte((byte)(value >> 8));
            BaseStream.WriteByte((byte)(value >> 16));
            BaseStream.WriteByte((byte)(value >> 24));

            return this;
        }

        public override StreamBase WriteInt64(long value)
        {
            // Shifting by 32 and more works here because the operand is already 64 bits wide.
            BaseStream.WriteByte((byte)(value));
            BaseStream.WriteByte((byte)(value >> 8));
            BaseStream.WriteByte((byte)(value >> 16));
            BaseStream.WriteByte((byte)(value >> 24));
            BaseStream.WriteByte((byte)(value >> 32));
            BaseStream.WriteByte((byte)(value >> 40));
            BaseStream.WriteByte((byte)(value >> 48));
            BaseStream.WriteByte((byte)(value >> 56));

            return this;
        }

        public override StreamBase WriteUInt64(ulong value)
        {
            BaseStream.WriteByte((byte)(value));
            BaseStream.WriteByte((byte)(value >> 8));
            BaseStream.WriteByte((byte)(value >> 16));
            BaseStream.WriteByte((byte)(value >> 24));
            BaseStream.WriteByte((byte)(value >> 32));
            BaseStream.WriteByte((byte)(value >> 40));
            BaseStream.WriteByte((byte)(value >> 48));
            BaseStream.WriteByte((byte)(value >> 56));

            return this;
        }
    }
}

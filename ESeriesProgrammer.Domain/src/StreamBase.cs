/*
 * Defines a binary reader and writer over a wrapped stream. Subclasses supply the multi-byte
 * integer formats and byte order, while this class handles raw bytes, seeking and zero-terminated
 * strings in its Encoding. Writes and seeks return the instance so calls can be chained.
 */
using System.IO;
using System.Text;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer
{
    public abstract class StreamBase
    {
        public Stream BaseStream
        { 
            get; 
            protected set; 
        }

        public Encoding Encoding
        {
            get;
            protected set;
        }

        public byte StreamIdentifier
        {
            get;
            protected set;
        }

        public abstract short ReadInt16();
        public abstract ushort ReadUInt16();
        public abstract uint ReadUInt24();
        public abstract int ReadInt32();
        public abstract uint ReadUInt32();
        public abstract long ReadInt64();
        public abstract ulong ReadUInt64();

        public abstract StreamBase WriteInt16(short value);
        public abstract StreamBase WriteUInt16(ushort value);
        public abstract StreamBase WriteUInt24(uint value);
        public abstract StreamBase WriteInt32(int value);
        public abstract StreamBase WriteUInt32(uint value);
        public abstract StreamBase WriteInt64(long value);
        public abstract StreamBase WriteUInt64(ulong value);

        /// <summary>
        /// True when length more bytes remain from the current position: with Position 10 and
        /// Length 12, HasData(2) is true and HasData(3) false.
        /// </summary>
        public bool HasData(int length)
        {
            return (BaseStream.Position + length <= BaseStream.Length);
        }

        /// <summary>
        /// Counts the terminator too, so "AB" in ASCII gives 3, the number of bytes WriteString
        /// emits.
        /// </summary>
        public int GetStringLength(string value)
        {
            return Encoding.GetByteCount(value + "\0");
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return this.BaseStream.Read(buffer, offset, count);
        }

        public byte[] Read(int count)
        {
            // Returns a new buffer of count bytes filled by a single Read call on the base stream.
            var response = new byte[count];
            Read(response, 0, count);

            return response;
        }

        public byte ReadByte()
        {
            return (byte)this.BaseStream.ReadByte();
        }

        /// <summary>
        /// Reads up to and including the next zero byte, as StreamExtensions.ReadString does.
        /// </summary>
        public string ReadString()
        {
            return this.BaseStream.ReadString(Encoding);
        }
        
        /// <summary>
        /// Moves relative to the current position, so Seek(-1) steps back one byte.
        /// </summary>
        public StreamBase Seek(long offset)
        {
            this.BaseStream.Seek(offset, SeekOrigin.Current);
            return this;
        }

        public StreamBase Seek(long offset, SeekOrigin origin)
        {
            this.BaseStream.Seek(offset, origin);
            return this;
        }

        public StreamBase SeekToBeginning()
        {
            this.BaseStream.Seek(0, SeekOrigin.Begin);
            return this;
        }

        public StreamBase Write(byte[] data)
        {
            this.BaseStream.Write(data, 0, data.Length);
            return this;
        }

        public StreamBase WriteByte(byte value)
        {
            this.BaseStream.WriteByte(value);
            return this;
        }

        public StreamBase WriteString(string value)
        {
            this.BaseStream.WriteString(value, Encoding);
            return this;
        }

        /// <summary>
        /// The value is passed through Truncate(length) before writing, and the zero terminator is
        /// added after that.
        /// </summary>
        public StreamBase WriteString(string value, int length)
        {
            this.BaseStream.WriteString(value.Truncate(length), Encoding);
            return this;
        }
    }
}

using System;

namespace CalvaVo.FieldSoftware.Communications
{
    /// <summary>
    /// A byte stream to a device or a peer. Reads block until data arrives; one that waits past
    /// the stream's read timeout throws TimeoutException, and -1 (or 0 bytes) means the stream ended.
    /// </summary>
    public interface IRawCommunications : IDisposable
    {
        void Write(byte[] data);
        int Read(byte[] buffer, int offset, int count);
        int ReadByte();
    }
}

using System;
using System.IO;

namespace CalvaVo.FieldSoftware.Communications
{
    /// <summary>
    /// A reply to the IR auto-sensing wake-up: [message type][payload...][checksum].
    /// MessageType is one of OrionMessageType's (or EndpointApplicationMessageType's) values.
    /// </summary>
    public interface IResponse
    {
        byte MessageType { get; }
        Stream GetResponseStream();
    }

    public class IRResponse : IResponse
    {
        private readonly byte[] data;

        public IRResponse(byte[] data)
        {
            this.data = data;
        }

        public byte MessageType
        {
            get { return data[0]; }
        }

        /// <summary>
        /// The payload, without the message type and the checksum.
        /// </summary>
        public Stream GetResponseStream()
        {
            return new MemoryStream(data, 1, Math.Max(0, data.Length - 2), false);
        }
    }

    /// <summary>
    /// A wake-up reply of another length than the basic three bytes.
    /// </summary>
    public class ExtendedIRResponse : IRResponse
    {
        public ExtendedIRResponse(byte[] data) : base(data)
        {
        }
    }
}

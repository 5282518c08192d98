using System;
using System.Diagnostics;
using System.IO.Ports;

namespace CalvaVo.FieldSoftware.Communications
{
    /// <summary>
    /// A serial port as a byte stream; the port is opened here when it is not open yet. Reads block
    /// in short slices (Mono raises no DataReceived) until data arrives, the port's ReadTimeout
    /// passes (TimeoutException) or the stream is disposed (0 bytes, -1).
    /// </summary>
    public class SerialPortRawCommunications : IRawCommunications
    {
        private const int Slice = 100;

        private readonly SerialPort port;
        private readonly int readTimeout;
        private readonly object readLock = new object();
        private volatile bool disposed;

        public SerialPortRawCommunications(SerialPort port)
        {
            this.port = port;
            readTimeout = port.ReadTimeout;
            port.ReadTimeout = Slice;
            if (!port.IsOpen)
            {
                port.Open();
                // What the device sent while the port was closed is stale.
                port.DiscardInBuffer();
            }
        }

        public void Write(byte[] data)
        {
            port.Write(data, 0, data.Length);
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            var stopwatch = Stopwatch.StartNew();
            while (true)
            {
                lock (readLock)
                {
                    if (disposed)
                        return 0;
                    try
                    {
                        return port.Read(buffer, offset, count);
                    }
                    catch (TimeoutException)
                    {
                    }
                }
                if (readTimeout != SerialPort.InfiniteTimeout && stopwatch.ElapsedMilliseconds >= readTimeout)
                    throw new TimeoutException("No data arrived on " + port.PortName + " within " + readTimeout + " ms.");
            }
        }

        public int ReadByte()
        {
            var buffer = new byte[1];
            return Read(buffer, 0, 1) == 1 ? buffer[0] : -1;
        }

        public void Dispose()
        {
            disposed = true;
            lock (readLock)
            {
                if (port.IsOpen)
                    port.Close();
                port.Dispose();
            }
        }
    }
}

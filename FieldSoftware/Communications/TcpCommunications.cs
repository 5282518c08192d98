/*
 * Wraps a connected TcpClient's NetworkStream as IRawCommunications, either connecting to an
 * address and port itself or taking a client already accepted elsewhere. Writes are flushed at
 * once. Reads turn a socket timeout into TimeoutException, and turn any other I/O failure or a
 * disposed stream into 0 bytes, which ReadByte reports as -1, the end of the stream. Dispose
 * closes the stream, then the client.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace CalvaVo.FieldSoftware.Communications
{
    /// <summary>
    /// IRawCommunications over a TCP connection.
    /// </summary>
    public class TcpCommunications : IRawCommunications
    {
        private readonly TcpClient client;
        private readonly NetworkStream stream;

        public TcpCommunications(IPAddress address, int port)
            : this(Connect(address, port))
        {
        }

        public TcpCommunications(TcpClient client)
        {
            this.client = client;
            stream = client.GetStream();
        }

        private static TcpClient Connect(IPAddress address, int port)
        {
            // The client is made for the address's own family, so an IPv6 address connects as well
            // as an IPv4 one.
            var client = new TcpClient(address.AddressFamily);
            client.Connect(address, port);
            return client;
        }

        public void Write(byte[] data)
        {
            stream.Write(data, 0, data.Length);
            stream.Flush();
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            try
            {
                return stream.Read(buffer, offset, count);
            }
            catch (IOException ex)
            {
                var socketError = ex.InnerException as SocketException;
                // Only a timed-out socket is a timeout; a reset or closed connection reads as the
                // stream's end.
                if (socketError != null && socketError.SocketErrorCode == SocketError.TimedOut)
                    throw new TimeoutException(ex.Message, ex);
                return 0;
            }
            catch (ObjectDisposedException)
            {
                return 0;
            }
        }

        public int ReadByte()
        {
            var buffer = new byte[1];
            return Read(buffer, 0, 1) == 1 ? buffer[0] : -1;
        }

        public void Dispose()
        {
            stream.Dispose();
            client.Close();
        }
    }
}

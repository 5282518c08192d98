/*
 * Sends and receives text lines over a raw byte stream, using a background reader thread that the
 * constructor starts. Send appends CR LF and writes under a lock on the stream, so concurrent
 * sends do not interleave. The reader builds each line, hands it to the command callback on the
 * reader's own thread, and calls the closed callback once reading stops. Reading stops on end of
 * stream, on an I/O or object-disposed exception, or after disposal is noticed.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace CalvaVo.FieldSoftware.Communications
{
    /// <summary>
    /// Text commands over IRawCommunications, one a line ("\r\n" ends a line). Each line received
    /// is handed to the command callback; the closed callback runs once the peer goes away.
    /// </summary>
    public class ASCIIClient : IDisposable
    {
        private readonly IRawCommunications communications;
        private readonly Action<ASCIIClient, string> onCommand;
        private readonly Action<ASCIIClient> onClosed;
        private volatile bool disposed;

        public ASCIIClient(IRawCommunications communications, Action<ASCIIClient, string> onCommand)
            : this(communications, onCommand, null)
        {
        }

        public ASCIIClient(IRawCommunications communications, Action<ASCIIClient, string> onCommand, Action<ASCIIClient> onClosed)
        {
            this.communications = communications;
            this.onCommand = onCommand;
            this.onClosed = onClosed;
            new Thread(Receive) { IsBackground = true, Name = "ASCIIClient" }.Start();
        }

        public void Send(string command)
        {
            var data = Encoding.ASCII.GetBytes(command + "\r\n");
            lock (communications)
                communications.Write(data);
        }

        private void Receive()
        {
            var line = new StringBuilder();
            try
            {
                while (!disposed)
                {
                    int value;
                    try
                    {
                        value = communications.ReadByte();
                    }
                    catch (TimeoutException)
                    {
                        // A read timeout only means nothing arrived, so the loop goes round and
                        // checks the disposed flag again.
                        continue;
                    }
                    if (value < 0)
                        break;
                    if (value == '\n')
                    {
                        // A line ends at the line feed and a preceding carriage return is trimmed:
                        // the bytes "OK\r\n" give "OK", and a bare "\n" gives an empty command.
                        onCommand(this, line.ToString().TrimEnd('\r'));
                        line.Length = 0;
                    }
                    else
                    {
                        // Each byte becomes one char, so only single-byte text reads correctly.
                        line.Append((char)value);
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            if (onClosed != null)
                onClosed(this);
        }

        public void Dispose()
        {
            disposed = true;
            communications.SafeDispose();
        }
    }
}

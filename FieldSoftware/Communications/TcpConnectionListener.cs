/*
 * Starts listening in the constructor and accepts connections one at a time on a background
 * thread. Each one is wrapped in TcpCommunications and handed to onConnection on that same thread,
 * so a slow callback holds up the next accept. Dispose sets the flag and then stops the listener;
 * the pending accept throws, that exception is swallowed, and the loop sees the flag and ends.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace CalvaVo.FieldSoftware.Communications
{
    /// <summary>
    /// Listens on an end point and hands each accepted connection on as IRawCommunications.
    /// </summary>
    public class TcpConnectionListener : IDisposable
    {
        private readonly TcpListener listener;
        private readonly Action<IRawCommunications> onConnection;
        private volatile bool disposed;

        public TcpConnectionListener(IPEndPoint endPoint, Action<IRawCommunications> onConnection)
        {
            this.onConnection = onConnection;
            listener = new TcpListener(endPoint);
            listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "TcpConnectionListener" }.Start();
        }

        private void Accept()
        {
            while (!disposed)
            {
                try
                {
                    // Exceptions of the three caught types, whether they come from accepting or
                    // from the callback, are ignored and the loop accepts again.
                    onConnection(new TcpCommunications(listener.AcceptTcpClient()));
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        public void Dispose()
        {
            disposed = true;
            listener.Stop();
        }
    }
}

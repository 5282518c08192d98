using System;
using System.IO;
using System.Text;
using System.Threading;
using CalvaVo.FieldSoftware.Communications;

namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// The VersaProbe touch probe on its serial port (9600 8N1), read on a background thread until
    /// disposed. Each reading is one ASCII line: serial number "," reading "," flags CR LF, the flags
    /// holding "T" for a tamper and "E" for an encoder error ("-" for neither). The time of a reading
    /// is when its line arrives.
    /// </summary>
    public class VersaProbeCommunications : IVersaProbeCommunications, IDisposable
    {
        private readonly IRawCommunications communications;
        private volatile bool disposed;

        public VersaProbeCommunications(IRawCommunications communications)
        {
            this.communications = communications;
            new Thread(Read) { IsBackground = true, Name = "VersaProbeCommunications" }.Start();
        }

        public event EventHandler<EventArgs<VersaProbePacket>> PacketReceived;

        private void Read()
        {
            var line = new MemoryStream();
            try
            {
                int value;
                while (!disposed && (value = communications.ReadByte()) >= 0)
                {
                    if (value != '\n')
                    {
                        line.WriteByte((byte)value);
                        continue;
                    }
                    var fields = Encoding.ASCII.GetString(line.ToArray()).TrimEnd('\r').Split(',');
                    line.SetLength(0);
                    var handler = PacketReceived;
                    if (fields.Length < 3 || handler == null)
                        continue;
                    try
                    {
                        handler(this, new EventArgs<VersaProbePacket>(new VersaProbePacket
                        {
                            SerialNumber = fields[0].Trim(),
                            Reading = fields[1].Trim(),
                            ReadingDateTime = DateTime.UtcNow,
                            Tamper = fields[2].Contains("T"),
                            EncoderError = fields[2].Contains("E"),
                        }));
                    }
                    catch (Exception)
                    {
                        // A failing listener must not stop the reader.
                    }
                }
            }
            catch (Exception)
            {
                // The port closed or failed: no more readings.
            }
        }

        public void Dispose()
        {
            disposed = true;
            communications.Dispose();
        }
    }
}

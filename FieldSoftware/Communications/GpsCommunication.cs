using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace CalvaVo.FieldSoftware.Communications
{
    /// <summary>
    /// A position in degrees (north and east positive).
    /// </summary>
    public class GpsLocation
    {
        public GpsLocation(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
    }

    /// <summary>
    /// One NMEA sentence as received: "$...*hh" and its line end.
    /// </summary>
    public class NmeaFramingPacket
    {
        public NmeaFramingPacket(byte[] data)
        {
            RawData = new MemoryStream(data, false);
        }

        public Stream RawData { get; private set; }
    }

    /// <summary>
    /// A GPS receiver: each sentence it sends, and each position it fixes.
    /// </summary>
    public interface IGpsCommunication
    {
        event EventHandler<EventArgs<GpsLocation>> LocationChanged;
        event EventHandler<EventArgs<NmeaFramingPacket>> PacketReceived;
    }

    /// <summary>
    /// Reads NMEA 0183 sentences from a GPS receiver on a background thread until disposed.
    /// A sentence is "$" talker+type "," fields... ["*" two hex digits, the XOR of the characters
    /// between "$" and "*"] CR LF; one with a wrong checksum is dropped. Positions come from GGA
    /// (fix quality above 0) and RMC (status A) sentences: latitude ddmm.mmmm,N|S and longitude
    /// dddmm.mmmm,E|W.
    /// </summary>
    public class NmeaGpsCommunication : IGpsCommunication, IDisposable
    {
        private readonly IRawCommunications communications;
        private volatile bool disposed;

        public NmeaGpsCommunication(IRawCommunications communications)
        {
            this.communications = communications;
            new Thread(Read) { IsBackground = true, Name = "NmeaGpsCommunication" }.Start();
        }

        public event EventHandler<EventArgs<GpsLocation>> LocationChanged;
        public event EventHandler<EventArgs<NmeaFramingPacket>> PacketReceived;

        private void Read()
        {
            var line = new MemoryStream();
            try
            {
                int value;
                while (!disposed && (value = communications.ReadByte()) >= 0)
                {
                    if (value == '$')
                        line.SetLength(0);
                    line.WriteByte((byte)value);
                    if (value != '\n')
                        continue;
                    try
                    {
                        Received(line.ToArray());
                    }
                    catch (Exception)
                    {
                        // A failing listener must not stop the reader.
                    }
                    line.SetLength(0);
                }
            }
            catch (Exception)
            {
                // The port closed or failed: no more sentences.
            }
        }

        private void Received(byte[] data)
        {
            var sentence = Encoding.ASCII.GetString(data).TrimEnd('\r', '\n');
            if (!sentence.StartsWith("$") || !ChecksumMatches(sentence))
                return;
            Raise(PacketReceived, new NmeaFramingPacket(data));
            var star = sentence.IndexOf('*');
            var fields = (star < 0 ? sentence : sentence.Substring(0, star)).Split(',');
            var type = fields[0].Length >= 6 ? fields[0].Substring(3) : string.Empty;
            if (type == "GGA" && fields.Length > 6 && fields[6] != string.Empty && fields[6] != "0")
                RaiseLocation(fields[2], fields[3], fields[4], fields[5]);
            else if (type == "RMC" && fields.Length > 6 && fields[2] == "A")
                RaiseLocation(fields[3], fields[4], fields[5], fields[6]);
        }

        private static bool ChecksumMatches(string sentence)
        {
            var star = sentence.IndexOf('*');
            if (star < 0)
                return true;
            var sum = 0;
            for (var i = 1; i < star; i++)
                sum ^= sentence[i];
            int expected;
            return int.TryParse(sentence.Substring(star + 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out expected) && expected == sum;
        }

        private void RaiseLocation(string latitude, string northSouth, string longitude, string eastWest)
        {
            var lat = Degrees(latitude, 2);
            var lon = Degrees(longitude, 3);
            if (lat == null || lon == null)
                return;
            Raise(LocationChanged, new GpsLocation(northSouth == "S" ? -lat.Value : lat.Value, eastWest == "W" ? -lon.Value : lon.Value));
        }

        /// <summary>
        /// Degrees from NMEA's degrees and minutes ("4807.038" with 2 degree digits is 48° 7.038').
        /// </summary>
        private static double? Degrees(string value, int degreeDigits)
        {
            int degrees;
            double minutes;
            if (value.Length <= degreeDigits
                || !int.TryParse(value.Substring(0, degreeDigits), NumberStyles.None, CultureInfo.InvariantCulture, out degrees)
                || !double.TryParse(value.Substring(degreeDigits), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out minutes))
                return null;
            return degrees + minutes / 60;
        }

        private void Raise<T>(EventHandler<EventArgs<T>> handler, T value)
        {
            if (handler != null)
                handler(this, new EventArgs<T>(value));
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}

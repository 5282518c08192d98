using System.IO.Ports;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Model;

namespace CalvaVo.FieldSoftware.Devices
{
    /// <summary>
    /// The GPS receiver (NMEA 0183, 4800 8N1): commands get an IGpsCommunication, which keeps
    /// reading while connected.
    /// </summary>
    public class GpsDeviceManager : SerialDeviceManager
    {
        public GpsDeviceManager(Settings settings, string deviceType) : base(settings, deviceType)
        {
        }

        protected override SerialPort CreatePort(string portName)
        {
            return new SerialPort(portName, 4800, Parity.None, 8, StopBits.One);
        }

        protected override object CreateCommunications(IRawCommunications raw)
        {
            return new NmeaGpsCommunication(raw);
        }
    }
}

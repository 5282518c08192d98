using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;

namespace CalvaVo.FieldSoftware.Devices
{
    /// <summary>
    /// A device on a serial port: Connect opens the port of the device settings row whose Type is
    /// the device's type; Execute runs the command's Execute(X) with the device's communications X
    /// (connecting first when needed) and hands back what went wrong as errors. The port closes
    /// when the program's container is disposed.
    /// </summary>
    public abstract class SerialDeviceManager : IDeviceManager, IDisposable
    {
        private readonly Settings settings;
        private readonly object sync = new object();
        private IRawCommunications raw;
        private object communications;

        protected SerialDeviceManager(Settings settings, string deviceType)
        {
            this.settings = settings;
            DeviceType = deviceType;
        }

        public string DeviceType { get; private set; }

        public bool IsConnected
        {
            get { return communications != null; }
        }

        protected abstract SerialPort CreatePort(string portName);

        protected abstract object CreateCommunications(IRawCommunications raw);

        public IList<Error> Connect()
        {
            var errors = new List<Error>();
            lock (sync)
            {
                if (communications != null)
                    return errors;
                var row = settings.DeviceSettings.FirstOrDefault(item => item.ContainsKey("Type") && item["Type"] == DeviceType);
                if (row == null || !row.ContainsKey("Port") || string.IsNullOrEmpty(row["Port"]))
                {
                    errors.Add(new Error(ErrorType.Failure, "No " + DeviceType + " is set up in the hardware settings."));
                    return errors;
                }
                try
                {
                    raw = new SerialPortRawCommunications(CreatePort(row["Port"]));
                    communications = CreateCommunications(raw);
                }
                catch (Exception exception)
                {
                    raw.SafeDispose();
                    raw = null;
                    errors.Add(new Error(ErrorType.Failure, "Unable to open " + row["Port"] + " for the " + DeviceType + ": " + exception.Message));
                }
            }
            return errors;
        }

        public void Disconnect()
        {
            lock (sync)
            {
                communications.SafeDispose();
                raw.SafeDispose();
                communications = null;
                raw = null;
            }
        }

        public void Dispose()
        {
            Disconnect();
        }

        public IList<Error> Execute(object command)
        {
            var errors = Connect();
            if (errors.Count > 0)
                return errors;
            var current = communications;
            var method = command.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(item => item.Name == "Execute" && item.GetParameters().Length == 1 && item.GetParameters()[0].ParameterType.IsInstanceOfType(current));
            if (method == null)
            {
                errors.Add(new Error(ErrorType.Failure, command.GetType().Name + " cannot run on the " + DeviceType + "."));
                return errors;
            }
            try
            {
                method.Invoke(command, new[] { current });
            }
            catch (TargetInvocationException exception)
            {
                errors.Add(new Error(ErrorType.Failure, exception.InnerException.Message));
            }
            return errors;
        }
    }

    /// <summary>
    /// The IR head: commands get an ISuspendedCommunications; a read waits 2 s at most.
    /// </summary>
    public class IRHeadDeviceManager : SerialDeviceManager
    {
        public IRHeadDeviceManager(Settings settings, string deviceType) : base(settings, deviceType)
        {
        }

        protected override SerialPort CreatePort(string portName)
        {
            return new SerialPort(portName, 9600, Parity.None, 8, StopBits.One) { ReadTimeout = 2000, WriteTimeout = 2000 };
        }

        protected override object CreateCommunications(IRawCommunications raw)
        {
            return new SuspendedCommunications(raw);
        }
    }

    /// <summary>
    /// The ORION ME / CE radio transceiver: commands get an ITransceiverProtocol, which keeps
    /// listening while connected.
    /// </summary>
    public class TransceiverDeviceManager : SerialDeviceManager
    {
        public TransceiverDeviceManager(Settings settings, string deviceType) : base(settings, deviceType)
        {
        }

        protected override SerialPort CreatePort(string portName)
        {
            return new SerialPort(portName, 115200, Parity.None, 8, StopBits.One);
        }

        protected override object CreateCommunications(IRawCommunications raw)
        {
            return new TransceiverProtocol(raw);
        }
    }
}

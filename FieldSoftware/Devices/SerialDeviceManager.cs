using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Messages;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;

namespace CalvaVo.FieldSoftware.Devices
{
    /// <summary>
    /// A device on a serial port: Connect opens the port of the device settings row whose Type is
    /// the device's type; Execute runs the command's Execute(X) with the device's communications X
    /// (connecting first when needed) and hands back what went wrong as errors (a device that
    /// cannot be opened: FailureToInitializeDevice). The port closes when the program's container
    /// is disposed. Opening and closing are told on the Mediator, when there is one
    /// (DeviceConnected, DeviceDisconnected).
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

        public IMediator Mediator { get; set; }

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
                var port = PortName();
                if (port == null)
                {
                    errors.Add(new Error(ErrorType.FailureToInitializeDevice, "No " + DeviceType + " is set up in the hardware settings."));
                    return errors;
                }
                try
                {
                    raw = new SerialPortRawCommunications(CreatePort(port));
                    communications = CreateCommunications(raw);
                }
                catch (Exception exception)
                {
                    raw.SafeDispose();
                    raw = null;
                    errors.Add(new Error(ErrorType.FailureToInitializeDevice, "Unable to open " + port + " for the " + DeviceType + ": " + exception.Message));
                    return errors;
                }
            }
            if (Mediator != null)
                Mediator.Publish(new DeviceConnected { Type = DeviceType, Device = this });
            return errors;
        }

        /// <summary>
        /// The Port of the device's settings row; null when it has none.
        /// </summary>
        protected string PortName()
        {
            var row = settings.DeviceSettings.FirstOrDefault(item => item.ContainsKey("Type") && item["Type"] == DeviceType);
            return row == null || !row.ContainsKey("Port") || string.IsNullOrEmpty(row["Port"]) ? null : row["Port"];
        }

        /// <summary>
        /// The device's port for a job that holds it alone (the IR head's firmware upgrade, the
        /// probe's quick read): the device lets the port go, and it is opened afresh for the caller,
        /// who disposes it. A port that cannot be opened throws (IOException,
        /// UnauthorizedAccessException).
        /// </summary>
        public T OpenAlone<T>()
        {
            Disconnect();
            var port = PortName();
            if (port == null)
                throw new System.IO.IOException("No " + DeviceType + " is set up in the hardware settings.");
            return (T)CreateCommunications(new SerialPortRawCommunications(CreatePort(port)));
        }

        public void Disconnect()
        {
            bool connected;
            lock (sync)
            {
                connected = communications != null;
                communications.SafeDispose();
                raw.SafeDispose();
                communications = null;
                raw = null;
            }
            if (connected && Mediator != null)
                Mediator.Publish(new DeviceDisconnected { Type = DeviceType });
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

    /// <summary>
    /// The VersaProbe ("Touch", 9600 8N1): commands get an IVersaProbeCommunications.
    /// </summary>
    public class VersaProbeDeviceManager : SerialDeviceManager
    {
        public VersaProbeDeviceManager(Settings settings, string deviceType) : base(settings, deviceType)
        {
        }

        protected override SerialPort CreatePort(string portName)
        {
            return new SerialPort(portName, 9600, Parity.None, 8, StopBits.One);
        }

        protected override object CreateCommunications(IRawCommunications raw)
        {
            return new VersaProbeCommunications(raw);
        }
    }
}

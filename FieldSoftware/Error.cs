using System;
using System.Collections.Generic;

namespace CalvaVo.FieldSoftware
{
    public enum ErrorType
    {
        Information,
        Info = Information,
        Informational = Information,
        Status,
        Warning,
        Suppressed,
        Error,
        Failure = Error,
        ConnectionError,
        FailureToInitializeDevice,
        Fatal,
        Critical = Fatal,
        Blocking = Fatal
    }

    /// <summary>
    /// A message of a given kind, handed back by device managers and loaders.
    /// </summary>
    public class Error
    {
        public Error(ErrorType type, string message)
        {
            Type = type;
            Message = message;
        }

        public ErrorType Type { get; private set; }
        public string Message { get; private set; }

        public override string ToString()
        {
            return Type + ": " + Message;
        }
    }

    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }

    /// <summary>
    /// The token of a registered callback, handed back to remove it.
    /// </summary>
    public interface ICallback
    {
    }

    /// <summary>
    /// One device (by its type name, e.g. "IR Head", "ORION ME"): Execute runs a command object's
    /// Execute method with the device's communications and returns the errors met.
    /// </summary>
    public interface IDeviceManager
    {
        bool IsConnected { get; }
        IList<Error> Connect();
        void Disconnect();
        IList<Error> Execute(object command);
    }
}

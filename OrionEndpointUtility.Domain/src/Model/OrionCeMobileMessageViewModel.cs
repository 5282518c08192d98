/*
 * Builds the display model for a C-type endpoint message from a received packet, keeping the
 * packet for tamper checks, reading formatting and CSV output. Serial numbers below eight digits
 * are moved into the 70000000 range. Signal strength is computed on demand against the weakest and
 * strongest RSSI seen by any instance of this class. Update copies another message of the same
 * type into this one through the notifying setters and rewrites the bound row.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    public class OrionCeMobileMessageViewModel : MobileMessageViewModel
    {
        #region Constructors

        public OrionCeMobileMessageViewModel(MobileMessageReceivedPacket packet, bool engineeringMode)
        {
            this.engineeringMode = engineeringMode;

            message = packet;

            // Example: source 1234567 becomes 71234567, while 12345678 is kept as it is.
            serialNumber = (packet.Source < 10000000) ? (packet.Source + 70000000) : packet.Source;

            // In engineering mode the raw count is shown even for a tampered packet; otherwise the
            // tamper text replaces it.
            reading = (!this.engineeringMode && message.Status.Tamper) ? Resources.Tamper : packet.CurrentReading.ToString();
             meterType = "C " + packet.Status.ToShortName(packet.Source);
            statusText = packet.Status.FormatShortStatus();

            if (packet.RSSI != null)
            {
                rawRssi = packet.RSSI.Value;

                // high and low are static, so every packet widens one range shared across all C
                // messages; a value of zero counts as not yet set.
                if (rawRssi < low || low == 0)
                {
                    low = rawRssi;
                }

                if (rawRssi > high || high == 0)
                {
                    high = rawRssi;
                }
            }

            recieved = packet.PacketReceived.ToLocalTime();

            isGas = packet.Status.EndpointType.IsGas();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Maps rawRssi linearly onto the shared range, 0 at low and 100 at high, with integer
        /// division on each term. Example with low -100, high -40 and rawRssi -70: -7000/60 is -116
        /// and -10000/60 is -166, so the result is 50. A range of zero or less, as after only one
        /// packet, returns 0. The stored signalStrength field is not read here.
        /// </summary>
        public override int SignalStrength
        {
            get
            {
                if ((high - low) <= 0)
                {
                    return 0;
                }
                return (100 * rawRssi) / (high - low) - (100 * low) / (high - low);
            }
            set
            {
                base.SignalStrength = value;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Copy-constructor, designed so that msg we can do:
        ///     uniqueReadings.Add(msg.Clone());
        /// And be sure we get a fully independent clone of the object.
        /// </summary>
        /// <param name="other"></param>
        public OrionCeMobileMessageViewModel(OrionCeMobileMessageViewModel other)
        {
            // Raw data
            message = other.message;

            // Parsed Raw Data
            serialNumber = other.serialNumber;
            reading = other.reading;
            meterType = other.meterType;
            statusText = other.statusText;
            rawRssi = other.rawRssi;
            signalStrength = other.signalStrength;

            // Behavior Data
            engineeringMode = other.engineeringMode;
            recieved = other.recieved;
            isGas = other.isGas;
        }

        public override MobileMessageViewModel Clone()
        {
            // The copy gets no Next, Previous or bound row of its own, so it can be linked into a
            // second list without touching the source's links; it shares the same packet object.
            return new OrionCeMobileMessageViewModel(this);
        }

        public override void FormatReading(GasDriveCircle driveCircle, float pressureFactor)
        {
            FormatReading(driveCircle, pressureFactor, message.Status.Tamper, message.CurrentReading);
        }

        public override void Update(MobileMessageViewModel other)
        {
            // Requires the exact same runtime type, not merely a compatible one; null also throws.
            if (other == null || other.GetType() != GetType())
            {
                throw new ArgumentException("other");
            }
            var omsg = (OrionCeMobileMessageViewModel)other;
            this.message = omsg.message;
            this.SerialNumber = omsg.serialNumber;
            this.Reading = omsg.reading;
            this.MeterType = omsg.meterType;
            this.StatusText = omsg.statusText;
            this.RawRSSI = omsg.rawRssi;
            this.Recieved = omsg.recieved;
            this.IsGas = omsg.isGas;
            // underlyingRow must already be bound by AssignDataRow, because the row is rewritten
            // after the properties change.
            UpdateRow(underlyingRow);
            // Raised by hand because the getter is computed from rawRssi and the shared range, so
            // setting RawRSSI alone would not announce it.
            this.OnPropertyChanged("SignalStrength");
        }

        public override void UpdateRow(DataRow row)
        {
            base.UpdateRow(row);
            // Runs after the base write so that the tamper text overrides the reading column, even
            // if FormatReading has replaced the reading field.
            if (!engineeringMode && message.Status.Tamper)
            {
                row["Reading"] = Resources.Tamper;
            }
        }

        public override void WriteToCsv(TextWriter writer)
        {
            var indicators = message.Status.GetIndicators();
            writer.Write(serialNumber); writer.Write(",");
            writer.Write(message.CurrentReading); writer.Write(",");
            // An empty column keeps the CSV column layout the same as M messages.
            writer.Write(","); // C's do not have midnight reading
            writer.Write((object)message.PacketReceived); writer.Write(",");
            writer.Write(message.RSSI); writer.Write(",");
            writer.Write("false"); writer.Write(","); // C's do not have high accuracy indicator
            writer.Write(message.Status.Tamper); writer.Write(",");
            writer.Write(message.Status.NoUsage); writer.Write(",");
            writer.Write("false"); writer.Write(",");
            writer.Write(meterType); writer.Write(",");
            writer.Write("false"); writer.Write(","); // C's do not have hot pipe indicator
            writer.Write(indicators.Any(item => item == StatusIndicator.BatteryLow)); writer.Write(",");
            writer.Write("false"); //C's do not have Remote Disconnect, but for consistency's sake leave it here.
            writer.WriteLine();
        }

        #endregion

        #region Private fields

        private static int high;
        private static int low;
        private MobileMessageReceivedPacket message;
        private bool engineeringMode;

        #endregion
    }
}

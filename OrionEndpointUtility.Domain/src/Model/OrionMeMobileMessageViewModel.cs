/*
 * Builds the display model for an M, F or LTE endpoint message from a received packet, caching the
 * parsed status and the current and midnight readings alongside it. The meter type prefix comes
 * from the source number and the status indicators. The unit alternates by serial parity, and
 * signal strength is fixed at construction from a constant RSSI range. Update copies another
 * message of the same type through the notifying setters and rewrites the bound row. WriteToCsv
 * emits thirteen columns in the same positions as the C messages.
 */
using System;
using System.Data;
using System.Linq;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    public class OrionMeMobileMessageViewModel : MobileMessageViewModel
    {
        #region Constructors

        public OrionMeMobileMessageViewModel(MobileMessageReceivedPacket packet, bool engineeringMode)
        {
            this.engineeringMode = engineeringMode;

            message = packet;

            serialNumber = packet.Source;
            status = packet.Status;

            currentReading = packet.CurrentReading;
            // A missing midnight reading is stored, and exported, as 0.
            midnightReading = (packet.MidnightReading == null) ? 0 : packet.MidnightReading.Value;

            isDual = status.IsDual;

            reading = (!this.engineeringMode && status.Tamper) ? Resources.Tamper : (currentReading).ToString();
            meterType = GetMeterTypePrefix(packet) + packet.Status.ToShortName(packet.Source);
            statusText = packet.Status.FormatShortStatus();

            rawRssi = (packet.RSSI == null) ? 0 : packet.RSSI.Value;
            // Scales rawRssi onto the constant range -110 to -35 with integer division per term;
            // -11000/75 truncates to -146. For rawRssi -72, -7200/75 is -96, giving 50. A missing
            // RSSI, stored as 0, gives 146.
            signalStrength = (100 * rawRssi) / (high - low) - (100 * low) / (high - low);
            recieved = packet.PacketReceived.ToLocalTime();

            isGas = packet.Status.EndpointType.IsGas();

            // Even serial numbers go to UnitA and odd ones to UnitB, replacing the base default.
            unit = serialNumber % 2 == 0 ? Unit.UnitA : Unit.UnitB;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Copy-constructor, designed so that msg we can do:
        ///     uniqueReadings.Add(msg.Clone());
        /// And be sure we get a fully independent clone of the object.
        /// </summary>
        /// <param name="other"></param>
        public OrionMeMobileMessageViewModel(OrionMeMobileMessageViewModel other)
        {
            // Raw data
            message = other.message;

            // Behaviors
            engineeringMode = other.engineeringMode;

            // Parsedr Raw Data
            status = other.status;
            currentReading = other.currentReading;
            midnightReading = other.midnightReading;

            // Provided Data
            serialNumber = other.serialNumber;
            reading = other.reading;
            meterType = other.meterType;
            statusText = other.statusText;
            rawRssi = other.rawRssi;
            signalStrength = other.signalStrength;
            recieved = other.recieved;

            // Calculated Data
            isGas = other.isGas;
            isDual = other.isDual;
            unit = other.unit;
        }

        /// <summary>
        /// Sources above 99999999 get "LTE ". For other sources the Mmode indicator chooses between
        /// "M " and "F ".
        /// </summary>
        private string GetMeterTypePrefix(MobileMessageReceivedPacket packet)
        {
            string meterTypePrefix = "M ";
            if  (packet.Source > 99999999)
            {
                meterTypePrefix = "LTE ";
            }
            else
            {
                if (!packet.Status.GetIndicators().Any(item => item == StatusIndicator.Mmode))
                {
                    meterTypePrefix = "F ";
                }
            }

            return meterTypePrefix;
        }

        #endregion

        #region Public methods continued.

        public override MobileMessageViewModel Clone()
        {
            // As with the C type, the copy has fresh Next and Previous links and no bound row,
            // while sharing the packet with the source.
            return new OrionMeMobileMessageViewModel(this);
        }

        public override void FormatReading(GasDriveCircle driveCircle, float pressureFactor)
        {
            FormatReading(driveCircle, pressureFactor, message.Status.Tamper, message.CurrentReading);
        }

        /// <summary>
        /// Besides the shared fields, this copies engineeringMode and passes the stored signal
        /// strength through the SignalStrength setter, which raises its change notification; a null
        /// or different runtime type throws.
        /// </summary>
        public override void Update(MobileMessageViewModel msg)
        {
            if (msg == null || msg.GetType() != GetType())
            {
                throw new ArgumentException("other");
            }
            var omsg = (OrionMeMobileMessageViewModel)msg;
            message = omsg.message;
            engineeringMode = omsg.engineeringMode;
            status = omsg.status;
            currentReading = omsg.currentReading;
            midnightReading = omsg.midnightReading;
            SerialNumber = omsg.serialNumber;
            Reading = omsg.reading;
            MeterType = omsg.meterType;
            StatusText = omsg.statusText;
            RawRSSI = omsg.rawRssi;
            SignalStrength = omsg.signalStrength;
            Recieved = omsg.recieved;
            IsGas = omsg.isGas;
            // Requires AssignDataRow to have run; the row receives the copied values plus the
            // tamper override.
            UpdateRow(underlyingRow);
        }

        public override void UpdateRow(DataRow row)
        {
            base.UpdateRow(row);
            // Uses the cached status, which Update replaces together with the packet.
            if (!engineeringMode && status.Tamper)
            {
                row["Reading"] = Resources.Tamper;
            }
        }

        public override void WriteToCsv(System.IO.TextWriter writer)
        {
            // Indicators are read once and then searched once per flag column.
            var indicators = status.GetIndicators();

            writer.Write(serialNumber); writer.Write(",");
            writer.Write(currentReading); writer.Write(",");
            writer.Write(midnightReading); writer.Write(",");
            writer.Write((object)message.PacketReceived); writer.Write(",");
            writer.Write(message.RSSI); writer.Write(",");
            writer.Write(indicators.Any(item => item == StatusIndicator.HighAccuracy)); writer.Write(",");
            writer.Write(status.Tamper); writer.Write(",");
            writer.Write(status.NoUsage); writer.Write(",");
            writer.Write(indicators.Any(item => item == StatusIndicator.Reverse)); writer.Write(",");
            // The tenth column holds the endpoint type as its integer value, where a C message
            // writes its meter type text.
            writer.Write((int)status.EndpointType); writer.Write(",");
            writer.Write(indicators.Any(item => item == StatusIndicator.RadioSync)); writer.Write(",");
            writer.Write(indicators.Any(item => item == StatusIndicator.BatteryLow)); writer.Write(",");
            writer.Write(indicators.Any(item => item == StatusIndicator.RemoteDisconnect));
            writer.WriteLine();
        }

        #endregion

        #region Private fields

        private const int high = -35;
        private const int low = -110;
        private uint currentReading;
        private bool engineeringMode;
        private MobileMessageReceivedPacket message;
        private uint midnightReading;
        private Status status;

        #endregion
    }
}

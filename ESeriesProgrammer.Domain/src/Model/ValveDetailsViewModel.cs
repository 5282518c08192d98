/*
 * Holds the details shown for one valve and turns raw values into display text. Setters store
 * values through the inherited Set with a property name. Setters whose value feeds a derived
 * read-only property also call OnPropertyChanged for that derived name, so Position and
 * LastMovementTimeVisible refresh with their source. Setting BatteryLevel also rewrites
 * BatteryLevelText. AssignStatus decodes a valve status word and an optional endpoint status byte
 * into one comma-separated status string.
 */
using System;
using System.Text;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer.Model
{
    public class ValveDetailsViewModel : SynchronizedBaseEntity
    {
        private string serialNumber;
        private int positionValue;
        private string status;
        private DateTime? lastMovementTime;
        private int? batteryLevel;
        private string batteryLevelText;
        private bool btnOpenEnabled;
        private bool btnPartialEnabled;
        private bool btnCloseEnabled;
        private uint operatingMode;
        private uint firmwareType;
        private bool operatingModeVisible;

        /// <summary>
        /// A plain auto-property: unlike the others, assigning it goes through no Set call.
        /// </summary>
        public string EndpointSerialNumber { get; set; }
        public uint OperatingMode
        {
            get
            {
                return this.operatingMode;
            }
            set
            {
                this.Set(ref this.operatingMode, value, "OperatingMode");
            }
        }

        public bool OperatingModeVisible
        {
            get
            {
                return this.operatingModeVisible;
            }

            set
            {
                this.Set(ref this.operatingModeVisible, value, "OperatingModeVisible");
            }
        }

        public uint FirmwareType
        {
            get
            {
                return this.firmwareType;
            }

            set
            {
                this.Set(ref this.firmwareType, value, "FirmwareType");
            }
        }

        /// <summary>
        /// An OperatingMode of 0 maps to the storage-mode resource text, and any other value maps
        /// to the activated text.
        /// </summary>
        public string OperatingModeText
        {
            get
            {
                if (this.OperatingMode == 0)
                {
                    return CalvaVo.FieldSoftware.ESeriesProgrammer.Properties.Resources.Storage_Mode;
                }

                return CalvaVo.FieldSoftware.ESeriesProgrammer.Properties.Resources.Activated;
            }
        }

        /// <summary>
        /// A value of 4 reads "Valve"; every other value, including 0, reads "Endpoint".
        /// </summary>
        public string FirmwareTypeText
        {
            get
            {
                if (this.firmwareType == 4)
                {
                    return "Valve";
                }

                return "Endpoint";
            }
        }

        public string SerialNumber
        {
            get
            {
                return this.serialNumber;
            }

            set
            {
                this.Set(ref this.serialNumber, value, "SerialNumber");
            }
        }

        public int PositionValue
        {
            get
            {
                return this.positionValue;
            }

            // Position is computed from this field, so its change is raised here as well.
            set
            {
                this.Set(ref this.positionValue, value, "PositionValue");
                this.OnPropertyChanged("Position");
            }
        }

        /// <summary>
        /// Thresholds: 4 or below is Open, 75 or above is Closed, and 5 to 74 is Partial. For
        /// example, 40 gives "Partial", 80 gives "Closed", and any negative value gives "Open".
        /// </summary>
        public string Position
        {
            get
            {
                if (this.positionValue <= 4)
                {
                    return "Open";
                }
                else if (this.positionValue >= 75)
                {
                    return "Closed";
                }
                else
                {
                    return "Partial";
                }
            }
        }

        public string Status
        {
            get
            {
                return this.status;
            }

            set
            {
                this.Set(ref this.status, value, "Status");
            }
        }

        public DateTime? LastMovementTime
        {
            get
            {
                return this.lastMovementTime;
            }

            // LastMovementTimeVisible depends on this field being non-null, so its change is
            // raised alongside.
            set
            {
                this.Set(ref this.lastMovementTime, value, "LastMovementTime");
                this.OnPropertyChanged("LastMovementTimeVisible");
            }
        }

        public bool LastMovementTimeVisible
        {
            get
            {
                return this.lastMovementTime != null;
            }
        }

        public int? BatteryLevel
        {
            get
            {
                return this.batteryLevel;
            }

            // The text is rebuilt on every set. For example, 42 becomes "42%"; null becomes just
            // "%" because a null nullable formats as an empty string.
            set
            {
                this.Set(ref this.batteryLevel, value, "BatteryLevel");

                this.BatteryLevelText = BatteryLevel.ToString() + "%";
            }
        }

        public string BatteryLevelText
        {
            get
            {
                return this.batteryLevelText;
            }

            set
            {
                this.Set(ref this.batteryLevelText, value, "BatteryLevelText");
            }
        }

        public bool ButtonOpenEnabled
        {
            get
            {
                return this.btnOpenEnabled;
            }

            set
            {
                this.Set(ref this.btnOpenEnabled, value, "ButtonOpenEnabled");
            }
        }

        public bool ButtonPartialEnabled
        {
            get
            {
                return this.btnPartialEnabled;
            }

            set
            {
                this.Set(ref this.btnPartialEnabled, value, "ButtonPartialEnabled");
            }
        }

        public bool ButtonCloseEnabled
        {
            get
            {
                return this.btnCloseEnabled;
            }

            set
            {
                this.Set(ref this.btnCloseEnabled, value, "ButtonCloseEnabled");
            }
        }

        public ActuationMethod ActuationMethod
        {
            get;
            set;
        }

        /// <summary>
        /// Builds Status from the flags in this order: a maintenance failure or movement error
        /// first, then tamper, then locally actuated, with ", " between the parts that are present.
        /// </summary>
        public void AssignStatus(ushort valveStatus, byte? endpointStatus)
        {
            // Any one of the five lowest valve bits (0x01 to 0x10) counts as a movement error.
            bool hasMovementError = ((valveStatus & 0x0001) == 0x0001 || (valveStatus & 2) == 2 || (valveStatus & 4) == 4 || (valveStatus & 8) == 8 || (valveStatus & 0x10) == 0x10);
            // Valve bit 0x40, or endpoint bit 0x08 or 0x10, marks the lock; the endpoint bits are
            // checked only when an endpoint byte is given.
            bool hasPermanentLock = (valveStatus & 0x40) == 0x40 || (endpointStatus != null && (endpointStatus.Value & 0x0008) == 0x0008) || endpointStatus != null && (endpointStatus.Value & 0x0010) == 0x0010;
            // Valve bit 0x20 or endpoint bit 0x02. On its own this flag adds no text; it only
            // turns a movement error into a maintenance failure.
            bool intendedState = (valveStatus & 0x20) == 0x20 || (endpointStatus != null && (endpointStatus.Value & 0x0002) == 0x0002);
            // Tamper comes only from endpoint bit 0x20, so a null endpoint byte never reports it.
            bool hasTampered = endpointStatus != null && (endpointStatus.Value & 0x0020) == 0x0020;

            var sb = new StringBuilder();
            // For example, valveStatus 0x21 with no endpoint byte has both flags, so only the
            // maintenance-failure text is written and the movement-error text is skipped.
            if (intendedState && hasMovementError)
            {
                sb.Append(Properties.Resources.Maintenance_Failure);
            }
            else if (hasMovementError)
            {
                sb.Append(Properties.Resources.Movement_Error);
            }

            if (hasTampered)
            {
                // The separator goes in only when earlier text exists. For example, valveStatus
                // 0x40 with endpoint byte 0x20 gives the tamper text, then ", ", then the
                // locally-actuated text.
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }

                sb.Append(Properties.Resources.Valve_Tamper);
            }

            if (hasPermanentLock)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }

                sb.Append(Properties.Resources.Locally_Actuated);
            }

            // With no flags set, Status becomes an empty string.
            this.Status = sb.ToString();
        }
    }
}

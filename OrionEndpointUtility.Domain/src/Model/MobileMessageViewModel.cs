/*
 * Base view model for one received endpoint message. It holds parsed fields behind
 * change-notifying properties and links to neighbouring messages in a doubly linked chain through
 * Next and Previous. It also mirrors five of its values into a DataRow. Subclasses fill the fields
 * from a packet; the list owner calls AssignDataRow once to bind a row, and later calls Update to
 * refresh both the properties and that bound row.
 */
using System;
using System.Data;
using System.IO;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    public abstract class MobileMessageViewModel : SynchronizedBaseEntity
    {
        #region Public properties

        public bool IsDual
        {
            get { return isDual; }
            set { Set(ref isDual, value, "IsDual"); }
        }

        public bool IsGas
        {
            get { return isGas; }
            set { Set(ref isGas, value, "IsGas"); }
        }

        public bool ListenEnable
        {
            get { return listenEnable; }
            set { Set(ref listenEnable, value, "ListenEnable"); }
        }

        public string MeterType
        {
            get { return meterType; }
            set { Set(ref meterType, value, "MeterType"); }
        }

        /// <summary>
        /// Only AssignNext sets this link. The setter also raises NextEnabled, because that
        /// property is derived from Next and has no field of its own.
        /// </summary>
        public MobileMessageViewModel Next
        {
            get { return next; }
            private set
            {
                Set(ref next, value, "Next");
                OnPropertyChanged("NextEnabled");
            }
        }

        public bool NextEnabled
        {
            get { return Next != null; }
        }

        public int Number
        {
            get { return number; }
            set { Set(ref number, value, "Number"); }
        }

        public MobileMessageViewModel Previous
        {
            get { return previous; }
            private set
            {
                Set(ref previous, value, "Previous");
                OnPropertyChanged("PreviousEnabled");
            }
        }

        public bool PreviousEnabled
        {
            get { return Previous != null; }
        }

        public int RawRSSI
        {
            get { return rawRssi; }
            set { Set(ref rawRssi, value, "RawRSSI"); }
        }

        public string Reading
        {
            get { return reading; }
            set { Set(ref reading, value, "Reading"); }
        }

        public DateTime Recieved
        {
            get { return recieved; }
            set { Set(ref recieved, value, "Recieved"); }
        }

        public uint SerialNumber
        {
            get { return serialNumber; }
            set { Set(ref serialNumber, value, "SerialNumber"); }
        }

        /// <summary>
        /// Virtual so a subclass can compute the value instead of returning the stored field; the
        /// base setter still stores into signalStrength.
        /// </summary>
        public virtual int SignalStrength
        {
            get { return signalStrength; }
            set { Set(ref signalStrength, value, "SignalStrength"); }
        }

        public string StatusText
        {
            get { return statusText; }
            set { Set(ref statusText, value, "StatusText"); }
        }

        public Unit Unit
        {
            get { return unit; }
            set { Set(ref unit, value, "Unit"); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Messages start in listen mode and on UnitA; a subclass constructor may overwrite unit
        /// afterwards.
        /// </summary>
        public MobileMessageViewModel()
        {
            // Defaults
            listenEnable = true;
            unit = Unit.UnitA;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Keeps the row so that a later Update can rewrite the same row, then fills it right away.
        /// </summary>
        public virtual void AssignDataRow(DataRow row)
        {
            underlyingRow = row;
            UpdateRow(row);
        }

        /// <summary>
        /// Links both directions and returns the new node, so a list owner can make it the new tail
        /// in one expression. A null argument throws at next.Previous, after Next has already been
        /// set to null.
        /// </summary>
        public MobileMessageViewModel AssignNext(MobileMessageViewModel next)
        {
            Next = next;
            next.Previous = this;
            return next;
        }

        public abstract MobileMessageViewModel Clone();

        public abstract void FormatReading(GasDriveCircle driveCircle, float pressureFactor);

        /// <summary>
        /// Writes exactly the five columns that the message list's table defines; a row that lacks
        /// one of these columns makes the indexer throw.
        /// </summary>
        public virtual void UpdateRow(DataRow row)
        {
            row["SerialNumber"] = serialNumber;
            row["Reading"] = reading;
            row["MeterType"] = meterType;
            row["StatusText"] = statusText;
            row["RSSI"] = rawRssi;
        }

        public abstract void Update(MobileMessageViewModel other);

        public abstract void WriteToCsv(TextWriter writer);

        #endregion

        #region Protected fields

        protected bool isDual;
        protected bool isGas;
        protected bool listenEnable;
        protected string meterType;
        protected MobileMessageViewModel next;
        protected int number;
        protected MobileMessageViewModel previous;
        protected int rawRssi;
        protected string reading;
        protected DateTime recieved;
        protected uint serialNumber;
        protected int signalStrength;
        protected string statusText;
        protected DataRow underlyingRow;
        protected Unit unit;

        #endregion

        #region Protected methods

        /// <summary>
        /// Leaves reading untouched when the message is tampered or no drive circle is given.
        /// Otherwise it scales the raw count, truncating to uint, and with subcount digits splits
        /// that many low digits off after a dash. Example: reading 12345, factor 1.5 and two
        /// subcount digits: 18517.5 becomes 18517, which splits into 185 and 17, giving "185-17".
        /// It writes the field directly, so no change notification is raised here.
        /// </summary>
        protected void FormatReading(GasDriveCircle driveCircle, float pressureFactor, bool tamper, uint reading)
        {
            if (!tamper && driveCircle != null)
            {
                uint factoredReading = (uint)(reading * pressureFactor);

                // Check if we have a subcount
                if (driveCircle.SubcountDigitsQuantity > 0)
                {
                    uint mod = (uint)Math.Pow(10, driveCircle.SubcountDigitsQuantity);
                    string subcountReading = (factoredReading % mod).ToString("0".Repeat(driveCircle.SubcountDigitsQuantity));
                    factoredReading = (factoredReading / mod);
                    this.reading = factoredReading + "-" + subcountReading;
                }
                else
                {
                    this.reading = factoredReading.ToString();
                }
            }
        }

        #endregion
    }
}

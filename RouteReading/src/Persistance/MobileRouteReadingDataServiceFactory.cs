/*
 * Maps fields of a Service (reading status, mobile RF configuration and firmware version) to and
 * from columns of a SQL Server Compact table. Each column class appends its column definitions to
 * a CREATE statement, appends its column names to a SELECT list, writes values into an updatable
 * record in Insert, and rebuilds the property from a data reader in Select. Both Insert and Select
 * receive the first ordinal and step through consecutive positions, so the order in which columns
 * are appended must match the order in which they are read and written.
 */
using CalvaVo.FieldSoftware.Data;
using CalvaVo.FieldSoftware.Orion;
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;
using System.Text;

namespace CalvaVo.FieldSoftware.RouteReading.Persistance
{
    public class ReadingStatusDatabaseColumnVersion2 : DatabaseColumn<Service>
    {

        public ReadingStatusDatabaseColumnVersion2()
            : base("ReadingStatus")
        {
            // Set to 2 to match the two columns this class appends to the create and select
            // statements.
            OrdinalCount = 2;
        }

        public override void AppendCreateStatement(StringBuilder builder)
        {
            builder.Append("ReadingStatusByte int null, ReadingMeterType int null");
        }

        public override void AppendSelectStatement(StringBuilder builder)
        {
            builder.Append("ReadingStatusByte, ReadingMeterType");
        }

        /// <summary>
        /// Writes the first status byte into the first column, and the second byte only when the
        /// status yields more than one. When ReadingStatus is null, this method sets no value in
        /// either column.
        /// </summary>
        public override void Insert(Service obj, SqlCeUpdatableRecord record, int ordinal)
        {
            if (obj.ReadingStatus != null)
            {
                var buffer = obj.ReadingStatus.ToArray();
                record.SetValue(ordinal, buffer[0]);

                if (buffer.Length > 1)
                {
                    record.SetValue(ordinal + 1, buffer[1]);
                }
            }
        }

        /// <summary>
        /// Both columns are stored as int and narrowed back to byte. The status becomes null
        /// whenever the first column is null, whatever the second holds. A first value alone is
        /// parsed as a one-byte status, and both values as a two-byte status.
        /// </summary>
        public override void Select(Service obj, IDataReader reader, int ordinal)
        {
            byte? status01 = null;
            if (!reader.IsDBNull(ordinal))
            {
                status01 = (byte)reader.GetInt32(ordinal);
            }

            byte? status02 = null;
            if (!reader.IsDBNull(ordinal + 1))
            {
                status02 = (byte)reader.GetInt32(ordinal + 1);
            }

            if ((!status01.HasValue && !status02.HasValue) || (!status01.HasValue && status02.HasValue))
            {
                obj.ReadingStatus = null;
            }
            else if (!status02.HasValue)
            {
                // For example, a stored 5 with a null second column becomes Status.Parse(new[] { 5
                // }). A CeStatus built this way is then updated from the AMR serial number, but
                // only when that serial number converts to a uint.
                obj.ReadingStatus = Status.Parse(new[] { status01.Value });
                var value = obj.AmrSerialNumber.ToUInt32();
                if (obj.ReadingStatus is CeStatus && value.HasValue)
                {
                    ((CeStatus)obj.ReadingStatus).UpdateFromSerialNumber(value.Value);
                }
            }
            else
            {
                obj.ReadingStatus = Status.Parse(new[] { status01.Value, status02.Value });
            }
        }
    }

    public class MobileConfigurationDatabaseColumnVersion2 : DatabaseColumn<Service>
    {

        public MobileConfigurationDatabaseColumnVersion2()
            : base("MobileConfiguration")
        {
            // Set to 6 to match the six RF configuration columns appended below, in the same
            // order.
            OrdinalCount = 6;
        }

        public override void AppendCreateStatement(StringBuilder builder)
        {
            builder.Append("MobileRfConfiguration_EndpointPreviousDateTime datetime null, ")
                .Append("MobileRfConfiguration_ProfileInterval int null, ")
                .Append("MobileRfConfiguration_Start int null, ")
                .Append("MobileRfConfiguration_BackupTime int null, ")
                .Append("MobileRfConfiguration_TransmitInterval int null, ")
                .Append("MobileRfConfiguration_PowerLevel int null");
        }

        public override void AppendSelectStatement(StringBuilder builder)
        {
            builder.Append("MobileRfConfiguration_EndpointPreviousDateTime, ")
                .Append("MobileRfConfiguration_ProfileInterval, ")
                .Append("MobileRfConfiguration_Start, ")
                .Append("MobileRfConfiguration_BackupTime, ")
                .Append("MobileRfConfiguration_TransmitInterval, ")
                .Append("MobileRfConfiguration_PowerLevel");
        }

        /// <summary>
        /// Writes the six values in the same order as the create and select statements, casting the
        /// numeric fields to int. A null MobileConfiguration writes nothing.
        /// </summary>
        public override void Insert(Service obj, SqlCeUpdatableRecord record, int ordinal)
        {
            if (obj.MobileConfiguration != null)
            {
                record.SetValue(ordinal++, obj.MobileConfiguration.EndpointPreviousDateTime);
                record.SetValue(ordinal++, (int)obj.MobileConfiguration.Interval);
                record.SetValue(ordinal++, (int)obj.MobileConfiguration.MobileScheduleStart);
                record.SetValue(ordinal++, (int)obj.MobileConfiguration.MobileBackupTime);
                record.SetValue(ordinal++, (int)obj.MobileConfiguration.MobileInterval);
                record.SetValue(ordinal++, (int)obj.MobileConfiguration.MobilePowerLevel);
            }
        }

        /// <summary>
        /// A new MobileConfiguration is built when at least one of the six columns is non-null. It
        /// reads all six in order, narrowing each int back to byte, or to ushort for the schedule
        /// start.
        /// </summary>
        public override void Select(Service obj, IDataReader reader, int ordinal)
        {
            if (!reader.IsDBNull(ordinal) ||
                !reader.IsDBNull(ordinal + 1) ||
                !reader.IsDBNull(ordinal + 2) ||
                !reader.IsDBNull(ordinal + 3) ||
                !reader.IsDBNull(ordinal + 4) ||
                !reader.IsDBNull(ordinal + 5))
            {
                obj.MobileConfiguration = new MobileConfiguration
                {
                    EndpointPreviousDateTime = reader.GetDateTime(ordinal++),
                    Interval = (byte)reader.GetInt32(ordinal++),
                    MobileScheduleStart = (ushort)reader.GetInt32(ordinal++),
                    MobileBackupTime = (byte)reader.GetInt32(ordinal++),
                    MobileInterval = (byte)reader.GetInt32(ordinal++),
                    MobilePowerLevel = (byte)reader.GetInt32(ordinal++)
                };
            }
        }
    }

    /// <summary>
    /// A column made of a single field whose SQL type is fixed at construction. Values are moved
    /// through the supplied get and set delegates.
    /// </summary>
    public class SimpleDatabaseColumn<T, TPropertyType> : DatabaseColumn<T>
    {
        private string dataType;

        public SimpleDatabaseColumn(
            string name,
            string dataType,
            bool isNullable,
            Func<T, object> get,
            Action<T, TPropertyType> set)
            : base(name)
        {
            // An empty data type is rejected the same way as a null one.
            if (string.IsNullOrEmpty(dataType))
            {
                throw new ArgumentNullException("dataType");
            }

            if (get == null)
            {
                throw new ArgumentNullException("get");
            }

            if (set == null)
            {
                throw new ArgumentNullException("set");
            }

            this.dataType = dataType;
            Get = get;
            IsNullable = isNullable;
            Set = set;
        }

        protected Func<T, object> Get { get; private set; }

        protected bool IsNullable { get; private set; }

        protected Action<T, TPropertyType> Set { get; private set; }

        protected virtual void AppendPostDataType(StringBuilder builder)
        {
        }

        /// <summary>
        /// Produces "name type", then any suffix from AppendPostDataType, then " null" when the
        /// column is nullable. For example, a 64-length string column named X yields "X
        /// nvarchar(64) null".
        /// </summary>
        public override void AppendCreateStatement(StringBuilder builder)
        {
            builder.Append(Name);
            builder.Append(" ");
            builder.Append(dataType);
            AppendPostDataType(builder);
            if (IsNullable)
            {
                builder.Append(" null");
            }
        }

        public override void Insert(T obj, SqlCeUpdatableRecord record, int ordinal)
        {
            record.SetValue(ordinal, Get(obj));
        }

        /// <summary>
        /// A stored value is cast directly to TPropertyType. A database null assigns
        /// default(TPropertyType) only if the column is nullable; otherwise the property keeps its
        /// current value.
        /// </summary>
        public override void Select(T obj, IDataReader reader, int ordinal)
        {
            if (!reader.IsDBNull(ordinal))
            {
                Set(obj, (TPropertyType)reader.GetValue(ordinal));
            }
            else if (IsNullable)
            {
                Set(obj, default(TPropertyType));
            }
        }
    }

    /// <summary>
    /// Always declared as a nullable nvarchar column, with Length written in parentheses after the
    /// type.
    /// </summary>
    public class StringDatabaseColumn<T> : SimpleDatabaseColumn<T, string>
    {

        public StringDatabaseColumn(string name, int length, Func<T, object> get, Action<T, string> set)
            : base(name, "nvarchar", true, get, set)
        {
            Length = length;
        }

        public int Length { get; set; }

        protected override void AppendPostDataType(StringBuilder builder)
        {
            builder.Append("(");
            builder.Append(Length);
            builder.Append(")");
        }
    }

    public class FirmwareVersionDatabaseColumnVersion2 : StringDatabaseColumn<Service>
    {

        public FirmwareVersionDatabaseColumnVersion2()
            : base("AmrFirmwareVersion", 64, GetValue, SetValue)
        {
        }

        /// <summary>
        /// Turns the firmware type into the text stored after the version numbers. Any type other
        /// than the three listed is stored as "UNKNOWN".
        /// </summary>
        private static string ToOldProtocolType(FirmwareType value)
        {
            switch (value)
            {
                case FirmwareType.OrionSe:
                    return "ORION SE";
                case FirmwareType.OrionCe:
                    return "ORION CE";
                case FirmwareType.OrionSeTest:
                    return "ORION SE TEST";
                default:
                    return "UNKNOWN";
            }
        }

        /// <summary>
        /// Reverses ToOldProtocolType for the three known names. Any other text maps to
        /// OrionSeTest.
        /// </summary>
        private static FirmwareType ToNewProtocolType(string value)
        {
            switch (value)
            {
                case "ORION SE":
                    return FirmwareType.OrionSe;
                case "ORION CE":
                    return FirmwareType.OrionCe;
                case "ORION SE TEST":
                    return FirmwareType.OrionSeTest;
                default:
                    return FirmwareType.OrionSeTest;
            }
        }

        /// <summary>
        /// Stores the version as "Major.Minor TYPE". For example, Major 2, Minor 10 and OrionCe
        /// give "2.10 ORION CE". A null FirmwareVersion stores null.
        /// </summary>
        private static object GetValue(Service srv)
        {
            object value = null;
            if (srv.FirmwareVersion != null)
            {
                value = string.Format("{0}.{1} {2}", srv.FirmwareVersion.Major, srv.FirmwareVersion.Minor, ToOldProtocolType(srv.FirmwareVersion.Type));
            }

            return value;
        }

        private static void SetValue(Service srv, object value)
        {
            var str = value as string;
            if (str.HasValue())
            {
                // Splitting on dots and spaces turns "2.10 ORION CE" into 2, 10, ORION and CE. The
                // parts from the third onward are rejoined with spaces to give the type name.
                // Non-numeric version parts become 0.
                var parts = str.Split(new[] { '.', ' ' });
                // At least four parts are needed. A stored "2.10 UNKNOWN" splits into only three
                // parts, so FirmwareVersion is left unchanged.
                if (parts.Length > 3)
                {
                    srv.FirmwareVersion = new FirmwareVersion
                    {
                        Major = parts[0].ToByte() ?? 0x00,
                        Minor = parts[1].ToByte() ?? 0x00,
                        Type = ToNewProtocolType(parts.Skip(2).DelimitStrings(" "))
                    };
                }
            }
        }
    }
}

/*
 * Two ways to store a service's flow-rate results. The Version2 mapping spreads them over five
 * nullable columns, written and read in one fixed ordinal order. The blob column stores them as
 * one byte array, converted through the Get and Set delegates.
 */
namespace CalvaVo.FieldSoftware.RouteReading.Persistance
{
    using SqlServerCe = System.Data.SqlServerCe;
    using System.Data;
    using System.Text;
    using CalvaVo.FieldSoftware.Orion;
    using System;

    public class FlowRateResultsDatabaseMappingVersion2 : DatabaseColumn<Service>
    {
        public FlowRateResultsDatabaseMappingVersion2()
            : base("FlowRateResults")
        {
            // Five ordinals, one per column, in the same order as the create and select lists and
            // the Insert and Select code; changing one order without the others would misread
            // columns.
            this.OrdinalCount = 5;
        }

        public override void AppendCreateStatement(StringBuilder builder)
        {
            builder.Append("FlowRateStudy_StartDateTime datetime null, ")
                .Append("FlowRateStudy_IntervalCount int null, ")
                .Append("FlowRateStudy_Minimum int null, ")
                .Append("FlowRateStudy_Maximum int null, ")
                .Append("FlowRateStudy_Total int null");
        }

        public override void AppendSelectStatement(StringBuilder builder)
        {
            builder.Append(
                "FlowRateStudy_StartDateTime, FlowRateStudy_IntervalCount, FlowRateStudy_Minimum, FlowRateStudy_Maximum, FlowRateStudy_Total");
        }

        public override void Insert(Service obj, SqlServerCe.SqlCeUpdatableRecord record, int ordinal)
        {
            // With no results, nothing is set for these five ordinals.
            if (obj.FlowRateResults != null)
            {
                record.SetValue(ordinal++, obj.FlowRateResults.StartTime);
                // The stored values are cast to int, and Select casts them back to ushort, so a
                // stored value above 65535 would be truncated on reading.
                record.SetValue(ordinal++, (int)obj.FlowRateResults.Intervals);
                record.SetValue(ordinal++, (int)obj.FlowRateResults.MinimumRead);
                record.SetValue(ordinal++, (int)obj.FlowRateResults.MaximumRead);
                record.SetValue(ordinal++, (int)obj.FlowRateResults.TotalRead);
            }
        }

        public override void Select(Service obj, IDataReader reader, int ordinal)
        {
            // All five columns must be non-null; a partly filled row leaves FlowRateResults as it
            // was.
            if (!reader.IsDBNull(ordinal) &&
                !reader.IsDBNull(ordinal + 1) &&
                !reader.IsDBNull(ordinal + 2) &&
                !reader.IsDBNull(ordinal + 3) &&
                !reader.IsDBNull(ordinal + 4))
            {
                // Object initializer assignments run in written order, so ordinal++ reads the five
                // columns from ordinal to ordinal + 4 in sequence.
                obj.FlowRateResults = new FlowRateResults()
                {
                    StartTime = reader.GetDateTime(ordinal++),
                    Intervals = (ushort)reader.GetInt32(ordinal++),
                    MinimumRead = (ushort)reader.GetInt32(ordinal++),
                    MaximumRead = (ushort)reader.GetInt32(ordinal++),
                    TotalRead = (ushort)reader.GetInt32(ordinal++)
                };
            }
        }
    }

    public class FlowRateResultsDatabaseColumn : BlobDatabaseColumn<Service>
    {
        public FlowRateResultsDatabaseColumn()
            : base("FlowRateResults", (int)FlowRatePacketSize.Single)
        {
            this.Get = this.GetFlowRateResults;
            this.Set = this.SetFlowRateStudyResults;
        }

        private byte[] GetFlowRateResults(Service service)
        {
            // A service with no results yields a null blob.
            if (service.FlowRateResults != null)
            {
                return service.FlowRateResults.ToArray();
            }
            else
            {
                return null;
            }
        }

        private void SetFlowRateStudyResults(Service service, byte[] data)
        {
            // The stored bytes are parsed back through RFSingleFlowRateResultParser.
            service.FlowRateResults = new FlowRateResults(new RFSingleFlowRateResultParser(data));
        }
    }
}

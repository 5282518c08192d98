/*
 * A column mapping that takes no storage: it uses zero ordinals and adds nothing to create or
 * select statements, inserts or reads, so the name can sit in a column list without a physical
 * column.
 */
namespace CalvaVo.FieldSoftware.RouteReading.Persistance
{
    using System.Data;
    using System.Data.SqlServerCe;
    using System.Text;

    internal class EmptyDatabaseColumn<T> : DatabaseColumn<T>
    {
        public EmptyDatabaseColumn(string name)
            : base(name)
        {
            this.OrdinalCount = 0;
        }

        public override void AppendCreateStatement(StringBuilder builder)
        {
        }

        public override void Insert(T obj, SqlCeUpdatableRecord record, int ordinal)
        {
        }

        public override void Select(T obj, IDataReader reader, int ordinal)
        {
        }

        public override void AppendSelectStatement(StringBuilder builder)
        {
        }
    }
}

using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Text;

namespace CalvaVo.FieldSoftware.RouteReading.Persistance
{
    /// <summary>
    /// Maps a member of T to OrdinalCount columns of its table: their part of the CREATE TABLE and
    /// SELECT lists, the values of a new record, and back from a row read.
    /// </summary>
    public abstract class DatabaseColumn<T>
    {
        protected DatabaseColumn(string name)
        {
            Name = name;
            OrdinalCount = 1;
        }

        public string Name { get; private set; }

        public int OrdinalCount { get; protected set; }

        public abstract void AppendCreateStatement(StringBuilder builder);

        public virtual void AppendSelectStatement(StringBuilder builder)
        {
            builder.Append(Name);
        }

        public abstract void Insert(T obj, SqlCeUpdatableRecord record, int ordinal);

        public abstract void Select(T obj, IDataReader reader, int ordinal);
    }

    /// <summary>
    /// A member kept as bytes of at most the given size.
    /// </summary>
    public class BlobDatabaseColumn<T> : DatabaseColumn<T>
    {
        public BlobDatabaseColumn(string name, int size)
            : base(name)
        {
            Size = size;
        }

        public int Size { get; private set; }

        protected Func<T, byte[]> Get { get; set; }

        protected Action<T, byte[]> Set { get; set; }

        public override void AppendCreateStatement(StringBuilder builder)
        {
            builder.Append(Name).Append(" varbinary(").Append(Size).Append(") null");
        }

        public override void Insert(T obj, SqlCeUpdatableRecord record, int ordinal)
        {
            record.SetValue(ordinal, (object)Get(obj) ?? DBNull.Value);
        }

        /// <summary>
        /// A null column leaves the member as it is.
        /// </summary>
        public override void Select(T obj, IDataReader reader, int ordinal)
        {
            if (!reader.IsDBNull(ordinal))
                Set(obj, (byte[])reader.GetValue(ordinal));
        }
    }
}

namespace CalvaVo.FieldSoftware.Data
{
    using System.Collections.Generic;

    /// <summary>
    /// Commands on a route database with their values as parameters.
    /// </summary>
    public static class SqlCeCommandExtensions
    {
        public static SqlCeCommand CreateCommand(this SqlCeConnection connection, string commandText, IEnumerable<KeyValuePair<string, object>> parameters)
        {
            var command = connection.CreateCommand();
            command.CommandText = commandText;
            foreach (var parameter in parameters)
                command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
            return command;
        }
    }
}

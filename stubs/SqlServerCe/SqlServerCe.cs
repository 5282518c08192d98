// Stand-in for System.Data.SqlServerCe (SQL Server Compact 3.5, as on Windows CE): only the members
// RouteReading calls. A database file is an SQLite file under the name the program gives it
// (RouteReading.sdf, Backup.sdf, Current.sdf); the work is handed on to Mono.Data.Sqlite. The
// T-SQL forms the program writes that SQLite reads otherwise are rewritten here ("delete Table
// where" without FROM; parameter names matched without regard to case, as SQL CE does).
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public enum ResultSetOptions
    {
        None = 0,
        Updatable = 1,
        Scrollable = 2,
    }

    public class SqlCeException : DbException
    {
        public SqlCeException(string message, Exception inner = null)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Creates the database file the connection string names ("Data Source=file").
    /// </summary>
    public class SqlCeEngine : IDisposable
    {
        private readonly string file;

        public SqlCeEngine(string connectionString)
        {
            file = SqlCeConnection.DataSourceOf(connectionString);
        }

        public void CreateDatabase()
        {
            if (File.Exists(file))
                throw new SqlCeException("The database file already exists: " + file);
            using (var connection = new SqliteConnection("Data Source=" + file + ";Version=3"))
                connection.Open();
        }

        public void Dispose()
        {
        }
    }

    public class SqlCeConnection : IDisposable
    {
        private readonly string file;

        public SqlCeConnection(string connectionString)
        {
            file = DataSourceOf(connectionString);
            Inner = new SqliteConnection("Data Source=" + file + ";Version=3");
        }

        internal SqliteConnection Inner { get; private set; }

        public string DataSource
        {
            get { return file; }
        }

        public ConnectionState State
        {
            get { return Inner.State; }
        }

        internal static string DataSourceOf(string connectionString)
        {
            var part = connectionString.Split(';').Select(item => item.Split(new[] { '=' }, 2))
                .FirstOrDefault(item => item.Length == 2 && string.Equals(item[0].Trim(), "Data Source", StringComparison.OrdinalIgnoreCase));
            if (part == null)
                throw new ArgumentException("The connection string names no Data Source.");
            return part[1].Trim().Trim('"', '\'');
        }

        /// <summary>
        /// As SQL CE, a file that is not there is not made by opening it.
        /// </summary>
        public void Open()
        {
            if (!File.Exists(file))
                throw new SqlCeException("The database file cannot be found: " + file);
            Inner.Open();
        }

        public void Close()
        {
            Inner.Close();
        }

        public SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand { Connection = this };
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public class SqlCeParameterCollection
    {
        internal readonly List<KeyValuePair<string, object>> Items = new List<KeyValuePair<string, object>>();

        public void AddWithValue(string parameterName, object value)
        {
            // AddWithValue returns nothing in this stub, unlike SQL CE, where it returns the
            // SqlCeParameter it added.
            Items.Add(new KeyValuePair<string, object>(parameterName.StartsWith("@") ? parameterName : "@" + parameterName, value ?? DBNull.Value));
        }

        public void Clear()
        {
            Items.Clear();
        }

        public int Count
        {
            get { return Items.Count; }
        }
    }

    public class SqlCeCommand : IDisposable
    {
        private static readonly Regex DeleteWithoutFrom = new Regex(@"^\s*delete\s+(?!from\b)", RegexOptions.IgnoreCase);

        public SqlCeCommand()
        {
            Parameters = new SqlCeParameterCollection();
            CommandType = CommandType.Text;
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection)
            : this()
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }

        public CommandType CommandType { get; set; }

        public SqlCeConnection Connection { get; set; }

        public SqlCeParameterCollection Parameters { get; private set; }

        private SqliteCommand Build()
        {
            var text = DeleteWithoutFrom.Replace(CommandText, "delete from ");
            var command = Connection.Inner.CreateCommand();
            foreach (var parameter in Parameters.Items)
            {
                // SQL CE matches a parameter whatever the case it is written in.
                text = Regex.Replace(text, Regex.Escape(parameter.Key) + @"\b", parameter.Key, RegexOptions.IgnoreCase);
                var value = parameter.Value;
                if (value is Enum)
                    value = Convert.ToInt32(value);
                command.Parameters.AddWithValue(parameter.Key, value);
            }
            command.CommandText = text;
            return command;
        }

        private T Run<T>(Func<SqliteCommand, T> action)
        {
            if (CommandType == CommandType.TableDirect)
                throw new InvalidOperationException("A TableDirect command is run through ExecuteResultSet.");
            try
            {
                using (var command = Build())
                    return action(command);
            }
            catch (SqliteException ex)
            {
                throw new SqlCeException(ex.Message, ex);
            }
        }

        public int ExecuteNonQuery()
        {
            return Run(command => command.ExecuteNonQuery());
        }

        public object ExecuteScalar()
        {
            return Run(command => command.ExecuteScalar());
        }

        /// <summary>
        /// Here ExecuteReader always runs CommandText as SQL, unlike SQL CE, where a TableDirect
        /// command reads every row of the table it names.
        /// </summary>
        public IDataReader ExecuteReader()
        {
            try
            {
                return Build().ExecuteReader();
            }
            catch (SqliteException ex)
            {
                throw new SqlCeException(ex.Message, ex);
            }
        }

        /// <summary>
        /// With CommandType.TableDirect, CommandText is a table name: its records can be made and
        /// inserted, their ordinals being the table's columns in order.
        /// </summary>
        public SqlCeResultSet ExecuteResultSet(ResultSetOptions options)
        {
            // A Text command throws here, unlike SQL CE, whose ExecuteResultSet also opens a
            // result set over a query.
            if (CommandType != CommandType.TableDirect)
                throw new NotSupportedException("Only TableDirect result sets are kept by this stand-in.");
            var columns = new List<string>();
            using (var command = Connection.Inner.CreateCommand())
            {
                command.CommandText = "PRAGMA table_info(\"" + CommandText.Replace("\"", "\"\"") + "\")";
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        columns.Add(reader.GetString(1));
            }
            if (columns.Count == 0)
                throw new SqlCeException("The specified table does not exist. [ " + CommandText + " ]");
            return new SqlCeResultSet(Connection, CommandText, columns, options);
        }

        public void Dispose()
        {
        }
    }

    public class SqlCeResultSet : IDisposable
    {
        private readonly SqlCeConnection connection;
        private readonly string table;
        private readonly IList<string> columns;
        private readonly ResultSetOptions options;

        internal SqlCeResultSet(SqlCeConnection connection, string table, IList<string> columns, ResultSetOptions options)
        {
            this.connection = connection;
            this.table = table;
            this.columns = columns;
            this.options = options;
        }

        public SqlCeUpdatableRecord CreateRecord()
        {
            return new SqlCeUpdatableRecord(columns);
        }

        /// <summary>
        /// Inserts the record's values; a column never set takes its default (null).
        /// </summary>
        public void Insert(SqlCeUpdatableRecord record)
        {
            if ((options & ResultSetOptions.Updatable) == 0)
                throw new InvalidOperationException("The result set is not updatable.");
            var set = Enumerable.Range(0, columns.Count).Where(i => record.IsSet(i)).ToList();
            var command = new SqlCeCommand(
                string.Format("INSERT INTO {0} ({1}) VALUES ({2})", table,
                    string.Join(", ", set.Select(i => columns[i])), string.Join(", ", set.Select(i => "@p" + i))),
                connection);
            if (set.Count == 0)
                command.CommandText = "INSERT INTO " + table + " DEFAULT VALUES";
            foreach (var i in set)
                command.Parameters.AddWithValue("@p" + i, record.GetValue(i));
            command.ExecuteNonQuery();
        }

        public void Dispose()
        {
        }
    }

    public class SqlCeUpdatableRecord
    {
        private readonly IList<string> columns;
        private readonly object[] values;
        private readonly bool[] set;

        internal SqlCeUpdatableRecord(IList<string> columns)
        {
            this.columns = columns;
            values = new object[columns.Count];
            set = new bool[columns.Count];
        }

        public int FieldCount
        {
            get { return columns.Count; }
        }

        public string GetName(int ordinal)
        {
            return columns[ordinal];
        }

        public void SetValue(int ordinal, object value)
        {
            if (ordinal < 0 || ordinal >= values.Length)
                throw new IndexOutOfRangeException("The record has no column " + ordinal + ".");
            values[ordinal] = value ?? DBNull.Value;
            set[ordinal] = true;
        }

        public object GetValue(int ordinal)
        {
            return values[ordinal];
        }

        internal bool IsSet(int ordinal)
        {
            return set[ordinal];
        }
    }
}

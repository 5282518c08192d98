/*
 * Pairs a database column with its ordinal position in a result.
 */
namespace CalvaVo.FieldSoftware.RouteReading.Persistance
{
	public class DatabaseColumnInfo<T>
	{
		public DatabaseColumnInfo(DatabaseColumn<T> column, int ordinal)
		{
			this.Ordinal = ordinal;
			this.Column = column;
		}

		public int Ordinal { get; set; }

		public DatabaseColumn<T> Column { get; set; }
	}
}

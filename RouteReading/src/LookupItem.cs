/*
 * Holds one lookup entry, an integer id with its display text.
 */
namespace CalvaVo.FieldSoftware.RouteReading
{
	public class LookupItem
	{
		public int Id { get; set; }

		public string Value { get; set; }

		public override string ToString()
		{
			return this.Value;
		}
	}
}

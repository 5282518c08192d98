/*
 * Pairs display text with any value; ToString returns the text so list controls show it.
 */
namespace CalvaVo.FieldSoftware.RouteReading.Model
{
  public class SelectionOption
  {
    public SelectionOption(string text, object value)
    {
      Text = text;
      Value = value;
    }

    public string Text { get; set; }
    public object Value { get; set; }


    public override string ToString()
    {
      return Text;
    }
  }
}

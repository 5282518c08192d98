/*
 * Carries one service type's entry direction and its text for a page; entries start selectable
 * unless set otherwise.
 */
namespace CalvaVo.FieldSoftware.RouteReading.Model
{
  public class TextEntryDirectionPageViewModel
  {
    public TextEntryDirectionPageViewModel()
    {
      Selectable = true;
    }

    public bool Selectable { get; set; }
    public string ServiceTypeDescription { get; set; }
    public int ServiceTypeId { get; set; }
    public string EntryDirection { get; set; }
    public string EntryDirectionText { get; set; }
  }
}

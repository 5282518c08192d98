/*
 * Holds one font choice offered on a font-size selection page; it starts selectable, with a fixed
 * sample string as its description and FontTypeId at zero.
 */
namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    public class DisplayFieldFontSizeSelectionPageModel
    {
        public DisplayFieldFontSizeSelectionPageModel()
        {
            Selectable = true;
            FontTypeDescription = "AaBbYyZz";
        }

        public bool Selectable { get; set; }

        public string FontTypeDescription { get; set; }
        public int FontTypeId { get; set; }
    }
}

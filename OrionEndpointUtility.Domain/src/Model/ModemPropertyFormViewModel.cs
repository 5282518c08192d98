/*
 * Pairs a title with a description for a modem property form; the constructor's name argument
 * becomes Title.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    public class ModemPropertyFormViewModel
    {
        public string Description { get; set; }
        public string Title { get; set; }

        public ModemPropertyFormViewModel(string name, string description)
        {
            Title = name;
            Description = description;
        }
    }
}

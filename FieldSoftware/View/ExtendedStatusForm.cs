namespace CalvaVo.FieldSoftware.View
{
    /// <summary>
    /// The window an extended status is shown over (ExtendedStatusFormPresenter builds the list of
    /// indicators itself).
    /// </summary>
    public interface IExtendedStatusForm : IView
    {
    }

    public class ExtendedStatusForm : BaseForm, IExtendedStatusForm
    {
    }
}

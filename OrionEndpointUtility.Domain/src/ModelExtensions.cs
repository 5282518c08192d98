/*
 * Copies a gas drive circle chosen in a selection dialog into an IR programming view model: the
 * selected object itself, its description, its subcount and dial quantities, and the dialog's
 * pressure factor.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
    using CalvaVo.FieldSoftware.Model;
    using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;

    /// <seealso cref="CalvaVo.FieldSoftware.OrionEndpointUtility.Model.OrionIRProgrammingPageViewModel"/>
    public static class ModelExtensions
    {
        /// <param name="viewModel">The view model.</param>
        /// <param name="result">The result.</param>
        public static void AssignGasDriveCircle(
            this OrionIRProgrammingPageViewModel viewModel,
            GasDriveCircleSelectionDialogViewModel result )
        {
            viewModel.Set( "GasDriveCircle", result.Selected );
            // result.Selected must be non-null; otherwise this line throws a
            // NullReferenceException after the previous line has already run.
            viewModel.DriveCircle = result.Selected.Description;
            viewModel.ReadingSubCounts = result.Selected.SubcountDigitsQuantity;
            viewModel.ReadingDigits = result.Selected.DialsQuantity;
            viewModel.PressureFactor = result.PressureFactor;
        }
    }
}

/*
 * Builds the E-Series main menu when the presenter is constructed: IR detection, RF detection,
 * hardware settings and exit, in that order, each labelled from the localized resources. Only the
 * exit entry carries its own action, which publishes an exit-application message through the
 * mediator. The view and the dialog services pass straight to the base presenter.
 */
using CalvaVo.FieldSoftware.ESeriesProgrammer.Properties;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.Shell.View;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer.Presenter
{
    /// <summary>
    /// The main menu of the E-Series programmer: valve actuation over IR or RF, the hardware
    /// settings, and exit.
    /// </summary>
    public class ESeriesSOVMainPagePresenter : MenuSelectionPagePresenter
    {
        public ESeriesSOVMainPagePresenter(IMenuSelectionPage view, IMediator mediator, ISelectionDialogDisplayer selectionDialogDisplayer, ITextDialogDisplayer textDialogDisplayer, Settings settings)
            : base(view, mediator, selectionDialogDisplayer, textDialogDisplayer, settings)
        {
            AddMenu("IR Detection", Resources.IR_Valve_Actuation)
                .AddMenu("RF Detection", Resources.RF_Valve_Actuation)
                .AddMenu("Hardware Settings", Resources.Hardware_Settings)
                .AddMenu("Exit", Resources.Exit, () => mediator.Publish(new Shell.Messages.ExitApplication()))
                .ExitOnRight()
                .ConfigureMenuHost(host =>
                {
                    host.Title = Resources.E_Series_Utility;
                    // The right-hand text reads Exit to pair with the ExitOnRight call earlier in
                    // the same chain.
                    host.RightText = Resources.Exit;
                });
        }
    }
}

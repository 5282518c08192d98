/*
 * Registers what the shell provides with the container. ShellForm is registered as a singleton and
 * is also returned for IApplicationShell, IView, ICursorChanger and IMenuHost, so all of these
 * resolve to the one main window; DialogDisplayer likewise serves both dialog interfaces. The page
 * presenter registered here is added under a name, which is how the shell looks pages up.
 */
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.Shell.View;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.Shell
{
    /// <summary>
    /// What every program takes from the shell: the framework's registrations, the main window,
    /// the mediator, the dialogs and the shared pages.
    /// </summary>
    public class ShellConfiguration : ConfigurationExpression
    {
        public ShellConfiguration()
        {
            // One mediator for the whole program, so messages published by any page reach
            // subscribers on the main window.
            For<IMediator>().Use<Mediator>().Singleton();
            For<ShellForm>().Use<ShellForm>().Singleton();
            For<IApplicationShell>().Use(context => context.GetInstance<ShellForm>());
            For<IView>().Use(context => context.GetInstance<ShellForm>());
            For<ICursorChanger>().Use(context => context.GetInstance<ShellForm>());
            For<ISoundPlayer>().Use<SoundPlayer.ResourceSoundPlayer>().Singleton();
            For<IMenuHost>().Use(context => context.GetInstance<ShellForm>());
            For<DialogDisplayer>().Use<DialogDisplayer>().Singleton();
            For<ITextDialogDisplayer>().Use(context => context.GetInstance<DialogDisplayer>());
            For<ISelectionDialogDisplayer>().Use(context => context.GetInstance<DialogDisplayer>());
            For<IProgressReporterForm>().Use<ProgressReporterForm>();
            For<IExtendedStatusForm>().Use<ExtendedStatusForm>();
            For<ITimeVerificationPage>().Use<TimeVerificationPage>();
            For<IMenuSelectionPage>().Use<Shell.View.MenuSelectionPage>();
            // Named lets ShellForm.Navigate resolve this presenter by the page name "Add Device".
            For<IPagePresenter>().Add<AddDevicePresenter>().Named("Add Device");
        }
    }
}

/*
 * Binds each page interface to a concrete WinForms page class, so asking this configuration for an
 * interface gives back that form.
 */
using CalvaVo.FieldSoftware.RepeaterProgrammer.View;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer
{
    public class RepeaterProgrammerWinFormsConfig : RepeaterProgrammerConfiguration
    {
        public RepeaterProgrammerWinFormsConfig() {
            For<IAddEditEndpointPage>().Use<AddEditEndpointPage>();
            For<IListenPage>().Use<ListenPage>();
            For<IRepeaterSetupStep1Page>().Use<RepeaterSetupStep1Page>();
            For<IRepeaterSetupStep2Page>().Use<RepeaterSetupStep2Page>();
            For<ITransmitPage>().Use<TransmitPage>();
            // Unlike the other pairings, the splash interface maps to a class whose name does not
            // simply drop the leading I.
            For<ISplashPage>().Use<SplashScreenPage>();
        }
    }
}

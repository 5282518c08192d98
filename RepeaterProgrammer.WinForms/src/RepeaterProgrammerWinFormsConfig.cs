/*
 * Maps each page interface of the repeater programmer to its WinForms class, so whatever resolves
 * pages through the inherited configuration receives these concrete forms, including the splash
 * screen.
 */
using CalvaVo.FieldSoftware.RepeaterProgrammer.View;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer
{
    public class RepeaterProgrammerWinFormsConfig : RepeaterProgrammerConfiguration
    {
        public RepeaterProgrammerWinFormsConfig()
        {
            For<IAddEditEndpointPage>().Use<AddEditEndpointPage>();
            For<IListenPage>().Use<ListenPage>();
            For<IRepeaterSetupStep1Page>().Use<RepeaterSetupStep1Page>();
            For<IRepeaterSetupStep2Page>().Use<RepeaterSetupStep2Page>();
            For<ITransmitPage>().Use<TransmitPage>();
            For<ISplashPage>().Use<SplashScreenPage>();
        }
    }
}

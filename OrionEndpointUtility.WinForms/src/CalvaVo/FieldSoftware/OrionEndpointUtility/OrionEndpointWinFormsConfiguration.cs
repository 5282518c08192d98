/*
 * Registers which WinForms page or dialog class the container supplies for each view interface the
 * utility asks for, so code that resolves an interface gets the concrete control listed here. Each
 * For<T>().Use<U>() pair binds one interface to one implementation and holds no state.
 */
using CalvaVo.FieldSoftware.OrionEndpointUtility.View;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility
{
    public class OrionEndpointWinFormsConfiguration : CalvaVo.FieldSoftware.IocContainer.ConfigurationExpression
    {
        public OrionEndpointWinFormsConfiguration()
        {
            For<ISplashPage>().Use<SplashPage>();
            For<IOrionQuickReadAllPage>().Use<OrionQuickReadAllPage>();
            For<IOrionQuickReadSinglePage>().Use<OrionQuickReadSinglePage>();
            For<ITransferProfilesPage>().Use<TansferProfilesPage>();
            // The interface and class names differ here, so searching by the interface name alone
            // will not find this implementation.
            For<IOrionProfilingPage>().Use<OrionMeProfilingPage>();
            For<IOrionIRProgrammingPage>().Use<OrionIrProgrammingPage>();
            For<IOrionIRDetectionPage>().Use<OrionIRDetectionPage>();
            For<IOrionMeEnhancedNetworkInstallerThridPage>().Use<OrionMeEnhancedNetworkInstallerThridPage>();
            For<IOrionMeInstallerSecondPage>().Use<OrionMeInstallerSecondPage>();
            For<IOrionMeInstallerFirstPage>().Use<OrionMeInstallerFirstPage>();
            For<IStatusRetrievalForm>().Use<StatusRetrievalPage>();
            For<IModemPropertyForm>().Use<ModemPropertyForm>();
            // The interface name is used as it is declared, including its spelling, so the
            // registration matches it exactly.
            For<IOrionCellualrIRProgrammingPage>().Use<OrionCellularIRProgrammingPage>();
            For<IOrionCellularNetworkCommunicationTestPage>().Use<OrionCellularNetworkCommunicationTestPage>();
            For<IOrionMERFAdvancedDialog>().Use<OrionRfAdvancedDialog>();
            For<IOrionMEIRAdvancedDialog>().Use<OrionMEIRAdvancedDialog>();
            For<IGpsInputDialog>().Use<GpsInputDialog>();
            For<IModemPropertyForm>().Use<ModemPropertyForm>();
            For<IOrionCellularV5AdvancedIrPage>().Use<OrionCellularV5AdvancedIrPage>();
            For<IOrionCellularStartupPage>().Use<OrionCellularStartupPage>();
        }
    }
}

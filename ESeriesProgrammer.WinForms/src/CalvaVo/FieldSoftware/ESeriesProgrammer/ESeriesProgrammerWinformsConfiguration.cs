/*
 * Registers the WinForms page classes that the IoC container hands out for each page interface.
 */
using CalvaVo.FieldSoftware.ESeriesProgrammer.View;
using CalvaVo.FieldSoftware.IocContainer;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer
{
    internal class ESeriesProgrammerWinformsConfiguration : ConfigurationExpression
    {
        public ESeriesProgrammerWinformsConfiguration()
        {
            // Each For/Use pair maps one interface to one concrete page, so replacing a page means
            // changing its Use type here.
            For<IESeriesOrionIRDetectionPage>().Use<OrionIRDetectionPage>();
            For<IESeriesOrionRFDetectionPage>().Use<OrionRFDetectionPage>();
            For<IESeriesSOVDetailsPage>().Use<ValveDetailsPage>();
            For<ISplashPage>().Use<SplashPage>();
        }
    }
}

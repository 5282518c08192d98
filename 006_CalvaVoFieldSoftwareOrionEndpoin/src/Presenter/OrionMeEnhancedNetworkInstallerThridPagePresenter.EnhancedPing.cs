using CalvaVo.FieldSoftware.Orion;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter {
	public partial class OrionMeEnhancedNetworkInstallerThridPagePresenter {
		/// <summary>
		/// Newer endpoints run the gateway ping themselves: the endpoint is asked for a targeted
		/// ping of every gateway, and the page then waits for its packets (OnMessageReceived):
		/// a discovery-ready packet asks again, its next mobile message ends the test.
		/// </summary>
		private void RunEnhancedPing(IOrionMeRFCommunications coms, uint endpointSerialNumber) {
			waitingForMobileMessage = true;
			coms.TargetedPing(endpointSerialNumber, uint.MaxValue, 6, true);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter {
	public partial class OrionMeEnhancedNetworkInstallerThridPagePresenter {
		/// <summary>
		/// Newer endpoints run the gateway ping themselves: the endpoint is asked for a targeted
		/// ping of every gateway, six times; each gateway that answered is listed with one ping
		/// detail per answer. The page then waits for its packets (OnMessageReceived): a
		/// discovery-ready packet asks again, its next mobile message ends the test.
		/// </summary>
		private void RunEnhancedPing(IOrionMeRFCommunications coms, uint endpointSerialNumber) {
			waitingForMobileMessage = true;
			var heardAt = DateTime.UtcNow;
			var gateways = new List<GatewayHeardViewModel>();
			foreach (var gatewaySerialNumber in coms.TargetedPing(endpointSerialNumber, uint.MaxValue, 6, true) ?? new uint[0]) {
				var gateway = gateways.FirstOrDefault(item => item.Text == gatewaySerialNumber.ToString());
				if (gateway == null) {
					gateways.Add(gateway = new GatewayHeardViewModel { Color = System.Drawing.SystemColors.ControlLight, Text = gatewaySerialNumber.ToString() });
				}
				gateway.Pings.Add(new NetworkPingDetail(gatewaySerialNumber, heardAt) { IsBroadcast = true });
			}
			model.GatewaysHeard = gateways;
		}
	}
}

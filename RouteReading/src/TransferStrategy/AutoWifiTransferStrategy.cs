using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using CalvaVo.FieldSoftware.Native;
using CalvaVo.FieldSoftware.RouteReading.Properties;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.TransferStrategy
{
	/// <summary>
	/// Turns on the wifi and waits for the caller to establish a connection.
	/// When a connection is established, the caller is told to do the upload.
	/// When the caller is finished, the wifi is turned off.
	/// </summary>
	public class AutoWifiTransferStrategy : IUnloadStrategy, ILoadStrategy
	{
        /// <summary>
        /// Instance of the ITransferStrategy being used to load or unload.
        /// </summary>
        private ITransferStrategy transferStrategy;

	    public AutoWifiTransferStrategy(ITransferStrategy importTransferStrategy)
	    {
	        transferStrategy = importTransferStrategy;
	    }

        public void Execute(IProgressReporter reporter, IList<Error> errorAggregator)
		{
			// Only the first Ethernet-type wireless device is powered; if there is none, the
			// method waits for an address from any adapter.
			using (WirelessDevicePowerManagement powerManagement = new WirelessDevicePowerManagement())
			{
				WirelessDevice firstWirelessDevice = powerManagement.FirstOrDefault(item => item.DeviceType == WirelessDeviceType.Ethernet);
				if (firstWirelessDevice != null)
				{
					// Only call ChangePower if it is not already powered on
					if (firstWirelessDevice.Status != WirelessDeviceStatus.Enabled)
					{
						firstWirelessDevice.ChangePower(true);
					}
				}
			}

			// Go until the menu buttons say cancel
			IProgressReporterForm progressForm = reporter as IProgressReporterForm;
			DialogMenuViewModel menuButton = null;
			if (progressForm != null)
			{
				// The menu item is created with the OK label and then relabeled as Cancel;
				// choosing it sets Canceled, which ends the wait loop below.
				menuButton = progressForm.AddMenu(Resources.OK, () => reporter.Canceled = true);
				menuButton.Text = Resources.Cancel;
			}
			else
			{
				// A detached menu model keeps the code below free of null checks when the reporter
				// has no form.
				menuButton = new DialogMenuViewModel();
			}

			// Wait for a connection
			reporter.ProgressText = Resources.Acquiring_IP_Address;
			reporter.Style = ProgressStyle.Marquee;
			string ip;
			// Polls once a second with no timeout, so only an address or a cancel ends the wait.
			while ((ip = GetIPAddress()).Length == 0 && !reporter.Canceled)
			{
				Thread.Sleep(1000);
			}

			// Perform the strategy
			if (!reporter.Canceled)
			{
                // Cancel is disabled once the transfer starts, so the transfer cannot be
                // interrupted from this menu.
                menuButton.Enabled = false;
                this.transferStrategy.Execute(reporter, errorAggregator);
			}

			// Wifi is powered off after both a cancel and a completed transfer. An exception
			// thrown by the transfer skips this step.
			using (WirelessDevicePowerManagement powerManagement = new WirelessDevicePowerManagement())
			{
				WirelessDevice firstWirelessDevice = powerManagement.FirstOrDefault(item => item.DeviceType == WirelessDeviceType.Ethernet);
				if (firstWirelessDevice != null)
				{
					// Only call ChangePower if it is not already powered off
					if (firstWirelessDevice.Status != WirelessDeviceStatus.Disabled)
					{
						firstWirelessDevice.ChangePower(false);
					}
				}
			}
		}

		/// <summary>
		/// Gets the IP address assigned to the 802.11 adapter.
		/// The dns's host name is used to determine the IP address
		/// assigned to the 802.11 network adapter if the address
		/// assigned is not recognized as an invalid address
		/// (localhost or none).
		/// </summary>
		private string GetIPAddress()
		{
			string result = string.Empty;
			// Only the first address of the host entry is checked. An empty address list throws
			// here.
			IPAddress[] ipAddresses = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList;
			result = ipAddresses[0].ToString();
			if (string.Equals(result, IPAddress.Parse("127.0.0.1").ToString()) ||
				string.Equals(result, IPAddress.Parse("0.0.0.0").ToString()))
			{
				result = string.Empty;
			}
			return result;
		}

		public void CleanUp()
		{
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Gets a string suitable for showing on a dialog,
		/// when starting up this file based transfer.
		/// </summary>
		public TransferSummary GetSummary()
		{
			return transferStrategy.GetSummary();
		}
	}
}

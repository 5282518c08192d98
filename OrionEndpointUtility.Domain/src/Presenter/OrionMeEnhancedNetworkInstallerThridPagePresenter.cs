/*
 * Runs the final step of a network installer wizard, where the endpoint pings nearby gateways and
 * the results go to a CSV log. Attach connects the ORION ME transceiver on a thread pool thread
 * and registers OnMessageReceived. The left key stays off until a packet from this endpoint
 * arrives while waitingForDiscoveryPacket is set. Before isFinished is set, the left key runs a
 * ping and the right key goes back. After that, the left key appends one CSV row per recorded ping
 * and changes page, and the right key pings again. The key handlers, the packet callback and
 * thread pool work all share the three flags and the view model.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Security.Principal;
using System.Threading;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.OrionEndpointUtility.View;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter {
	public partial class OrionMeEnhancedNetworkInstallerThridPagePresenter : BasePresenter, IPagePresenter {
		#region Fields

		public OrionMeEnhancedNetworkInstallerThridPagePresenter(IOrionMeEnhancedNetworkInstallerThridPage view, IMediator mediator, OrionMeInstallerViewModel model, IIdentity identity, IDeviceManager deviceManager, ITextDialogDisplayer textDialogDisplayer, ICursorChanger cursorChanger) {
			this.view = view;
			this.mediator = mediator;
			this.model = model;
			this.identity = identity;
			this.deviceManager = deviceManager;
			this.textDialogDisplayer = textDialogDisplayer;
			this.cursorChanger = cursorChanger;

			view.ChangeCulture(Resources.Culture);

			// The view model is supplied by the caller, so gateways heard on an earlier run are
			// cleared before this page starts.
			model.GatewaysHeard.Clear();
			model.Instructions = Resources.Please_place_your_endpoint_into_position;
			model.ProgressText = Resources.Starting_Discovery_Mode;
			model.ProgressTextVisible = true;
			model.Synchronizer = view;

			view.DataContext = model;

			// Both subscriptions are removed in DisposeManaged.
			mediator.Subscribe< LeftSoftKeyPressed>( OnLeftSoftKeyPressed);
			mediator.Subscribe<RightSoftKeyPressed>(OnRightSoftKeyPressed);
		}

		#endregion

		#region Event Handlers

		private void OnLeftSoftKeyPressed( LeftSoftKeyPressed e) {
			e.Cancel = true;

			// Both keys stay off while the work runs. On the ping path the ping methods turn them
			// back on; on the save path the lines after the try block do.
			host.LeftEnabled = false;
			host.RightEnabled = false;

			if( !isFinished) {
				Ping();
			}
			else {
				cursorChanger.Change("WaitCursor");

				try {
					// Thirteen header columns match the thirteen values written per row. The
					// installer PIN column is filled with identity.Name.
					const string columnHeaders = "Endpoint Serial Number,Inserller PIN,Installation Time,Reading,Raw Status,GPS Location,Is Broadcast,Gateway Serial Number,Gateway RSSI, Gateway Channel,Ping Unused 1,Ping Unused 2,Endpoint RSSI";
					var file = FileInfoExtensions.EnsureFileLocation(new[] { Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ORION", "RecInstallLog.csv" });

					// Existence is checked before the StreamWriter opens the file in append mode,
					// so the header is written only into a file that did not exist yet.
					var fileAlreadyExists = file.Exists;
					var fileStream = new StreamWriter(file.FullName, true);

					try {
						if( !fileAlreadyExists) {
							fileStream.WriteLine(columnHeaders);
						}

						// Pings are flattened across gateways, one row each: two gateways with
						// three and one pings give four rows. No pings means no rows.
						foreach( var ping in model.GatewaysHeard.SelectMany( item => item.Pings)) {
							fileStream.Write(model.EndpointData.SerialNumber);
							fileStream.Write(",");
							fileStream.Write(identity.Name);
							fileStream.Write(",");
							fileStream.Write(ping.PacketReceived);
							fileStream.Write(",");
							fileStream.Write(model.EndpointData.Reading.ToString());
							fileStream.Write(",");
							// Status bytes become hyphen-separated hex, for example bytes 0x01 and
							// 0xA2 give 01-A2.
							fileStream.Write(BitConverter.ToString(model.EndpointData.Status.ToArray()));
							fileStream.Write(",");
							// Invariant culture with six decimals keeps commas out of this field,
							// for example 44.123456/-93.000000 (latitude first). An invalid
							// location writes Not_Set instead.
							fileStream.Write(model.IsGpsLocationValid ? string.Format(CultureInfo.InvariantCulture, "{0:F6}/{1:F6}", model.Latitude.Value, model.Longitude.Value) : Resources.Not_Set);
							fileStream.Write(",");
							fileStream.Write(ping.IsBroadcast);
							fileStream.Write(",");
							fileStream.Write(ping.GatewaySerialNumber);
							fileStream.Write(",");
							// Each value is cast to int so the column holds a plain number.
							fileStream.Write((int) ping.GatewayRSSI);
							fileStream.Write(",");
							fileStream.Write((int) ping.GatewayChannel);
							fileStream.Write(",");
							fileStream.Write((int) ping.UnusedByte1);
							fileStream.Write(",");
							fileStream.Write((int) ping.UnusedByte2);
							fileStream.Write(",");
							fileStream.Write((int) ping.EndpointRSSI);
							fileStream.WriteLine();
						}
					}
					finally {
						if( fileStream != null)
							fileStream.Dispose();
					}
				}
				catch( Exception ex) {
					cursorChanger.Change("Default");
					// The format string receives a newline, the message and the stack trace.
					// Whether saving succeeds or fails, execution then continues to re-enable the
					// keys and change page.
					textDialogDisplayer.ShowOn(view, string.Format(Resources.An_unexpected_error_was_encountered_saving_your_installation_data,Environment.NewLine,ex.Message,ex.StackTrace), Resources.Unexpected_Error_Encountered, TextDialogButtons.Ok);
				}
				finally {
					cursorChanger.Change("Default");
				}

				host.LeftEnabled = true;
				host.RightEnabled = true;
				mediator.Publish( new ClearBackHistory(2));
				mediator.Publish( new ChangePage("ORION Network Communication Test", false));
			}
		}

		/// <summary>
		/// Handles packets from the transceiver callback and ignores packets from any source but
		/// this endpoint. While waiting for discovery, either packet type enables RF GO, beeps and
		/// ends that wait, so only the first match counts. If the serial does not convert, the
		/// nullable comparison is false and the packet is ignored.
		/// </summary>
		private void OnMessageReceived(ParsedTransceiverReceivedPacket packet) {
			if (waitingForDiscoveryPacket) {
				if (packet is DiscoveryModeReadyToStartReceivedPacket) {
					if (packet.Source == model.EndpointData.SerialNumber.ToUInt32()) {
						host.LeftEnabled = true;
						model.ProgressText = Resources.Ready_To_Go;
						SystemSounds.Beep.Play();
						waitingForDiscoveryPacket = false;
					}
				}
				else if (packet is MobileMessageReceivedPacket) {
					if (packet.Source == model.EndpointData.SerialNumber.ToUInt32()) {
						host.LeftEnabled = true;
						model.ProgressText = Resources.Ready_To_Go;
						SystemSounds.Beep.Play();
						waitingForDiscoveryPacket = false;
					}
				}
			}
			else if (waitingForMobileMessage) {
				if( packet is DiscoveryModeReadyToStartReceivedPacket) {
					if( packet.Source == model.EndpointData.SerialNumber.ToUInt32()) {
						deviceManager.Execute(textDialogDisplayer, view, new OrionMETransceiverCommand((coms) => {
							// TargetedPing runs on a thread pool thread, so the Execute call
							// returns without waiting for it.
							ThreadPool.QueueUserWorkItem(state => {
								coms.TargetedPing(packet.Source, uint.MaxValue, 6, true);
							});
						}), () => {});
					}
				}
				else if( packet is MobileMessageReceivedPacket) {
					if( packet.Source == model.EndpointData.SerialNumber.ToUInt32()) {
						model.ProgressText = Resources.Gateway_Ping_Complete;
						host.RightText = Resources.Refresh;
						host.LeftText = Resources.Finish;
						isFinished = true;
						waitingForMobileMessage = false;
						host.LeftEnabled = true;
						host.RightEnabled = true;
					}
				}
			}
		}

		/// <summary>
		/// Before finishing, this key acts as Back; afterwards it acts as Refresh and pings again
		/// with both keys disabled.
		/// </summary>
		private void OnRightSoftKeyPressed( RightSoftKeyPressed e) {
			e.Cancel = true;

			if( !isFinished) {
				mediator.Publish( new BackPage());
			}
			else {
				host.LeftEnabled = false;
				host.RightEnabled = false;

				Ping();
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Only the minor version is compared: version 1.10 takes the enhanced path, while 2.3 and
		/// 1.9 take the standard one.
		/// </summary>
		private void Ping() {
			ThreadPool.QueueUserWorkItem( state => {
				waitingForMobileMessage = false;

				if( model.EndpointVersion.Minor > 9) {
					PreformEnhancedPing();
				}
				else {
					this.PreformStandardPing();
				}
			});
		}

		private void PreformEnhancedPing() {
			model.Instructions = Resources.Please_wait_while_the_endpoint_contacts_gateways_and_waits_for_resonses;
			model.ProgressText = Resources.Broadcasting_Ping;

			// A meter endpoint uses its own serial, and any other unit uses the serial of its Next
			// data. Value throws if the serial does not convert.
			uint endpointSerialNumber = model.EndpointData.Unit == Unit.Meter ? model.EndpointData.SerialNumber.ToUInt32().Value : model.EndpointData.Next.SerialNumber.ToUInt32().Value;

			deviceManager.Execute(textDialogDisplayer, view, new OrionMETransceiverCommand((coms) => {
				RunEnhancedPing(coms, endpointSerialNumber);
			}), () => {
				model.Instructions = Resources.Please_place_your_endpoint_into_position;
				model.ProgressText = Resources.Ready_To_Go;
				host.LeftEnabled = true;
				host.RightEnabled = true;
			});
		}

		private void PreformStandardPing() {
			model.Instructions = Resources.Please_wait_while_the_endpoint_contacts_gateways_and_waits_for_resonses;
			model.ProgressText = Resources.Broadcasting_Ping;

			var endpointSerialNumber = model.EndpointData.Unit == Unit.Meter ? model.EndpointData.SerialNumber.ToUInt32().Value : model.EndpointData.Next.SerialNumber.ToUInt32().Value;

			deviceManager.Execute(textDialogDisplayer, view, new OrionMETransceiverCommand(coms => {
				// A new list replaces the old one, so a refresh discards the gateways from the
				// previous ping.
				model.GatewaysHeard = new List<GatewayHeardViewModel>();

				var gatewaySerialNumbers = coms.Ping(endpointSerialNumber);

				// A null reply means no response was heard, so one retry is made before giving up
				// with an exception.
				if( gatewaySerialNumbers == null) {
					// A second attempt in case the first response was missed
					gatewaySerialNumbers = coms.Ping(endpointSerialNumber);
				}

				if( gatewaySerialNumbers == null) {
					throw new ApplicationException(Resources.Did_not_hear_endpoint_s_response_to_determine_nearby_gateways);
				}

				// If every returned serial is zero, no gateway was heard, so {0,0} throws. For
				// {0,1234} the loop below still adds the zero entry as a gateway.
				if( gatewaySerialNumbers.Count(item => item != 0) == 0) {
					throw new ApplicationException(Resources.Endpoint_was_unable_to_hear_any_nearby_gateways);
				}

				// All pings from this broadcast share one UTC timestamp.
				var heardAt = DateTime.UtcNow;

				foreach( var gatewaySerialNumber in gatewaySerialNumbers) {
					var gatewayHeard = new GatewayHeardViewModel {
						Color = System.Drawing.SystemColors.ControlLight,
						Text = gatewaySerialNumber.ToString()
					};

					gatewayHeard.Pings.Add(new NetworkPingDetail(gatewaySerialNumber, heardAt) {
						IsBroadcast = true
					});

					model.GatewaysHeard.Add(gatewayHeard);
				}

				model.ProgressText = Resources.Gateway_Ping_Complete;
				host.RightText = Resources.Refresh;
				host.LeftText = Resources.Finish;
				this.isFinished = true;
			}), () => {
				model.Instructions = Resources.Please_place_your_endpoint_into_position;
				model.ProgressText = Resources.Ready_To_Go;
			});

			// The standard path turns the keys on right after Execute, whatever the outcome.
			host.LeftEnabled = true;
			host.RightEnabled = true;
		}

		/// <summary>
		/// Attach sets up the soft keys with both disabled and hands the view to the host. It then
		/// connects on a thread pool thread. On success it enables Back, starts the discovery wait
		/// and registers the packet callback; on failure it publishes BackPage.
		/// </summary>
		public void Attach(IMenuHost host) {
			this.host = host;
			host.Title = Resources.Network_Communication_Test_Step_2;
			host.LeftText = Resources.RF_GO;
			host.LeftEnabled = false;
			host.RightText = Resources.Back;
			host.RightEnabled = false;

			host.Attach(view);

			ThreadPool.QueueUserWorkItem( state => {
				if( deviceManager.TryConnecting(Resources.Device_Type_ORION_ME,textDialogDisplayer, view)) {
					waitingForDiscoveryPacket = true;

					host.RightEnabled = true;

					deviceManager.Execute(new TransceiverCommand(protocol => {
						this.protocol = protocol;
						this.callback = protocol.RegisterCallback(this.OnMessageReceived);
					}));
				}
				else {
					mediator.Publish( new BackPage());
				}
			});
		}

		#endregion

		/// <summary>
		/// The callback is removed only when both protocol and callback were set. The view is
		/// removed from its host before it is disposed.
		/// </summary>
		protected override void DisposeManaged() {
			if( this.model != null) {
				this.model.Synchronizer = NullSynchronizer.Instance;
				this.model = null;
			}

			if( this.protocol != null && this.callback != null) {
				protocol.RemoveCallback(this.callback);

				this.protocol = null;
				this.callback = null;
			}

			if( this.mediator != null) {
				this.mediator.Unsubscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
				this.mediator.Unsubscribe<RightSoftKeyPressed>(OnRightSoftKeyPressed);
				this.mediator = null;
			}

			if( this.host != null) {
				this.host = null;
			}

			if( this.view != null) {
				this.view.Remove();
				this.view.SafeDispose();
				this.view = null;
			}
		}

		#region Variables

		private IOrionMeEnhancedNetworkInstallerThridPage view;
		private IMediator mediator;
		private OrionMeInstallerViewModel model;
		private IIdentity identity;
		private IDeviceManager deviceManager;
		private ITextDialogDisplayer textDialogDisplayer;
		private ICursorChanger cursorChanger;
		private IMenuHost host;
		/// <summary>
		/// The three flags below are read and written by key handlers, the packet callback and
		/// thread pool work items.
		/// </summary>
		private bool waitingForDiscoveryPacket;
		private bool waitingForMobileMessage;
		private bool isFinished;
		private ITransceiverProtocol protocol;
		private ICallback callback;
		#endregion
	}
}

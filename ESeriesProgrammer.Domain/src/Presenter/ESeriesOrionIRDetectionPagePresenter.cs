/*
 * Drives the IR detection page. When the view raises Read, it opens a progress form and runs an IR
 * command through the "IR Head" device manager using the retry prompt from the extension methods.
 * It fills the shared ValveDetailsViewModel from the device's responses, with the firmware type
 * byte choosing a valve read or an endpoint read. On success it publishes a change to the Valve
 * Details page; otherwise the progress form stays open with a Close menu. Attach must run before
 * Read, because OnRead enables the host's buttons.
 */
using System;
using System.Threading;
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.ESeriesProgrammer.Model;
using CalvaVo.FieldSoftware.ESeriesProgrammer.Properties;
using CalvaVo.FieldSoftware.ESeriesProgrammer.View;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer.Presenter
{
	public class ESeriesOrionIRDetectionPagePresenter : BasePresenter, IPagePresenter
	{
		IMenuHost host;
		IESeriesOrionIRDetectionPage view;
		IMediator mediator;
		ValveDetailsViewModel detailModel;

		Func< IProgressReporterForm > reporterFactory;
		ITextDialogDisplayer textDialogDisplayer;
		Func< string, IDeviceManager > deviceManager;

		public ESeriesOrionIRDetectionPagePresenter( IESeriesOrionIRDetectionPage view, IMediator mediator,
			ValveDetailsViewModel detailModel, Func< IProgressReporterForm > reporterFactory,
			ITextDialogDisplayer textDialogDisplayer, Func< string, IDeviceManager > deviceManager )
		{
			this.view = view;
			this.mediator = mediator;
			this.detailModel = detailModel;
			this.textDialogDisplayer = textDialogDisplayer;
			this.deviceManager = deviceManager;

			// Builds the form inside view.Invoke and blocks on the event until that delegate has
			// run, then returns the form.
			this.reporterFactory = () =>
			{
				IProgressReporterForm reporter = null;

				var signal = new ManualResetEvent( false );

				view.Invoke( () =>
				{
					reporter = reporterFactory();
					signal.Set();
				});

				signal.WaitOne();

				return reporter;
			};

			detailModel.Synchronizer = view;

			view.ChangeCulture( Resources.Culture );

			this.view.Read += OnRead;
		}

		public void OnRead( object sender, EventArgs e )
		{
			var reporter = reporterFactory();
			reporter.Style = ProgressStyle.MarqueeWithProgress;
			reporter.Title = Resources.Discovering_Valve;
			reporter.Display();

			host.LeftEnabled = true;
			host.RightEnabled = true;

			var success = false;
			// first marks the initial run of the command body; each later run, such as after an
			// accepted retry, adds a retry note to the progress form.
			var first = true;

			this.deviceManager( "IR Head" ).Execute( this.textDialogDisplayer, this.view, new IRCommand( irComs =>
			{
				if ( !first )
				{
					reporter.Add( new Error( ErrorType.Information, Resources.Retrying_IR_Detection ) );
				}
				else
				{
					first = false;
				}

				irComs.WakeupSender = new OrionMeWakeUpSender();
				irComs.WakeupDelay = 500;

				// Firmware type is the byte read after seeking 2 in the 0x01 response: 0x04 reads
				// through the valve, 0x00 through the endpoint, and any other value is reported as
				// unknown.
				detailModel.FirmwareType = new LittleEndianStream( irComs.GetMeResponse( 0x01 ) ).Seek( 2 ).ReadByte();

				switch ( detailModel.FirmwareType )
				{
					case 0x04:
						if ( detailModel.EndpointSerialNumber == "0" || detailModel.EndpointSerialNumber == null )
						{
							detailModel.EndpointSerialNumber = "N/A Through Valve IR";
						}

						detailModel.SerialNumber = irComs.GetMeResponse( 0x05 ).ReadLittleEndianUInt32().ToString();
						detailModel.PositionValue = irComs.GetMeResponse( 0x1F ).ReadByte();
						detailModel.AssignStatus( irComs.GetMeResponse( 0x13 ).ReadLittleEndianUInt16(), null );
						detailModel.LastMovementTime = null;
						// Battery percent is 480 minus the raw reading, divided by 480 and capped
						// at 100: a raw 120 gives 75, and a raw 0 gives 100.
						detailModel.BatteryLevel = Math.Min( 100, (int)( ( 480 - irComs.GetMeResponse( 0x32 ).ReadLittleEndianUInt16() ) / 480.0 * 100 ) );
						detailModel.ActuationMethod = ActuationMethod.ValveIR;
						detailModel.OperatingMode = (uint)irComs.GetMeResponse( 0x1B ).ReadByte();
						detailModel.OperatingModeVisible = true;

						// This runs after AssignStatus, so a mode of 0 replaces that status text
						// with Storage Mode.
						if ( detailModel.OperatingMode == 0 )
						{
							detailModel.Status = "Storage Mode";
						}

						success = true;

						break;

					case 0x00:

						var response = irComs.GetMeResponse( 0x61 ).ReadByte();

						// Only a zero reply to 0x61 goes on; any other reply ends this run with
						// success still false and nothing added to the form.
						if ( response == 0 )
						{
							Thread.Sleep( 5000 );

							detailModel.SerialNumber = irComs.GetMeResponse( 0x38 ).ReadLittleEndianUInt32().ToString();

							// The 0x39 record is read in order: position byte at offset 5, battery
							// word, status word and byte, then the time value after seeking 4.
							var reader = new LittleEndianStream( irComs.GetMeResponse( 0x39 ) );

							detailModel.PositionValue = reader.Seek( 5, System.IO.SeekOrigin.Begin ).ReadByte();
							detailModel.BatteryLevel = Math.Min( 100, (int)( ( 480 - reader.ReadUInt16() ) / 480.0 * 100 ) );
							detailModel.AssignStatus( reader.ReadUInt16(), reader.ReadByte() );
							detailModel.LastMovementTime = OrionMeTime.ToOrionMeTime( reader.Seek( 4 ).ReadUInt32() ).ToLocalTime();

							detailModel.EndpointSerialNumber = ( irComs.GetMeResponse( 0x05 ).ReadLittleEndianUInt32() - 1 ).ToString();

							detailModel.ActuationMethod = ActuationMethod.EndpointIR;
							detailModel.OperatingModeVisible = false;
							success = true;
						}

						break;

					default:

						reporter.Add( new Error( ErrorType.Failure, Resources.Unknown_device_detected ) );

						break;
				}
			} ) );

			// success is set only inside the command body, so a failed or declined read comes here
			// and leaves the form open until Close is chosen.
			if ( success )
			{
				mediator.Publish( new ChangePage( "Valve Details", false ) );

				reporter.Close();
			}
			else
			{
				reporter.Add( new Error( ErrorType.Failure, Resources.Unable_to_discover_valve ) );

				reporter.ProgressDisplayVisible = false;

				reporter.AddMenu( Resources.Close, () => reporter.Close() );
			}
		}

		public void Attach( IMenuHost host )
		{
			this.host = host;

			host.LeftText = Resources.Menu;
			host.RightText = Resources.Back;
			host.Title = Resources.IR_Valve_Actuation;

			host
				.AddMenu( "RF Detection", Resources.RF_Valve_Actuation )
				.AddMenu( Resources.Hardware_Settings )
				.AddMenuSeperator()
				.AddMenu( Resources.Exit );

			view.ButtonText = Resources.Initial_IR_Read_Button_Text;

			host.Attach( view );
		}

		protected override void DisposeManaged()
		{
			if ( this.host != null )
			{
				this.host.ClearMenus();
				this.host = null;
			}

			if ( this.view != null )
			{
				// Unhooks Read before the view is removed and disposed; the nulled fields make a
				// second dispose skip both blocks.
				this.view.Read -= OnRead;

				this.view.Remove();
				this.view.SafeDispose();
				this.view = null;
			}
		}
	}
}

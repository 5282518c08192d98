/*
 * Drives a cellular modem activation over IR as a state machine. A background run opens a
 * communications object and an append-only log, then polls a status receiver and feeds each
 * non-empty status line to the handler registered for the model's current StartupTask. Handlers
 * move the task through checking the encoder, starting the modem, registering and sending data,
 * marking each step Active, Complete or Failure on the view model. The loop ends on cancel, a
 * terminal status, 3 minutes in total or 1 minute without output, and a successful run then
 * rereads the device. The soft keys cancel, re-run without the encoder check, or leave the page.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.View;
using CalvaVo.FieldSoftware.Orion;
using System;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter
{
	public class OrionCellularStartupPagePresenter : BasePresenter, IPagePresenter
	{
		private IOrionCellularStartupPage view;
		private Func<IOrionCellularV5IRCommunications> comsFactory;
		protected IMediator mediator;
		private OrionCellularStartupViewModel model;
		private IRReadManager readManager;
		private EndpointUtilitySettings settings;
		private IMenuHost host;
		/// <summary>
		/// Set by UpdateStatus for the length of a run and cleared by the right soft key on the UI
		/// side, which stops the background loop at its next check.
		/// </summary>
		private bool running;
		/// <summary>
		/// Set by a handler whenever it moves the task to Completed or RefreshingData, so the loop
		/// ends before the dictionary is asked for a task it has no entry for.
		/// </summary>
		private bool finished;
		/// <summary>
		/// Maps each polled task to its status handler; Completed and RefreshingData have no entry.
		/// </summary>
		private Dictionary<StartupTask, Action<string, TextWriter>> tasks;

		public OrionCellularStartupPagePresenter(IOrionCellularStartupPage view,
			Func<IOrionCellularV5IRCommunications> comsFactory,
			IMediator mediator,
			OrionCellularStartupViewModel model,
			IRReadManager readManager,
			EndpointUtilitySettings settings)
		{
			this.view = view;
			this.comsFactory = comsFactory;
			this.mediator = mediator;
			this.model = model;
			this.readManager = readManager;
			this.settings = settings;
			this.view.ChangeCulture(Resources.Culture);
			this.model.Synchronizer = this.view;
			this.view.DataContext = model;
			this.tasks = new Dictionary<StartupTask, Action<string, TextWriter>>();

			this.tasks.Add(StartupTask.CheckingEncoder, CheckingEncoderTask);
			this.tasks.Add(StartupTask.StartingModem, StartingModemTask);
			this.tasks.Add(StartupTask.Registering, RegisteringTask);
			this.tasks.Add(StartupTask.SendingData, SendingDataTask);

			this.mediator.Subscribe<RightSoftKeyPressed>(OnRightSoftKeyPressed);
			this.mediator.Subscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);

			// Start blocks for the whole run, so it is queued on the thread pool instead of
			// running inside the constructor.
			if (AutoStart)
			{
				ThreadPool.QueueUserWorkItem((state) => Start(state));
			}
			else
			{
				// Without auto-start the encoder row stays hidden. ForceStart, reached through the
				// IR GO key, also keeps it hidden, so only Start shows it.
				this.model.CheckingEncoderVisible = false;
			}
		}

		protected virtual string Title
		{
			get
			{
				return Resources.ORION_Cellular_LTE_Activation;
			}
		}

		protected virtual bool AutoStart
		{
			get 
			{ 
				return true; 
			}
		}

		private void Start(object state)
		{
			model.Task = StartupTask.CheckingEncoder;
			model.CheckingEncoder = StartupTaskState.Active;
			model.CheckingEncoderVisible = true;
			UpdateStatus((coms, writer) => coms.GetNetworkTestListener());
		}

		private void ForceStart(object state)
		{
			model.Task = StartupTask.StartingModem;
			model.StartingModem = StartupTaskState.Active;
			model.CheckingEncoderVisible = false;
			UpdateStatus(StartForcedNetworkTransmit);
		}

		private IStatusStringReceiver StartForcedNetworkTransmit(IOrionCellularV5IRCommunications coms, TextWriter writer)
		{
			// Falls back to 60 when the setting has no value. The one-second pause separates
			// setting the timeout from forcing the transmit.
			ushort lteNetworkRegistrationTimeout = settings.LTERegistrationTimeout ?? (ushort)60;
			coms.SetNetworkRegistrationTimeout(lteNetworkRegistrationTimeout);
			Thread.Sleep(1000);
			return coms.ForceNetworkTransmit();
		}

		private void UpdateStatus(Func<IOrionCellularV5IRCommunications, TextWriter, IStatusStringReceiver> start)
		{
			running = true;
			host.RightText = Resources.Cancel;
			finished = false;
			// The file is opened in append mode, so each run adds to the same log under My
			// Documents\ORION.
			var file = FileInfoExtensions.EnsureFileLocation(new[] { Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ORION", "ActivationLog.txt" });
			using (StreamWriter writer = new StreamWriter(file.FullName, true))
			{
				using (var coms = comsFactory())
				{
					Stopwatch totalTimeStopWatch = null;
					Stopwatch idleStopWatch = null;
					try
					{
						string serialNumber = coms.GetSerialNumber(Unit.Gallon);
						var receiver = start(coms, writer);
						writer.WriteLine(string.Format("Network test started for {0} on {1}", serialNumber, DateTime.Now.ToString("o")));
						totalTimeStopWatch = Stopwatch.StartNew();
						idleStopWatch = Stopwatch.StartNew();
						// The loop gives up 180000 ms (3 minutes) after it starts, or 60000 ms (1
						// minute) after the last non-empty status, whichever comes first.
						while (running && 
							totalTimeStopWatch.ElapsedMilliseconds < 180000 &&
							idleStopWatch.ElapsedMilliseconds < 60000 &&
							!finished)
						{
							string status = receiver.Receive();
							writer.Write(status);
							writer.Flush();
							// An empty poll sleeps one second and leaves the idle timer running. A
							// non-empty status restarts the idle timer and is trimmed before
							// dispatch, while the raw text goes to the log.
							if (status.HasValue())
							{
								idleStopWatch.Reset();
								idleStopWatch.Start();
								tasks[model.Task](status.NullableTrim(), writer);
							}
							else
							{
								Thread.Sleep(1000);
							}
						}
					}
					catch
					{
					}
					finally
					{
						if (totalTimeStopWatch != null)
						{
							totalTimeStopWatch.Stop();
						}
						if (idleStopWatch != null)
						{
							idleStopWatch.Stop();
						}
					}

					// Reaching this point without finished means a timeout, a cancel or an
					// exception, so the step in progress is marked failed and the modem is powered
					// off. Completed and RefreshingData never reach this switch, because both set
					// finished.
					if (!finished)
					{
						switch (model.Task)
						{
							case StartupTask.CheckingEncoder:
								model.CheckingEncoder = StartupTaskState.Failure;
								break;
							case StartupTask.StartingModem:
								model.StartingModem = StartupTaskState.Failure;
								break;
							case StartupTask.Registering:
								model.Registering = StartupTaskState.Failure;
								break;
							case StartupTask.SendingData:
								model.SendingData = StartupTaskState.Failure;
								break;
						}

						coms.SetNetworkPowerStatus(ModemPowerStatus.Off);
					}

					// Only SendingDataTask sets RefreshingData, so the device is reread only after
					// the shutdown status that ends a successful run.
					if (model.Task == StartupTask.RefreshingData)
					{
						Thread.Sleep(2000); // This is so the modem saves these statuses
						try
						{
							readManager.ReadCellularV5(coms, changePage: false);
							model.RefreshingData = StartupTaskState.Complete;
						}
						catch
						{
							model.RefreshingData = StartupTaskState.Failure;
						}
					}
				}
			}
			// Every run ends by offering Finish and Re-Run, replacing the Back text that a cancel
			// has just set.
			running = false;
			host.RightText = Resources.Finish;
			host.LeftText = Resources.Re_Run;
			host.LeftEnabled = true;
		}

		private void CheckingEncoderTask(string status, TextWriter writer)
		{
			// The encoder result never stops the sequence: a read showing bad data, tamper or an
			// error marks this step failed but still moves on to starting the modem.
			if (status.StartsWith("Meter Read:"))
			{
				if (status.Contains("Bad Data") || status.Contains("Tamper") || status.Contains("Error"))
				{
					model.CheckingEncoder = StartupTaskState.Failure;
				}
				else
				{
					model.CheckingEncoder = StartupTaskState.Complete;
				}

				model.StartingModem = StartupTaskState.Active;
				model.Task = StartupTask.StartingModem;
			}
		}
		private void StartingModemTask(string status, TextWriter writer)
		{
			if (status.Contains("ERROR") || status.Contains("AT#SHDN"))
			{
				model.StartingModem = StartupTaskState.Failure;
				model.Task = StartupTask.Completed;
				finished = true;
			}
			else if (status.Contains("NETWORK_STATE_REGISTER"))
			{
				writer.Write("Registration started on " + DateTime.Now.ToString("o"));
				model.StartingModem = StartupTaskState.Complete;
				model.Registering = StartupTaskState.Active;
				model.Task = StartupTask.Registering;
			}
		}

		private void RegisteringTask(string status, TextWriter writer)
		{
			if (status.Contains("ERROR") || status.Contains("AT#SHDN"))
			{
				writer.Write("Registration failed on " + DateTime.Now.ToString("o"));
				model.Registering = StartupTaskState.Failure;
				model.Task = StartupTask.Completed;
				finished = true;
			}
			else if (status.Contains("NETWORK_STATE_CONNECT"))
			{
				writer.Write("Registration completed on " + DateTime.Now.ToString("o"));
				model.Registering = StartupTaskState.Complete;
				model.SendingData = StartupTaskState.Active;
				model.Task = StartupTask.SendingData;
			}
		}

		private void SendingDataTask(string status, TextWriter writer)
		{
			// Unlike the earlier steps, AT#SHDN is not treated as a failure here, and
			// NETWORK_STATE_SHUT_DOWN is the success signal.
			if (status.Contains("ERROR"))
			{
				model.SendingData = StartupTaskState.Failure;
				model.Task = StartupTask.Completed;
				finished = true;
			}
			else if (status.Contains("NETWORK_STATE_SHUT_DOWN"))
			{
				model.SendingData = StartupTaskState.Complete;
				model.Task = StartupTask.RefreshingData;
				model.RefreshingData = StartupTaskState.Active;
				finished = true;
			}
		}

		protected virtual void OnFinish()
		{
			this.mediator.Publish(new BackPage());
		}

		private void OnLeftSoftKeyPressed(LeftSoftKeyPressed e)
		{
			// Every step is reset to Pending, and the key stays disabled until the queued run ends
			// and UpdateStatus enables it again.
			e.Cancel = true;
			host.LeftEnabled = false;
			model.CheckingEncoder = StartupTaskState.Pending;
			model.StartingModem = StartupTaskState.Pending;
			model.Registering = StartupTaskState.Pending;
			model.SendingData = StartupTaskState.Pending;
			model.RefreshingData = StartupTaskState.Pending;
			ThreadPool.QueueUserWorkItem((state) => ForceStart(state));
		}

		private void OnRightSoftKeyPressed(RightSoftKeyPressed e)
		{
			e.Cancel = true;
			// While a run is active, a press only requests cancellation, and the loop notices it
			// after its current Receive returns. A press after the run leaves the page through
			// OnFinish.
			if (running)
			{
				running = false;
				host.RightText = Resources.Back;
			}
			else
			{
				this.OnFinish();
			}
		}

		public void Attach(IMenuHost host)
		{
			this.host = host;
			// Auto-start pages show Cancel for the run already queued. Other pages wait for IR GO
			// and offer Back.
			if (AutoStart)
			{
				host.RightText = Resources.Cancel;
				host.RightEnabled = true;
				host.LeftText = string.Empty;
				host.LeftEnabled = false;
			}
			else
			{
				host.RightText = Resources.Back;
				host.RightEnabled = true;
				host.LeftText = Resources.IR_GO;
				host.LeftEnabled = true;
			}
			host.Title = this.Title;
			host.Attach(this.view);
		}

		protected override void DisposeManaged()
		{
			// Each field is set to null after cleanup, so a second dispose skips both blocks.
			if(view != null)
			{
				this.view.SafeDispose();
				view = null;
			}
			
			if(mediator != null)
			{
				mediator.Unsubscribe<RightSoftKeyPressed>(OnRightSoftKeyPressed);
				mediator.Unsubscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
				mediator = null;
			}
		}
	}
}

/*
 * Drives the cellular IR programming page: it binds the view to its model, handles the view's
 * buttons, and fills the host's menu. Most handlers follow one pattern: disable the model's
 * actions and read button and the host's left and right keys, run a device command built around
 * the model's serial number, then enable them again. Other pages are reached by publishing
 * ChangePage messages with page-name strings through the mediator. The host field stays null until
 * Attach, and DisposeManaged detaches and nulls the view, model and host.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter
{
	using System;
	using System.Linq;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Resources;
	using Model;
	using View;
	using Shell.Messages;
	using Shell.Presenter;
	using Orion;


	public class OrionCellularIRProgrammingPagePresenter : FieldSoftware.Presenter.BasePresenter, Shell.Presenter.IPagePresenter
	{
		private IOrionCellualrIRProgrammingPage view;
		private OrionCellularIRProgrammingViewModel model;
		private IMediator mediator;
		private IRReadManager readManager;
		private IDeviceManager deviceManager;
		private FieldSoftware.View.ITextDialogDisplayer textDialogDisplayer;
		private OrionMeInstallerViewModel pingViewModel;
		private Func<ModemPropertyFormPresenter> modemPropertyPresenter;
		private FieldSoftware.View.ISelectionDialogDisplayer selectionDialogDisplayer;
		private EndpointUtilitySettings settings;
		private IMenuHost host;

		public OrionCellularIRProgrammingPagePresenter(IOrionCellualrIRProgrammingPage view,
		                                               IMediator mediator,
		                                               OrionCellularIRProgrammingViewModel model,
		                                               IRReadManager readManager,
		                                               IDeviceManager deviceManager,
		                                               FieldSoftware.View.ITextDialogDisplayer textDialogDisplayer,
		                                               Func<OrionCellularStatusRetrievalPresenter> statusRetrievalPresenter,
		                                               OrionMeInstallerViewModel pingViewModel,
		                                               Func<ModemPropertyFormPresenter> modemPropertyPresenter,
		                                               FieldSoftware.View.ISelectionDialogDisplayer selectionDialogDisplayer,
		                                               EndpointUtilitySettings settings)
		{
			this.view = view;
			this.model = model;
			this.mediator = mediator;
			this.readManager = readManager;
			this.deviceManager = deviceManager;
			this.textDialogDisplayer = textDialogDisplayer;
			this.pingViewModel = pingViewModel;
			this.modemPropertyPresenter = modemPropertyPresenter;
			this.selectionDialogDisplayer = selectionDialogDisplayer;
			this.settings = settings;

			// The number passed here is fixed by this presenter.
			readManager.ChangeDefault(1);
			// The model uses the view as its synchronizer; DisposeManaged swaps in
			// NullSynchronizer so a disposed view is no longer used.
			model.Synchronizer = view;
			view.DataContext = model;
			view.ChangeCulture(Properties.Resources.Culture);

			model.PropertyChanged += this.OnModelPropertyChanged;
			view.ChangeMode += this.OnChangeMode;
			view.ForceRead += this.OnForceRead;
			view.Read += this.OnRead;
			view.Reset += this.OnReset;
			view.StartPing += this.OnStartPing;
			view.ViewIndicators += this.OnViewIndicators;
			view.ViewModemProperties += this.OnViewModemProperties;
		}

		#region Event Handlers

		private void OnChangeMode(object sender, EventArgs e)
		{
			// In engineering mode the RxSingleFrequency entry comes first; then exactly one of
			// Start or Stop follows. For example, an inactive endpoint with engineering mode off
			// offers a single "Start" item mapped to OperatingMode.Active.
			var list = new List<FieldItem<OperatingMode>>();

			if (settings.EngineeringMode)
			{
				list.Add(new FieldItem<OperatingMode>(OperatingMode.RxSingleFrequency, Properties.Resources.ResourceManager.GetEnumString(OperatingMode.RxSingleFrequency, Properties.Resources.Culture)));
			}

			if (model.OperatingModeValue == OperatingMode.Inactive)
			{
				list.Add(new FieldItem<OperatingMode>(OperatingMode.Active, Properties.Resources.Start));
			}
			else
			{
				list.Add(new FieldItem<OperatingMode>(OperatingMode.Inactive, Properties.Resources.Stop));
			}
			FieldItem<OperatingMode> selection = selectionDialogDisplayer.Select<FieldItem<OperatingMode>>(
				view, 
				Properties.Resources.Select_Endpoint_Mode, 
				list, 
				null);

			// Null means the selection dialog produced no choice, in which case nothing is sent
			// and no controls change.
			if (selection != null)
			{
				model.ActionsEnabled = false;
				model.ReadEnabled = false;
				// Like the other handlers, this dereferences host without a check, so it relies on
				// Attach having run first.
				host.RightEnabled = false;
				host.LeftEnabled = false;

				deviceManager.Execute(textDialogDisplayer,
				            view,
				            new OrionCellularEnsureSerialNumberCommand(model.SerialNumber,
				                                                       Unit.None,
				                                                       textDialogDisplayer,
				                                                       view,
				                                                       coms =>
				                                                       {
																		   	// The model's mode text and value change only on
																		   	// SetResponse.Success; any other response leaves the
																		   	// displayed mode as it was.
																		   	if (coms.SetOperatingMode(selection.Value) == SetResponse.Success)
																		   	{
				                model.OperatingMode = Properties.Resources.ResourceManager.GetEnumString(selection.Value, Properties.Resources.Culture);
				                model.OperatingModeValue = selection.Value;
			}
				            }),
				            () =>
				            {
				            });

				// These lines run once Execute returns, whatever the command's outcome.
				model.ActionsEnabled = true;
				model.ReadEnabled = true;
				host.RightEnabled = true;
				host.LeftEnabled = true;
			}
		}

		private void OnForceRead(object sender, EventArgs e)
		{
			model.ActionsEnabled = false;
			model.ReadEnabled = false;
			host.RightEnabled = false;
			host.LeftEnabled = false;

			deviceManager.Execute(textDialogDisplayer,
			            view,
			            new OrionCellularEnsureSerialNumberCommand(model.SerialNumber,
			                                                       Unit.None,
			                                                       textDialogDisplayer,
			                                                       view,
			                                                       coms =>
			                                                       {
			                // Forces the endpoint read first, then reads the cellular data over
			                // the same connection.
			                coms.ForceRead(Unit.None);
								readManager.ReadCellular(coms);
			                }),
			            () =>
			            {
			            });

			model.ActionsEnabled = true;
			model.ReadEnabled = true;
			host.RightEnabled = true;
			host.LeftEnabled = true;
		}

		private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Checks host for null, since the model can change its title before Attach; the
			// comparison skips writing an unchanged title back to the host.
			if (host != null && string.Equals("Title", e.PropertyName) && (!string.Equals(host.Title, model.Title)))
			{
				host.Title = model.Title;
			}
		}

		private void OnRead(object sender, EventArgs e)
		{
			model.ActionsEnabled = false;
			model.ReadEnabled = false;
			host.RightEnabled = false;
			host.LeftEnabled = false;

			// The callback runs on a read error: it enables only the read button, focuses it and
			// sets the error title, which OnModelPropertyChanged then copies to the host.
			readManager.Read(view,
			         () =>
			         {
			           model.ReadEnabled = true;
					   view.SetReadButtonFocus();
				    model.Title = Properties.Resources.ORION_IR_Read_Error; 
				});

			// DisposeManaged nulls view and host, so this check keeps the presenter from touching
			// them if it was disposed while the read ran.
			if (!this.Disposed)
			{
				view.ResetSwipeTimer();
				host.RightEnabled = true;
				host.LeftEnabled = true;
			}
		}

		private void OnReset(object sender, EventArgs e)
		{
			model.ActionsEnabled = false;
			model.ReadEnabled = false;
			host.RightEnabled = false;
			host.LeftEnabled = false;

			deviceManager.Execute(textDialogDisplayer,
			            view,
			            new OrionCellularEnsureSerialNumberCommand(model.SerialNumber,
			                                                       Unit.None,
			                                                       textDialogDisplayer,
			                                                       view,
			                                                       coms =>
			                                                       {
			                // The swipe timer is reset only inside the command, after the reset
			                // call.
			                coms.Reset();
							view.ResetSwipeTimer();
			                }),
			            () =>
			            {
			            });

			model.ActionsEnabled = true;
			model.ReadEnabled = true;
			host.RightEnabled = true;
			host.LeftEnabled = true;
		}

		private void OnStartPing(object sender, EventArgs e)
		{
			// The shared ping model is filled before the page change is published, so the test
			// page finds the serial number and cellular flag already set.
			pingViewModel.InitiatedDirectly = true;
			pingViewModel.IsCellular = true;
			pingViewModel.EndpointData = new InstallerEndpointDisplayViewModel { SerialNumber = model.SerialNumber};

			mediator.Publish(new ChangePage("ORION Cellular Network Test"));
		}

		private void OnViewIndicators(object sender, EventArgs e)
		{
			mediator.Publish(new ChangePage("Status Indicators"));
		}

		private void OnViewModemProperties(object sender, EventArgs e)
		{
			model.ActionsEnabled = false;
			model.ReadEnabled = false;
			host.RightEnabled = false;
			host.LeftEnabled = false;

			deviceManager.Execute(textDialogDisplayer,
			            view,
			            new OrionCellularEnsureSerialNumberCommand(model.SerialNumber,
			                                                       Unit.None,
			                                                       textDialogDisplayer,
			                                                       view,
			                                                       coms =>
			                                                       {
								// Fresh cellular data is read before the form opens, and the form
								// then shows model.ModemProperties.
								readManager.ReadCellular(coms);
							view.ResetSwipeTimer();
			                }),
			            () =>
			            {
			            });

			// The factory creates a new form presenter on each call, and using disposes it once
			// Display returns.
			using (var formPresenter = modemPropertyPresenter())
			{
				formPresenter.Display(model.SerialNumber, model.ModemProperties);
			}

			model.ActionsEnabled = true;
			model.ReadEnabled = true;
			host.RightEnabled = true;
			host.LeftEnabled = true;
		}

		#endregion Event Handlers

		#region IPagePresenter Implementation

		public void Attach(IMenuHost host)
		{
			this.host = host;
			host.RightText = Properties.Resources.Back;
			host.RightEnabled = true;
			host.LeftEnabled = true;
			host.LeftText = Properties.Resources.Menu;
			host.Title = model.Title;

			// Menu entries are added in this order; the firmware updater appears only in
			// engineering mode, and a separator plus Exit always end the list.
			host.AddMenu("ORION Quick Read-All")
				.AddMenu("ORION Quick Read-Single")
				.AddMenu("ORION Profile Extraction")
				.AddMenu("ORION Network Communication Test")
				.AddMenu("Settings");

			if (settings.EngineeringMode)
			{
				host.AddMenu("ORION IR Firmware Updater");
			}

			host.AddMenuSeperator().AddMenu("Exit");

			// The view is attached last, after the keys, title and menus are set up.
			host.Attach(view);
		}

		#endregion IPagePresenter Implementation

		/// <summary>
		/// Cleans up the managed resources for this instance
		/// </summary>
		protected override void DisposeManaged()
		{
			// Each part is checked for null and then nulled, so a second call skips the parts
			// already cleaned.
			if (view != null)
			{
				view.ForceRead -= this.OnForceRead;
				view.Read -= this.OnRead;
				view.Remove();
				view.SafeDispose();
				view = null;
			}

			if (model != null)
			{
				model.PropertyChanged -= this.OnModelPropertyChanged;
				model.Synchronizer = NullSynchronizer.Instance;
				model = null;
			}

			if (host != null)
			{
				// Removes the menu entries that Attach added.
				host.ClearMenus();
				host = null;
			}
		}
	}
}

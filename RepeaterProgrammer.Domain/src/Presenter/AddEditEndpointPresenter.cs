/*
 * Drives the page for adding or editing one endpoint serial number in the repeater setup's
 * transmitter list. The constructor fills the form from the setup's selected transmitter and wires
 * the view and mediator events; Attach later sets up the menu host and runs the first validation.
 * Every model property change re-runs CheckSerialNumber, which sets the accept and duplicate flags
 * and enables or disables the left soft key. The left key, the view's Done event, or an IR read
 * all save through OnLeftSoftKeyPressed; Done and the IR read do so only once the number is
 * accepted. Saving updates or adds the transmitter and publishes BackPage.
 */
using CalvaVo.FieldSoftware.Communications;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.RepeaterProgrammer.Model;
using CalvaVo.FieldSoftware.RepeaterProgrammer.View;
using CalvaVo.FieldSoftware.RepeaterProgrammer.Properties;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.Presenter
{
    public class AddEditEndpointPresenter : BasePresenter, IPagePresenter
    {
        private IMenuHost host;
        private AddEditEndpointViewModel model;
        private IAddEditEndpointPage view;
        private IMediator mediator;
        private RepeaterSetupViewModel setupModel;
        private IDeviceManager deviceManager;
        private ITextDialogDisplayer textDialogDisplayer;
        /// <summary>
        /// Original serial number of the transmitter being edited, kept so its list entry can still
        /// be found after the user changes the text; stays 0 when nothing was selected.
        /// </summary>
        private uint endpointSNtoEdit = 0;

        public AddEditEndpointPresenter(
            IAddEditEndpointPage view,
            IMediator mediator,
            RepeaterSetupViewModel setupModel,
            ITextDialogDisplayer textDialogDisplayer,
            AddEditEndpointViewModel model,
            Func<string, IDeviceManager> deviceManagerFactory)
        {
            this.view = view;
            this.mediator = mediator;
            this.model = model;
            this.setupModel = setupModel;
            // The "IR Head" device manager is the one OnUseIR uses for IR reads.
            deviceManager = deviceManagerFactory("IR Head");
            this.textDialogDisplayer = textDialogDisplayer;

            if (setupModel.SelectedTransmitter != null)
            {
                this.model.SerialNumber = setupModel.SelectedTransmitter.SerialNumber.ToString();
                endpointSNtoEdit = setupModel.SelectedTransmitter.SerialNumber;
            }
            
            this.model.Synchronizer = view;
            view.DataContext = this.model;

            // Subscribed only after the serial number is copied in, so the validation, which
            // writes to host, first runs from Attach once host is set.
            this.model.PropertyChanged += OnPropertyChanged;
            this.mediator.Subscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
            this.view.UseIR += OnUseIR;
            this.view.Done += OnDone;
        }

        private void OnDone(object sender, EventArgs e)
        {
            // Done saves only a number that already passed validation and is otherwise ignored.
            if (model.SnAccepted)
                OnLeftSoftKeyPressed(null);
        }

        private void OnUseIR(object sender, EventArgs e)
        {
            // Runs the IR read with this presenter; the result is a collection of errors.
            var result = deviceManager.Execute(this);
            // Any error is shown; a failed IR read comes back as one.
            if (result.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var error in result)
                {
                    // Each message is followed by a space, so errors "A" and "B" give "A B ".
                    sb.Append(error.Message + " ");
                }
                textDialogDisplayer.ShowOn(view, sb.ToString(), "IR Read Error");
            }
        }
        
        /// <summary>
        /// The status read supplies the endpoint type needed to fetch the serial number. Writing
        /// SerialNumber triggers validation, so an accepted number is saved at once and the page
        /// goes back.
        /// </summary>
        public void Execute(ISuspendedCommunications coms)
        {
            var protocol = new OrionCeIRCommunications(coms);
            var status = protocol.GetStatus();
            var sn = protocol.GetSerialNumber(status.EndpointType);
            
            model.SerialNumber = sn.ToString();

            if (model.SnAccepted)
                OnLeftSoftKeyPressed(null);
        }

        private void OnLeftSoftKeyPressed(LeftSoftKeyPressed msg)
        {
            if (model.EditMode)
            {
                // Looks the entry up by the original serial number, not the edited text, so a
                // changed number still finds the transmitter.
                OrionSerialRepeaterTransmitterInfoDataModel item = setupModel.TransmitterList.FirstOrDefault(item1 => item1.SerialNumber == endpointSNtoEdit);
                item.SerialNumber = uint.Parse(model.SerialNumber);
            }
            else
            {
                // Add mode hands the raw text to the setup model.
                setupModel.AddTransmitter(model.SerialNumber);
            }
            mediator.Publish(new BackPage());
        }
        
        private void CheckSerialNumber()
        {
            try
            {
                // Empty, non-numeric or larger-than-uint.MaxValue text throws here and falls to
                // the catch, which clears all three flags.
                var sn = uint.Parse(model.SerialNumber);
                OrionSerialRepeaterTransmitterInfoDataModel alreadyInList = setupModel.TransmitterList.FirstOrDefault(item => item.SerialNumber == sn);
                model.ShowAlreadyInList = alreadyInList != null;
                // Accepted only from 70000000 up and when not already listed: 70000000 passes,
                // 69999999 fails; the same result enables the left soft key.
                model.SnAccepted = host.LeftEnabled = sn >= 70000000 && !model.ShowAlreadyInList;
            }
            catch
            {
                model.ShowAlreadyInList = model.SnAccepted = host.LeftEnabled = false;
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckSerialNumber();
        }

        protected override void DisposeManaged()
        {
            if (host != null)
            {
                host = null;
            }
            
            if (view != null)
            {
                view.UseIR -= OnUseIR;
                view.Done -= OnDone;
                view.Remove();
                view = null;
            }
            
            if (model != null)
            {
                model.PropertyChanged -= OnPropertyChanged;
                // Detaches the model from the view's synchronizer before dropping it.
                model.Synchronizer = NullSynchronizer.Instance;
                model = null;
            }

            if (mediator != null)
            {
                mediator.Unsubscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
                mediator = null;
            }
        }

        public void Attach(IMenuHost host)
        {
            this.host = host;
            // Validates now so the left key starts enabled or disabled to match the filled-in
            // number.
            CheckSerialNumber();
            // Edit mode labels the left key "Save"; add mode uses the Add resource.
            this.host.LeftText = model.EditMode ? "Save" : Resources.Add;
            this.host.RightEnabled = true;
            this.host.RightText = Resources.Cancel;
            this.host.Title = Resources.AddEditEndpoint;
            host.Attach(view);
            view.SetFocus();
        }
    }
}

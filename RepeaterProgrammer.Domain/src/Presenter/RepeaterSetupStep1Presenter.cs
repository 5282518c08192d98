/*
 * Runs the first repeater setup page, which reads the connected repeater. Pressing the left soft
 * key clears the shared setup model, disables the key, shows a wait cursor and queues work that
 * passes this presenter to the device manager's Execute. The presenter's own Execute takes a
 * repeater link and reads its state. On success it fills the model with serial number, firmware
 * version and transmitter list, injects the model into the container and publishes a change to the
 * Step2 page. On an exception or a null result it re-enables the key so the user can retry. Attach
 * must run before the key is pressed, since both handlers use the host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.RepeaterProgrammer.Model;
using CalvaVo.FieldSoftware.RepeaterProgrammer.Properties;
using CalvaVo.FieldSoftware.RepeaterProgrammer.View;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.Shell;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.Presenter
{
    public class RepeaterSetupStep1Presenter : BasePresenter, IPagePresenter
    {
        // Private Variables
        private IMenuHost host;
        
        // services
        private IMediator mediator;
        private RepeaterSetupViewModel model;
        private IContainer container;
        private IRepeaterSetupStep1Page view;
        private IDeviceManager repeater;
        private ICursorChanger cursorChanger;
        private ITextDialogDisplayer textDialogDisplayer;

        // Constructor

        public RepeaterSetupStep1Presenter(IRepeaterSetupStep1Page view, IMediator mediator, IContainer container, Settings settings, RepeaterSetupViewModel model, Func<string, IDeviceManager> factory, ICursorChanger cursorChanger, ITextDialogDisplayer textDialogDisplayer)
        {
            this.view = view;
            this.mediator = mediator;
            this.model = model;
            
            this.cursorChanger = cursorChanger;

            this.container = container;

            this.textDialogDisplayer = textDialogDisplayer;

            this.model.Synchronizer = view;

            // Sets the Display
            view.DataContext = this.model;
            repeater = factory("OrionRepeater");

            // Equals is called on the literal, so a null setting gives false instead of throwing;
            // any value other than the exact hopping text also gives false.
            this.model.FrequencyHoppingRead = "Freq.Hopping".Equals(settings["Freq.Hopping or Narrow Band"]);
            
            this.mediator.Subscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
        }

        public void Execute(IOrionRepeater coms)
        {
            RepeaterDataModel item = null;

            try
            {
                item = coms.ReadState();
            }
            catch (Exception)
            {
                // The error path restores the cursor and re-enables the Read key, then returns
                // before the model is touched, so the cleared model stays empty.
                view.Invoke(new Action(() => cursorChanger.Change("Default")));
                textDialogDisplayer.ShowOn(view, "Read Error", "Error", TextDialogButtons.Ok);
                host.LeftEnabled = true;
                return;
            }

            // Showing the waiting message takes longer (.5s average) than the read process (.37s avg). So, switch them around so we don't step all over ourselves.
            view.Invoke(() => cursorChanger.Change("Default"));

            // on success   
            if (item != null)
            {
                model.SerialNumber  = item.RepeaterSerialNumber;
                model.FirmwareVersion = item.RepeaterFirmwareVersion;
                model.Messages = string.Empty;
                // Keeps only the Transmitter part of each entry; a repeater with no transmitters
                // gives an empty list.
                model.TransmitterList = (from i in item.Transmitters select i.Transmitter).ToList();

                // apply view model to DI
                container.Inject(model);

                // switch pages
                mediator.Publish(new ChangePage("Step2"));
            }
            else
            {
                // A null read leaves the model as Clear left it and lets the user press Read
                // again.
                host.LeftEnabled = true;
            }
        }
        private void OnLeftSoftKeyPressed(LeftSoftKeyPressed msg)
        {
            // Clearing first means a failed read cannot leave a previous repeater's values on
            // screen.
            model.Clear();
            // Disabling the key stops a second read from being queued while one is running;
            // Execute turns it back on only on failure or a null read.
            host.LeftEnabled = false;
            cursorChanger.Change("WaitCursor");
            System.Threading.ThreadPool.QueueUserWorkItem(e =>
            {
                repeater.Execute(this);
            });
        }

        /// <summary>
        /// The model's synchronizer is replaced by NullSynchronizer once the view is gone, and the
        /// mediator subscription is dropped so no further key presses reach this presenter.
        /// </summary>
        protected override void DisposeManaged()
        {
            // when the control is destroyed the cleanup
            if (host != null)
            {
                host = null;
            }
            if (view != null)
            {
                view.Remove();
                view = null;
            }
            if (model != null)
            {
                model.Synchronizer = NullSynchronizer.Instance;
                model = null;
            }
            if (mediator != null)
            {
                mediator.Unsubscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
                mediator = null;
            }
            if (repeater != null)
            {
                repeater.SafeDispose();
                repeater = null;
            }
            

        }

        /// <summary>
        /// Sets the host that Execute and the key handler dereference; a key press before Attach
        /// would hit a null host.
        /// </summary>
        public void Attach(IMenuHost host)
        {
            // set local vars for state
            this.host = host;

            // setup the host bits and pieces
            this.host.LeftEnabled = true;
            this.host.LeftText = CalvaVo.FieldSoftware.RepeaterProgrammer.Properties.Resources.Read;
            this.host.RightEnabled = true;
            this.host.RightText = CalvaVo.FieldSoftware.RepeaterProgrammer.Properties.Resources.Back;

            // set the title
            this.host.Title = CalvaVo.FieldSoftware.RepeaterProgrammer.Properties.Resources.RepeaterStep1;

            // add the view to the parent UI
            host.Attach(view);
        }
    }
}

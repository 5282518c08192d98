/*
 * Drives the "Initial Read" page for transmit setup. The Read soft key clears the shared setup
 * model and queues a repeater state read on a pool thread, and the repeater device manager calls
 * back into Execute. A successful read fills the setup model, builds a transmit model, injects it
 * into the container and switches to the "Transmit" page. A failed read shows the error and turns
 * Read back on. The key handler writes host.LeftEnabled, and host is set only in Attach, so Attach
 * has to come first.
 */
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.RepeaterProgrammer.Model;
using CalvaVo.FieldSoftware.RepeaterProgrammer.View;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.Presenter
{
    /// <summary>
    /// Same read flow as the listen presenter, but it opens the "Transmit" page and also passes on
    /// the list of transmitter serial numbers.
    /// </summary>
    public class TransmitReadPresenter : BasePresenter, IPagePresenter
    {
        private IMenuHost host;
        /// <summary>
        /// A new instance is built on each successful read, so a later read hands the container a
        /// fresh model.
        /// </summary>
        private TransmitViewModel transmitModel;
        private RepeaterSetupViewModel setupModel;
        private IMediator mediator;
        private FieldSoftware.Model.Settings settings;
        private IDeviceManager repeater;
        private ICursorChanger cursorChanger;
        /// <summary>
        /// The shared setup model that a successful read fills with firmware version and
        /// transmitter records.
        /// </summary>
        private RepeaterSetupViewModel model;
        private IRepeaterSetupStep1Page view;
        private IocContainer.IContainer container;
        private FieldSoftware.View.ITextDialogDisplayer textDialogDisplayer;

        public TransmitReadPresenter(
            Func<string, IDeviceManager> factory,
            FieldSoftware.Model.Settings settings,
            IMediator mediator,
            RepeaterSetupViewModel model,
            IRepeaterSetupStep1Page view,
            IocContainer.IContainer container,
            ICursorChanger cursorChanger,
            FieldSoftware.View.ITextDialogDisplayer textDialogDisplayer)
        {
            this.model = model;
            // The factory keyed "OrionRepeater" makes a device manager that this presenter owns
            // and releases in DisposeManaged.
            this.repeater = factory("OrionRepeater");
            // The setting must match "Freq.Hopping" exactly; any other value counts as narrow
            // band.
            model.FrequencyHoppingRead = "Freq.Hopping".Equals(settings["Freq.Hopping or Narrow Band"]);
            this.mediator = mediator;
            // The handler stays subscribed until DisposeManaged removes it, so a disposed page no
            // longer reacts to Read.
            this.mediator.Subscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
            this.view = view;
            this.container = container;
            this.textDialogDisplayer = textDialogDisplayer;
            this.cursorChanger = cursorChanger;
            this.settings = settings;
        }

        private void OnLeftSoftKeyPressed(LeftSoftKeyPressed msg)
        {
            model.Clear();
            // Stays disabled while the read runs and is turned back on only after a failed read.
            host.LeftEnabled = false;
            cursorChanger.Change("WaitCursor");
            // ReadState runs on a pool thread; Execute marshals cursor changes through the view.
            System.Threading.ThreadPool.QueueUserWorkItem(e => { repeater.Execute(this); });
        }

        /// <summary>
        /// Called on the worker thread by the repeater device manager; a thrown ReadState leaves
        /// repeaterData null and leads to the else branch.
        /// </summary>
        public void Execute(IOrionRepeater coms)
        {
            RepeaterDataModel repeaterData = null;
            try
            {
                repeaterData = coms.ReadState();
            }
            catch (Exception e)
            {
                // The cursor is reset again just after the catch, so on failure it is set to
                // Default twice.
                view.Invoke(() => cursorChanger.Change("Default"));
                textDialogDisplayer.ShowOn(view, e.Message, "Error");
            }

            view.Invoke(() => cursorChanger.Change("Default"));

            if (repeaterData != null)
            {
                model.Messages = String.Empty;
                model.FirmwareVersion = repeaterData.RepeaterFirmwareVersion;
                // The setup model keeps the bare transmitter records and drops the wrapper each
                // item carries.
                model.TransmitterList = repeaterData.Transmitters.Select(item => item.Transmitter).ToList();

                transmitModel = new TransmitViewModel();
                // The channel column is shown only for a frequency-hopping repeater.
                transmitModel.ChannelVisible = repeaterData.IsFrequencyHopping;
                // The transmit page gets serial numbers only, in the order the repeater reported
                // them.
                transmitModel.Transmitters = repeaterData.Transmitters.Select(item => item.Transmitter.SerialNumber).ToList();
                // The Done button is hidden on the transmit page.
                transmitModel.DoneButtonVisible = false;

                // Injected before ChangePage so the "Transmit" page can pick up this model.
                container.Inject(transmitModel);
                mediator.Publish(new ChangePage("Transmit", includeBreadcrumb:false));
            }
            else
            {
                // Lets the technician retry the read after an error.
                host.LeftEnabled = true;
            }
        }

        protected override void DisposeManaged()
        {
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
                // The null synchronizer stops later property changes from being marshalled to the
                // removed view.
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
                // Releases the device manager made in the constructor.
                repeater.SafeDispose();
                repeater = null;
            }
        }

        public void Attach(IMenuHost host)
        {
            this.host = host;
            this.host.LeftEnabled = true;
            this.host.LeftText = Properties.Resources.Read;
            this.host.RightEnabled = true;
            this.host.RightText = Properties.Resources.Back;
            this.host.Title = "Initial Read";

            // The soft keys and title are set before the view is attached to the host.
            host.Attach(view);
        }


    }
}

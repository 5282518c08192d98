/*
 * Runs the initial read of a repeater before the listen page opens. The constructor records
 * whether settings ask for frequency hopping and subscribes the left soft key, which Attach labels
 * Read. Pressing it clears the shared setup model and starts the read through the repeater device
 * manager on a thread pool thread, with Execute receiving the repeater connection. On success the
 * firmware version and transmitter list go into the setup model, a listen model is injected into
 * the container and the page changes to Repeater Listen; on failure the error is shown and Read is
 * enabled again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.RepeaterProgrammer.Model;
using CalvaVo.FieldSoftware.RepeaterProgrammer.View;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter; 

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.Presenter
{
    public class ListenReadPresenter : BasePresenter, IPagePresenter
    {
        private IMenuHost host;
        private ListenViewModel listenModel;
        private RepeaterSetupViewModel setupModel;
        private IMediator mediator;
        private FieldSoftware.Model.Settings settings;
        private IDeviceManager repeater;
        private ICursorChanger cursorChanger;
        private RepeaterSetupViewModel model;
        private IRepeaterSetupStep1Page view;
        private IocContainer.IContainer container;
        private FieldSoftware.View.ITextDialogDisplayer textDialogDisplayer;

        public ListenReadPresenter(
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
            this.repeater = factory("OrionRepeater");
            // True only when the setting is exactly "Freq.Hopping"; any other value means narrow
            // band.
            model.FrequencyHoppingRead = "Freq.Hopping".Equals(settings["Freq.Hopping or Narrow Band"]);
            this.mediator = mediator;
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
            // Read stays disabled until a failed read re-enables it or the page changes.
            host.LeftEnabled = false;
            cursorChanger.Change("WaitCursor");
            // The read runs on a thread pool thread so the UI stays responsive under the wait
            // cursor.
            System.Threading.ThreadPool.QueueUserWorkItem(e => { repeater.Execute(this); });
        }

        /// <summary>
        /// Runs from the queued work item, so cursor changes are marshalled through view.Invoke.
        /// </summary>
        public void Execute(IOrionRepeater coms)
        {
            RepeaterDataModel repeaterData = null;
            try
            {
                // Any exception leaves repeaterData null, which selects the failure branch below.
                repeaterData = coms.ReadState();
            }
            catch (Exception e)
            {
                view.Invoke(() => cursorChanger.Change("Default"));
                textDialogDisplayer.ShowOn(view, e.Message, "Error");
            }

            // Resets the cursor on both paths; after a failure this repeats the reset done in the
            // catch.
            view.Invoke(()=> cursorChanger.Change("Default"));

            if (repeaterData != null)
            {
                model.Messages = String.Empty;
                model.FirmwareVersion = repeaterData.RepeaterFirmwareVersion;
                // Each read entry is unwrapped to its Transmitter before it replaces the list.
                model.TransmitterList = repeaterData.Transmitters.Select(item => item.Transmitter).ToList();

                listenModel = new ListenViewModel();
                // The repeater's reported mode, not the setting read in the constructor, decides
                // whether the listen page shows frequency hopping and the channel.
                listenModel.FrequencyHoppingRead = listenModel.ChannelVisible = repeaterData.IsFrequencyHopping;

                // Injected before ChangePage is published, so the new listen model is in the
                // container when the page switches.
                container.Inject(listenModel);
                mediator.Publish(new ChangePage("Repeater Listen", includeBreadcrumb: false));
            }
            else
            {
                // Re-enabling Read lets the user retry after a failed read.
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
                // This presenter created the repeater device manager through the factory, so it
                // disposes it here.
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

            host.Attach(view);
        }
    }
}

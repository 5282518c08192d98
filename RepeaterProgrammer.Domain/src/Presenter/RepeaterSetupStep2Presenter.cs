/*
 * Runs the second step of repeater setup, where the user builds a list of transmitter serial
 * numbers and then programs the repeater with it. The constructor wires the view's button events
 * and subscribes to the soft-key messages. The left key sets a wait cursor and passes this
 * presenter to the device manager on a thread pool thread. The public Execute(IOrionRepeater)
 * method sends the list, appends a log line, restores the cursor through view.Invoke and then
 * publishes a page change. DisposeManaged undoes every subscription the constructor made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.Orion.TransceiverCommands;
using CalvaVo.FieldSoftware.RepeaterProgrammer.Model;
using CalvaVo.FieldSoftware.RepeaterProgrammer.View;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Shell.Messages;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.Presenter
{
    /// <summary>
    /// Page presenter for setup step 2. Attach must be called to configure the menu host and show
    /// the view.
    /// </summary>
    public class RepeaterSetupStep2Presenter : BasePresenter, IPagePresenter
    {
        //fields
        private IMenuHost host;
        private RepeaterSetupViewModel model;
        private IRepeaterSetupStep2Page view;
        private AddEditEndpointViewModel addEdnpointViewModel;
        IMediator mediator;
        private IContainer container;
        private Settings settings;
        /// <summary>
        /// Device manager resolved by name. The name "OrionRepeater" is registered as
        /// OrionRepeaterDeviceManager in RepeaterProgrammerConfiguration. DisposeManaged disposes
        /// it.
        /// </summary>
        private IDeviceManager repeater;
        private ICursorChanger cursorChanger;
        private ITextDialogDisplayer textDialogDisplayer;
        /// <summary>
        /// Its Name is written into each programming log line.
        /// </summary>
        private SplashScreenModel identiyModel;

        /// <summary>
        /// Resolved from the container, with the repeater manager built through the named factory.
        /// The events and subscriptions added here are removed again in DisposeManaged.
        /// </summary>
        public RepeaterSetupStep2Presenter(IRepeaterSetupStep2Page view, IMediator mediator, RepeaterSetupViewModel model, AddEditEndpointViewModel addEdnpointViewModel, 
                                            IContainer container, Settings settings, Func<string, IDeviceManager> factory, ICursorChanger cursorChanger, ITextDialogDisplayer textDialogDisplayer,
                                            SplashScreenModel identiyModel)
        {
            this.view = view;
            this.mediator = mediator;
            this.model = model;
            this.addEdnpointViewModel = addEdnpointViewModel;
            this.cursorChanger = cursorChanger;
            this.repeater = factory("OrionRepeater");
            this.textDialogDisplayer = textDialogDisplayer;
            this.container = container;
            this.settings = settings;
            this.identiyModel = identiyModel;

            // Starts in add mode. OnEditList switches this shared model to edit mode.
            this.addEdnpointViewModel.EditMode = false;
            // The view becomes the model's synchronizer. DisposeManaged swaps in
            // NullSynchronizer.Instance so the model stops referring to the removed view.
            this.model.Synchronizer = view;

            view.DataContext = this.model;

            this.view.AddTransmitter += OnAddTransmitter;
            this.view.ClearList += OnClearList;
            this.view.EditList += OnEditList;
            this.view.Listen += OnListen;
            this.view.DeleteEntry += OnDeleteEntry;
            
            this.mediator.Subscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
            this.mediator.Subscribe<RightSoftKeyPressed>(OnRightSoftKeyPressed);
        }

        /// <summary>
        /// With no selected transmitter, nothing is removed.
        /// </summary>
        private void OnDeleteEntry(object sender, EventArgs e)
        {
            var item = model.SelectedTransmitter;
            if (item != null)
            {
                model.RemoveEntry(item);
            }
        }
        /// <summary>
        /// Going back needs confirmation, because leaving the page discards the list.
        /// </summary>
        private void OnRightSoftKeyPressed(RightSoftKeyPressed msg)
        {
            if (textDialogDisplayer.ShowOn(view, "All Data will be lost", "Continue?", TextDialogButtons.YesNo) == TextDialogResult.Yes)
            {
                if (mediator != null)
                    mediator.Publish(new BackPage());
            }
            else
            {
                // On "No", the message is marked cancelled instead of a BackPage being published.
                msg.Cancel = true;
            }
        }

        /// <summary>
        /// The wait cursor is set before the work is queued. Execute resets it to "Default" on both
        /// its success path and its error path.
        /// </summary>
        private void OnLeftSoftKeyPressed(LeftSoftKeyPressed msg)
        {
            cursorChanger.Change("WaitCursor");
            ThreadPool.QueueUserWorkItem((e) =>
                {
                    repeater.Execute(this);
                });
        }


        /// <summary>
        /// Expects to run off the UI thread, so cursor changes go through view.Invoke. The setting
        /// check, logging and navigation all happen inside one try block.
        /// </summary>
        public void Execute(IOrionRepeater coms) 
        {
            try
            {
                // Sends every listed serial number, in list order, plus the current
                // frequency-hopping flag.
                coms.SetState(model.TransmitterList.Select(item => item.SerialNumber).ToList(), model.FrequencyHoppingRead);

                // The second argument opens the file in append mode, so each programming run adds
                // one line at the root path.
                using (var fs = new System.IO.StreamWriter("\\ORIONSerialRepeaterProgrammer.txt", true))
                {
                    StringBuilder sb = new StringBuilder();

                    // Each serial is left-aligned and padded to 14 characters. For example,
                    // "1234567" becomes "1234567" followed by 7 spaces, which keeps the columns
                    // aligned.
                    model.TransmitterList.Select(item => item.SerialNumber.ToString()).ForEach(item => sb.AppendFormat("{0,-14}", item));

                    // The timestamp uses "hh", a 12-hour clock with no AM/PM marker. The repeater
                    // serial is padded to 6 characters and the name to 8. The last two fields are
                    // the band text and the padded serial list.
                    fs.WriteLine("{0} {1,-6} {2,-8} {3} {4}", DateTime.Now.ToString("yyyyMMdd hh:mm:ss"), model.SerialNumber, identiyModel.Name, model.FrequencyHoppingRead ? "Freq.Hopping":"Narrow Band", sb.ToString());

                }
                view.Invoke(() =>
                {
                    cursorChanger.Change("Default");
                });
                
                // A null setting counts as empty. The lowercased value only has to contain "tr",
                // so "True" starts the listen page, while "False" or a missing value returns to
                // the main menu.
                if ((settings["Auto Listen"] ?? string.Empty).ToLower().Contains("tr"))
                {
                    // The listen page is configured as step 3. It starts at once, hides its Listen
                    // button and shows Next after listening.
                    var listenModel = new ListenViewModel();
                    listenModel.AutoStart = true;
                    listenModel.ShowListenButton = false;
                    listenModel.ExtraTitleText = " - Step 3";
                    listenModel.FrequencyHoppingRead = model.FrequencyHoppingRead;
                    listenModel.ShowNextButtonAfterListen = true;

                    // The model is placed in the container before the page change is published for
                    // "Repeater Listen".
                    container.Inject<ListenViewModel>(listenModel);
                    mediator.Publish(new Shell.Messages.ChangePage("Repeater Listen"));
                }
                else
                {
                    Thread.Sleep(500);
                    mediator.Publish(new ChangePage("Repeater Programmer Main"));
                }
            }
            catch (Exception ex)
            {
                // If sending, logging or navigation fails, the cursor is restored and the
                // exception message is shown. No page change happens.
                view.Invoke(() =>
                {
                    cursorChanger.Change("Default");
                });
                textDialogDisplayer.ShowOn(view, ex.Message, "Error", TextDialogButtons.Ok);
            }
        }

        /// <summary>
        /// Manual listening keeps the Listen button visible and adds no "Step 3" title text.
        /// </summary>
        void OnListen(object sender, EventArgs e)
        {   
            var listenModel = new ListenViewModel();
            listenModel.ExtraTitleText = string.Empty;
            listenModel.AutoStart = true;
            listenModel.ShowListenButton = true;
            listenModel.FrequencyHoppingRead = model.FrequencyHoppingRead;

            container.Inject<ListenViewModel>(listenModel);
            mediator.Publish(new Shell.Messages.ChangePage("Repeater Listen"));
        }

        /// <summary>
        /// Editing needs a selection. The selected serial is copied into the shared add/edit model,
        /// which is injected before moving to "Add/Edit".
        /// </summary>
        void OnEditList(object sender, EventArgs e)
        {
            var item = model.SelectedTransmitter;
            if (item != null)
            {
                addEdnpointViewModel.EditMode = true;
                addEdnpointViewModel.SerialNumber = model.SelectedTransmitter.SerialNumber.ToString();
                container.Inject<AddEditEndpointViewModel>(addEdnpointViewModel);
	            
                mediator.Publish(new Shell.Messages.ChangePage("Add/Edit"));
            }
            else
            {
                // Shown only when nothing is selected.
                textDialogDisplayer.ShowOn(view, "Please Select an endpoint to edit.", "Nothing Selected", TextDialogButtons.Ok);
            }
        }

        /// <summary>
        /// The list is cleared only after a Yes answer.
        /// </summary>
        void OnClearList(object sender, EventArgs e)
        {
            if (textDialogDisplayer.ShowOn(view,"Are you sure you want to clear the list?","Verify",TextDialogButtons.YesNo) == TextDialogResult.Yes)
            {
                model.ClearList();
            }
        }

        void OnAddTransmitter(object sender, EventArgs e)
        {
            // The limit is 12 entries. At 12 or more, the "list is full" dialog is shown instead
            // of the add page.
            if (model.TransmitterList.Count < 12)
            {
                // Clearing the selection and the serial number gives the add page a blank entry.
                model.SelectedTransmitter = null;
                addEdnpointViewModel.SerialNumber = string.Empty;
                mediator.Publish(new Shell.Messages.ChangePage("Add/Edit"));
            }
            else
            {
                textDialogDisplayer.ShowOn(view, "The ORION Serial Repeater may be programmed with up to 12 endpoints. Your list is full", "List is full", TextDialogButtons.Ok);
            }
        }

        /// <summary>
        /// Reverses the constructor. It unhooks the view events, removes the view and releases the
        /// model's synchronizer. It also drops the soft-key subscriptions and disposes the device
        /// manager, nulling each field so a second call skips it.
        /// </summary>
        protected override void DisposeManaged()
        {
            if (host != null)
            {
                host = null;
            }

            if (view != null)
            {
                this.view.AddTransmitter -= OnAddTransmitter;
                this.view.ClearList -= OnClearList;
                this.view.EditList -= OnEditList;
                this.view.DeleteEntry -= OnDeleteEntry;
                this.view.Listen -= OnListen;

                view.Remove();
                view = null;
            }

            if (model != null)
            {
                this.model.Synchronizer = NullSynchronizer.Instance;
                model = null;
            }

            if (mediator != null)
            {
                mediator.Unsubscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
                mediator.Unsubscribe<RightSoftKeyPressed>(OnRightSoftKeyPressed);
                mediator = null;
            }

            if (repeater != null)
            {
                repeater.SafeDispose();
                repeater = null;
            }
        }

        /// <summary>
        /// Stores the host for DisposeManaged, sets up the Program and Back soft keys and the step
        /// title, then shows the view in the host.
        /// </summary>
        public void Attach(IMenuHost host)
        {
            this.host = host;
            this.host.LeftEnabled = true;
            this.host.LeftText = Properties.Resources.Program;
            this.host.RightEnabled = true;
            this.host.RightText = Properties.Resources.Back;
            this.host.Title = Properties.Resources.RepeaterStep2;
            host.Attach(view);
        }
    }
}

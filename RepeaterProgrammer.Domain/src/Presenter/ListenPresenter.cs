using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CalvaVo.FieldSoftware.IocContainer ;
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
    // Each Section of the UI is associated with a "ViewModel" (Model).
    // When a Presenter is created we pass it a Model.
    // The Model is the Presentation Layer and is independant of the physical device
    // After the ViewModel is updated you dispatch a mediator call to the next/previous TOP level Model.
    public class ListenPresenter : BasePresenter, IPagePresenter
    {
        // Private Variables
        private IMenuHost host;
        private ListenViewModel model;
        private RepeaterSetupViewModel setupModel;
        private IListenPage view;

        // managed services
        private IMediator mediator;
        private Settings settings;
        private IContainer container;
        private IDeviceManager repeater = null;
        private ICursorChanger cursorChanger;
        private ITextDialogDisplayer textDialogDisplayer;
        private Dictionary<Type, Action<OrionRepeaterPacket>> packetActions = null;
        private object locker = null;
        private System.Threading.Timer timer = null;
        private ISelectionDialogDisplayer selectionDialogDisplayer;
        private Dictionary<uint, OrionSerialRepeaterTransmitterListDataModel> tempList = null;

        // Constructor
        // we pass in the Presenter, the View, the Mediator, and depending on the presenter any number of services
        public ListenPresenter(IListenPage view, IMediator mediator, IContainer container, RepeaterSetupViewModel setupModel, ListenViewModel model, Settings settings, Func<string, IDeviceManager> factory, ICursorChanger cursorChanger, ITextDialogDisplayer textDialogDisplayer, ISelectionDialogDisplayer selectionDialogDisplayer)
        {
            // The key "OrionRepeater" picks the device manager; repeater.Execute(this) later calls
            // back into Execute(IOrionRepeater) on a pool thread.
            repeater = factory("OrionRepeater");

            // we get passed in the View and then assigns it to the Presenters View Property.
            // this enables us to trigger Presenter focused events from the View
            this.view = view;

            // set up the mediator
            this.mediator = mediator;

            // Sets the Model to the passed in Model
            this.model = model ?? new ListenViewModel();

            // Sets the Settings to the passed in Settings
            this.settings = settings;

            // Sets the container to the passed in container
            this.container = container;

            this.cursorChanger = cursorChanger;

            this.textDialogDisplayer = textDialogDisplayer;

            this.selectionDialogDisplayer = selectionDialogDisplayer;

            
            // add any UI specific tweaks here
            this.model.Synchronizer = view;

            this.setupModel = setupModel;
            
            this.model.AddButtonVisible = this.model.ShowListenButton;

            this.model.Title = "Listen" + this.model.ExtraTitleText;

            this.view.DataContext = this.model;

            // setup events
            this.view.AddItem += OnAddItem;
            this.view.Next += OnNext;
            this.view.SelectedIndexChanged += OnSelectedIndexChanged;
            this.view.Channel += OnChannel;
            this.mediator.Subscribe<RightSoftKeyPressed>(OnRightSoftKeyPressed);
            this.mediator.Subscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);

            // set up action dispatchers for packets
            packetActions = new Dictionary<Type, Action<OrionRepeaterPacket>>();
            // Listen packets run on the UI thread, but the merge into tempList takes the same lock
            // as the timer, so counts and new entries are never read half-updated.
            packetActions.Add(typeof(OrionRepeaterPacketListen), packet =>
            {
                lock (locker)
                {
                    var p = packet as OrionRepeaterPacketListen;
                    var item = p.Value.TransmitterInfo;
                    // A serial number seen again only bumps its count, so each transmitter appears
                    // once however many messages it sends.
                    if (tempList.ContainsKey(item.SerialNumber))
                    {
                        tempList[item.SerialNumber].Count++;

                }
                  else
                    {
                        tempList.Add(item.SerialNumber, new OrionSerialRepeaterTransmitterListDataModel(item));
                    }
                }
            });
            packetActions.Add(typeof(OrionRepeaterPacketListenComplete), packet =>
            {   
                this.model.TimeRemaining = "0";
            });
            packetActions.Add(typeof(OrionRepeaterPacketListenTime), packet =>
            {
                var d = packet as OrionRepeaterPacketListenTime;
                this.model.TimeRemaining = d.Value.TimeLeft.ToString();
            });
            // The lock object is created only here, after the lambdas that use it; they run later,
            // once listening has started.
            locker = new object();

            // The default channel "Narrow" maps to channel byte 12 in GetSelectedChannel.
            this.model.SelectedChannel = "Narrow";
        }

        public void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is used directly as a list index, so it must stay within
            // model.Transmitters.
            var item =model.Transmitters[view.SelectedIndex];
            model.TransmitterListSelectedItem = item;
        }
        // Event Handler for On_Channel.
        private void OnChannel(object sender, EventArgs e)
        {
            // we get the actual text value from the List
            var item = model.SelectedChannel;

            // assign the model with the selected channel
            model.SelectedChannel = selectionDialogDisplayer.Select<String>("Select Channel", new List<string>() { "Low", "Narrow", "High" }, model.SelectedChannel) ?? item;
        }

        // Event Handler for OnNext.
        private void OnNext(object sender, EventArgs e)
        {
            var transmitViewModel = new TransmitViewModel { ExtraTitleText = " - Step 4" };

            // Only serial numbers go to the transmit page, in the order of the repeater's
            // transmitter list.
            foreach (var item in from item in setupModel.TransmitterList
                                 select item.SerialNumber)
            {
                transmitViewModel.Transmitters.Add(item);
            }

            transmitViewModel.ChannelVisible = model.FrequencyHoppingRead;
            transmitViewModel.DoneButtonVisible = model.NextButtonVisible;

            container.Inject(transmitViewModel);
            model.NextButtonVisible = false;

            // The listen model is injected again so it is reused when this page is revisited, with
            // Next hidden.
            container.Inject(model);
            mediator.Publish(new ChangePage("Transmit"));
        }

        // private helper methods

        // private Method Stop 
        private void Stop()
        {
            if (model != null)
            {
                // Stop can run from a timer thread or from the error path, so every step here must
                // tolerate running more than once.
                model.NextButtonVisible = model.ShowNextButtonAfterListen;
                model.Listening = false;
                model.TimerVisible = false;
                model.ChannelVisible = model.FrequencyHoppingRead;
                model.AddButtonEnabled = true;
            }

            // we check if the main page is actually active before we adjust relevant UI features
            if (host != null)
            {
                host.LeftText = "Start";
                host.RightEnabled = true;
            }
            
            // let's destroy the timer thread
            timer.SafeDispose();
            // Clearing the field lets DisposeManaged skip a timer already stopped here.
            timer = null;

            // on the UI thread
            // since this is at the end of the stack this might have been called from a thread
            (view as ISynchronizer).Invoke(() => cursorChanger.Change("Default"));
        }

        // this is the deep-part of the forked heart of the Listen action that addresses the hardware and does the work or
        // sets the values for the Model
        public void Execute(IOrionRepeater coms)
        {
            timer = null;
            // Listening lasts 113 seconds with frequency hopping and 12 seconds otherwise.
            var timeToListen = model.FrequencyHoppingRead ? 113 : 12;

            try
            {
                model.TimeRemaining = timeToListen.ToString();
                model.Transmitters.Clear();
                // A fresh dictionary each run so counts from an earlier listen do not carry over.
                tempList = new Dictionary<uint, OrionSerialRepeaterTransmitterListDataModel>();
                host.LeftText = "Stop";
                host.RightEnabled = false;
                model.Listening = true;
                model.TimerVisible = true;
                model.ChannelVisible = false;
                model.AddButtonEnabled = false;

                // Time left is measured from this start time, not by counting ticks, so a late
                // tick does not stretch the listen.
                var time = DateTime.Now;
                // The first tick comes after 500 ms, then one every 1100 ms; each tick either
                // stops or updates the countdown, then queues a list refresh.
                timer = new System.Threading.Timer(e =>
                {
                    lock (locker)
                    {
                        var timeLeft = int.Parse(model.TimeRemaining);
                        // Listening false with time still left means the user pressed Stop: the
                        // device is told to stop and given 1200 ms before the UI is reset.
                        if (!model.Listening && timeLeft > 0)
                        {
                            (view as ISynchronizer).Invoke(() => cursorChanger.Change("WaitCursor"));
                            timer.SafeDispose();
                            coms.ListenStop();
                            System.Threading.Thread.Sleep(1200);
                            Stop();
                        }
                        else
                        {
                            var elapsedSeconds = (int) (DateTime.Now - time).TotalSeconds;
                            // Example: 12 s to listen and 5 s elapsed gives 7; at 12 s elapsed secondsLeft
                            // is 0 and listening ends.
                            var secondsLeft = timeToListen - elapsedSeconds;

                            if (secondsLeft < 1)
                            {
                                timer.SafeDispose();
                                System.Threading.Thread.Sleep(512);
                                Stop();
                            }
                            else
                            {
                                // TimeRemaining is only written when the whole second changes,
                                // which avoids redundant UI updates.
                                if (timeLeft != secondsLeft)
                                {
                                    model.TimeRemaining = secondsLeft.ToString();
                                }
                            }
                        }
                        // The refresh runs on the pool under the lock and then marshals to the UI
                        // thread, so the copy of tempList is consistent.
                        ThreadPool.QueueUserWorkItem((ee) =>
                        {
                            lock (locker)
                            {
                                (view as ISynchronizer).Invoke(() =>
                                {
                                    view.SuspendListboxLayout();
                                    var newTransmitters = new List<OrionSerialRepeaterTransmitterListDataModel>(tempList.Values);
                                    // Rows already shown get their counts updated in place; only
                                    // serial numbers not yet shown are appended.
                                    for (int i = 0; i < model.Transmitters.Count; i++)
                                    {
                                        var serialNumber = model.Transmitters[i].SerialNumber;
                                        if (tempList.ContainsKey(serialNumber))
                                        {
                                            model.Transmitters[i].Count = tempList[serialNumber].Count;
                                            newTransmitters.Remove(tempList[serialNumber]);
                                        }
                                    }
                                    foreach (var transmitter in newTransmitters)
                                    {
                                        model.Transmitters.Add(transmitter);
                                    }
                                    view.ResumeListboxLayout();
                                });
                            }
                        });
                    }
                }, null, 500, 1100);


                // Packets are dispatched by their runtime type; a packet type without an entry in
                // packetActions throws KeyNotFoundException.
                coms.Listen(packet =>
                {
                    (view as ISynchronizer).Invoke(() => packetActions[packet.GetType()](packet));

                }, GetSelectedChannel());
            }
            catch (Exception ex)
            {
                // Any failure starting the listen resets the UI and reports a timeout.
                Stop();
                textDialogDisplayer.ShowOn(view, "Operation Timed Out.Please Check the connection", "Error", TextDialogButtons.Ok);
            }
        }

        private void OnLeftSoftKeyPressed(LeftSoftKeyPressed msg)
        {
            // start/stop the device
            if (model.Listening)
            {
                // Pressing while listening only clears the flag; the next timer tick does the
                // actual stop.
                model.Listening = false;
                return;
            }

            ThreadPool.QueueUserWorkItem((e) =>
            {
                repeater.Execute(this);
            });
        }

        private void OnRightSoftKeyPressed(RightSoftKeyPressed msg)
        {
            // Disabled first so a second Back press cannot publish BackPage twice.
            host.RightEnabled = false;
            mediator.Publish(new BackPage());
            // Marked cancelled so the host does not also handle the key itself.
            msg.Cancel = true;
        }
        
        private byte GetSelectedChannel()
        {
            // "Low" and any unknown text map to channel 0; "Narrow" is 12 and "High" is 22.
            byte chan = 0;
            if (model.SelectedChannel == "High")
            {
                chan = 22;
            }
            else if (model.SelectedChannel == "Narrow")
            {
                chan = 12;
            }

            return chan;
        }
        // Event Handler called when the add/more item button is pressed

        private void OnAddItem(object sender, EventArgs e)
        {
            // The button stays disabled whenever the add is refused or the list is full, and is
            // re-enabled only after a normal pass.
            model.AddButtonEnabled = false;

            // nothing selected, nothing to add
            if (model.TransmitterListSelectedItem == null)
            {
                return;
            }
            if (model.SelectedChannel != null)
            {
                // Duplicate serial numbers are silently ignored; the repeater list holds each
                // endpoint once.
                if (setupModel.TransmitterList.FirstOrDefault(item => item.SerialNumber == model.TransmitterListSelectedItem.SerialNumber) == null)
                {
                    // The repeater accepts at most 12 endpoints.
                    if (setupModel.TransmitterList.Count < 12)
                    {
                        setupModel.AddTransmitter(model.TransmitterListSelectedItem);
                    }
                    else
                    {
                        textDialogDisplayer.ShowOn(view, "The ORION Serial Repeater may be programmed with up to 12 endpoints. Your list is full", "List is full", TextDialogButtons.Ok);
                        return;
                    }
                }
            }
            model.AddButtonEnabled = true;

        }

        protected override void DisposeManaged()
        {
            if (host != null)
            {
                host = null;
            }
            if (view != null)
            {
                view.Next -= OnNext;
                view.Channel -= OnChannel;
                view.AddItem -= OnAddItem;
                // The view is removed from its parent before it is released.
                view.Remove();
                view.SelectedIndexChanged -= OnSelectedIndexChanged;
                view = null;
            }
            if (model != null)
            {
                // The model may outlive this presenter, so it is detached from the view's
                // synchronizer.
                model.Synchronizer = NullSynchronizer.Instance;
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
            // The timer may still be running if the page is closed mid-listen.
            if (timer != null)
            {
                timer.SafeDispose();
                timer = null;
            }

        }

        public void Attach(IMenuHost host)
        {
            // set local vars for state
            this.host = host;

            // setup the host bits and pieces
            this.host.LeftEnabled = true;
            this.host.LeftText = "Start";
            this.host.RightEnabled = true;
            this.host.RightText = CalvaVo.FieldSoftware.RepeaterProgrammer.Properties.Resources.Back;

            // set the title
            this.host.Title = CalvaVo.FieldSoftware.RepeaterProgrammer.Properties.Resources.Listen + " " + model.ExtraTitleText;

            // add the view to the parent UI
            host.Attach(view);

            // check for auto start
            if (model.AutoStart)
            {
                // Auto start behaves as if Start was pressed; msg is null, which the handler never
                // reads.
                OnLeftSoftKeyPressed(null);
            }

            view.SetFocus();
        }
    }
}

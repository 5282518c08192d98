/*
 * Page model that collects incoming endpoint messages into two bounded lists. One list holds every
 * message in arrival order; the other holds one entry per serial number, refreshed as newer
 * messages arrive. Each list pairs a linked chain of message models with a DataTable for the grid,
 * and UniqueChecked decides which list Readings, DisplayedReading, paging and CSV export work on.
 * AddReading runs through the Synchronizer under a lock that clearing and CSV snapshots also take.
 * A Synchronizer change is pushed down to every linked message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    public class OrionQuickReadAllPageViewModel : SynchronizedBaseEntity
    {
        #region Private fields (Behaviors)

        private bool uniqueChecked;

        #endregion

        #region Private fields (Properties)

        private bool actionsEnabled;
        private bool canTrunOnRadios;
        private bool gridVisible;
        private bool listenVisible;
        private bool paggedVisible;
        private bool rawRssiVisible;

        #endregion

        #region Constructors

        /// <summary>
        /// Both lists keep this instance so they can raise DisplayedReading and DisplayedCount on
        /// it and copy its Synchronizer onto each added message.
        /// </summary>
        public OrionQuickReadAllPageViewModel()
        {
            // Defaults
            actionsEnabled = true;
            canTrunOnRadios = true;
            gridVisible = true;
            toggleCeColor = SystemColors.Control;
            toggleMeColor = SystemColors.Control;
            paggedVisible = false;

            // Init properties
            readingsLocker = new object();
            uniqueSerialNumbers = new Dictionary<uint, MobileMessageViewModel>();
            readings = new MobileMessageList(this);
            uniqueReadings = new MobileMessageList(this);
        }

        #endregion

        #region Public properties

        public bool ActionsEnabled
        {
            get { return actionsEnabled; }
            set { Set(ref actionsEnabled, value, "ActionsEnabled"); }
        }

        public bool CanTurnOnRadios
        {
            get { return canTrunOnRadios; }
            set { Set(ref canTrunOnRadios, value, "CanTurnOnRadios"); }
        }

        /// <summary>
        /// Before any paging, or after paging runs off either end, the root of the active list is
        /// shown; the result is null only when that list is empty.
        /// </summary>
        public MobileMessageViewModel DisplayedReading
        {
            get
            {
                return uniqueChecked
                    ? (displayedUniqueReading ?? uniqueReadings.Root)
                    : (displayedReading ?? readings.Root);
            }
        }

        public bool GridVisible
        {
            get { return gridVisible; }
            set { Set(ref gridVisible, value, "GridVisible"); }
        }

        public bool ListenVisible
        {
            get { return listenVisible; }
            set { Set(ref listenVisible, value, "ListenVisible"); }
        }

        public bool PaggedVisible
        {
            get { return paggedVisible; }
            set { Set(ref paggedVisible, value, "PaggedVisible"); }
        }

        public bool RawRssiVisible
        {
            get { return rawRssiVisible; }
            set { Set(ref rawRssiVisible, value, "RawRssiVisible"); }
        }

        public DataTable Readings
        {
            get { return uniqueChecked ? uniqueReadings.Listing : readings.Listing; }
        }

        public Color ToggleCeColor
        {
            get { return toggleCeColor; }
            set { Set(ref toggleCeColor, value, "ToggleCeColor"); }
        }

        public Color ToggleMeColor
        {
            get { return toggleMeColor; }
            set { Set(ref toggleMeColor, value, "ToggleMeColor"); }
        }

        /// <summary>
        /// Switching lists changes which stored position and table apply, so the dependent display
        /// properties are announced as well.
        /// </summary>
        public bool UniqueChecked
        {
            get { return uniqueChecked; }
            set
            {
                Set(ref uniqueChecked, value, "UniqueChecked");
                OnPropertyChanged("DisplayedReading");
                OnPropertyChanged("DisplayedCount");
            }
        }

        /// <summary>
        /// Format the reading number as "{0} of {1}"
        /// </summary>
        public string DisplayedCount
        {
            // Number is the message's 1-based position in arrival order and Rows.Count is the size
            // of the active table, so the third of ten messages yields the values 3 and 10.
            get { return DisplayedReading == null ? string.Empty : string.Format(Resources._of_, DisplayedReading.Number, Readings.Rows.Count); }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Every message goes to the full list, which drops it without notice once MaxReadings rows
        /// (75 by default) are reached. For the unique list, only the first message per serial
        /// number is cloned and added, because a node's Next and Previous belong to one chain. The
        /// dictionary entry is made only if the clone was accepted, so a serial rejected at
        /// capacity is tried again later. Later messages with a known serial update the stored
        /// clone in place, including its row.
        /// </summary>
        public void AddReading(MobileMessageViewModel wrapped)
        {
            Synchronizer.Invoke(() =>
                                    {
                                        lock (readingsLocker)
                                        {
                                            readings.AddReading(wrapped);
                                            if (!uniqueSerialNumbers.ContainsKey(wrapped.SerialNumber))
                                            {
                                                // Clone the reading
                                                MobileMessageViewModel clone = wrapped.Clone();

                                                // Add it
                                                if (uniqueReadings.AddReading(clone))
                                                {
                                                    uniqueSerialNumbers.Add(wrapped.SerialNumber, clone);
                                                }
                                            }
                                            else
                                            {
                                                // Get the original
                                                MobileMessageViewModel original = uniqueSerialNumbers[wrapped.SerialNumber];

                                                // Update it
                                                original.Update(wrapped);
                                            }
                                        }
                                    });
        }

        /// <summary>
        /// Resets the paging positions so DisplayedReading falls back to the now empty roots. The
        /// dictionary is cleared together with the lists, so serial numbers can be added again.
        /// </summary>
        public void ClearReadings()
        {
            lock (readingsLocker)
            {
                displayedReading = null;
                displayedUniqueReading = null;
                readings.Clear();
                uniqueReadings.Clear();
                uniqueSerialNumbers.Clear();
                OnPropertyChanged("DisplayedReading");
                OnPropertyChanged("DisplayedCount");
            }
        }

        /// <summary>
        /// Throws if the active list is empty, because DisplayedReading is then null. At the last
        /// message Next is null, so the position clears and DisplayedReading goes back to the root,
        /// wrapping to the first message.
        /// </summary>
        public void NextReading()
        {
            if (uniqueChecked)
            {
                displayedUniqueReading = DisplayedReading.Next;
            }
            else
            {
                displayedReading = DisplayedReading.Next;
            }
            OnPropertyChanged("DisplayedReading");
            OnPropertyChanged("DisplayedCount");
        }

        /// <summary>
        /// Mirrors NextReading going backwards; from the first message Previous is null, so the
        /// display also falls back to the root.
        /// </summary>
        public void PreviousReading()
        {
            if (uniqueChecked)
            {
                displayedUniqueReading = DisplayedReading.Previous;
            }
            else
            {
                displayedReading = DisplayedReading.Previous;
            }
            OnPropertyChanged("DisplayedReading");
            OnPropertyChanged("DisplayedCount");
        }

        public void WriteReadingsToCsv(TextWriter writer)
        {
            if (uniqueChecked)
            {
                WriteReadingsToCsv(uniqueReadings, writer);
            }
            else
            {
                WriteReadingsToCsv(readings, writer);
            }
        }

        /// <summary>
        /// A new Synchronizer is copied to every message in both lists before subscribers are
        /// notified of the change.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            if (propertyName == "Synchronizer")
            {
                readings.UpdateSynchronizer();
                uniqueReadings.UpdateSynchronizer();
            }
            base.OnPropertyChanged(propertyName);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Copies the chain under the lock, then writes outside it, so AddReading is not held up by
        /// slow output; messages are written oldest first, following the chain from Root.
        /// </summary>
        private void WriteReadingsToCsv(MobileMessageList target, TextWriter writer)
        {
            List<MobileMessageViewModel> nodes = null;

            lock (readingsLocker)
            {
                nodes = target.GetNodes().ToList();
            }

            foreach (var node in nodes)
            {
                node.WriteToCsv(writer);
            }
        }

        #endregion

        #region Nested classes

        /// <summary>
        /// Holds one chain of messages from Root to Last, plus a DataTable whose five columns match
        /// MobileMessageViewModel.UpdateRow. Rows are inserted at the top, so the table shows the
        /// newest first while the chain runs oldest first.
        /// </summary>
        public class MobileMessageList
        {
            #region Constructors

            public MobileMessageList(OrionQuickReadAllPageViewModel parent)
            {
                this.parent = parent;
                Listing = new DataTable();
                Listing.Columns.Add("SerialNumber");
                Listing.Columns.Add("Reading");
                Listing.Columns.Add("MeterType");
                Listing.Columns.Add("StatusText");
                Listing.Columns.Add("RSSI");
                MaxReadings = 75;
            }

            #endregion

            #region Public properties

            public MobileMessageViewModel Last { get; set; }
            public DataTable Listing { get; set; }
            public int MaxReadings { get; set; }

            /// <summary>
            /// Setting the root can change what the parent displays, so the parent's notifications
            /// are raised here rather than by each caller.
            /// </summary>
            public MobileMessageViewModel Root
            {
                get { return root; }
                set
                {
                    root = value;
                    parent.OnPropertyChanged("DisplayedReading");
                    parent.OnPropertyChanged("DisplayedCount");
                }
            }

            #endregion

            #region Public methods

            /// <summary>
            /// Returns a value indicating whether or not the operation succeeded
            /// </summary>
            /// <param name="msg"></param>
            /// <returns></returns>
            public bool AddReading(MobileMessageViewModel msg)
            {
                // Make sure we are not over capacity
                if (Listing.Rows.Count >= MaxReadings)
                {
                    // At capacity the message is not linked, gets no row and keeps its previous
                    // Synchronizer.
                    return false;
                }

                // Give the synchronizer
                msg.Synchronizer = parent.Synchronizer;

                // If there is a root node, there will be a last node
                if (Root != null && Last == null)
                {
                    Last = Root;
                }

                // Assign the loaded message a predecessor
                // Assigning to the predecessor GUARANTEEES that the predeccesor will have an instantiated Next property
                MobileMessageViewModel last = (Root != null)
                                                              ? Last.AssignNext(msg)
                                                              : Root = msg;

                // Assign the last value
                Last = last;

                // Assign the record to the datatable
                DataRow row = Listing.NewRow();
                // The row is filled from the message before insertion, and the message keeps it
                // for later Update calls.
                msg.AssignDataRow(row);

                // Insert the row
                Listing.Rows.InsertAt(row, 0);

                // Assign the number
                msg.Number = Listing.Rows.Count;

                // Raised after Number is set to the row count following insertion: the first
                // message gets 1 and the seventy-fifth gets 75.
                parent.OnPropertyChanged("DisplayedCount");

                return true;
            }

            public void Clear()
            {
                // Detaches every message from the synchronizer first, so dropped messages no
                // longer notify through it; setting Root to null then raises the parent's display
                // notifications.
                GetNodes().ToList().ForEach(node => node.Synchronizer = NullSynchronizer.Instance);
                Last = null;
                Root = null;
                Listing.Clear();
            }

            /// <summary>
            /// Lazy walk along Next starting at Root; callers copy it to a list before acting on
            /// it, and WriteReadingsToCsv does this under the lock.
            /// </summary>
            public IEnumerable<MobileMessageViewModel> GetNodes()
            {
                MobileMessageViewModel node = Root;
                while (node != null)
                {
                    yield return node;
                    node = node.Next;
                }
            }

            /// <summary>
            /// Called by the parent whenever its Synchronizer property changes.
            /// </summary>
            public void UpdateSynchronizer()
            {
                GetNodes().ToList().ForEach(node => node.Synchronizer = parent.Synchronizer);
            }

            #endregion

            private OrionQuickReadAllPageViewModel parent;
            private MobileMessageViewModel root;
        }

        #endregion

        #region Private fields (Collections)

        private MobileMessageViewModel displayedReading;
        private MobileMessageViewModel displayedUniqueReading;
        private MobileMessageList readings;
        private object readingsLocker;
        private Color toggleCeColor;
        private Color toggleMeColor;
        private MobileMessageList uniqueReadings;
        private Dictionary<uint, MobileMessageViewModel> uniqueSerialNumbers;

        #endregion
    }
}

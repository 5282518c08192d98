/*
 * Lists the transmitters read from a repeater in an owner-drawn list box and keeps the list and
 * its selection in step with the bound model. The model pushes TransmitterList,
 * FrequencyHoppingRead and SelectedTransmitter into the page's properties through bindings. A
 * user's change of selection raises SelectedTransmitterChanged, which lets the OnPropertyChanged
 * binding write SelectedTransmitter back. The refilling flag stops selections made by code from
 * raising that event. RepeaterReadRenderer measures and paints the rows, drawing with objects
 * cached in rendererComponents.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.View
{
    public partial class RepeaterSetupStep2Page : BaseUserControl, IRepeaterSetupStep2Page
    {
        private readonly IMenuItemRenderer renderer = new RepeaterReadRenderer();
        /// <summary>
        /// The renderer gets its drawing objects from this cache by key, and the designer's Dispose
        /// disposes it with the page.
        /// </summary>
        private readonly Cache<string, IDisposable> rendererComponents = new Cache<string, IDisposable>();
        /// <summary>
        /// True while code, rather than the user, changes the list's selection, so
        /// OnSelectedIndexChanged stays quiet.
        /// </summary>
        private bool refilling;

        public RepeaterSetupStep2Page()
        {
            InitializeComponent();
            this.DataBindings.Add(new Binding("TransmitterList", bsDataContext, "TransmitterList", true, DataSourceUpdateMode.Never));
            this.DataBindings.Add(new Binding("FrequencyHopping", bsDataContext, "FrequencyHoppingRead", true, DataSourceUpdateMode.Never));
            this.DataBindings.Add(new Binding("SelectedTransmitter", bsDataContext, "SelectedTransmitter", true, DataSourceUpdateMode.OnPropertyChanged) { DataSourceNullValue = null });
        }

        /// <summary>
        /// The rows of the list, refilled whenever the model announces its list.
        /// </summary>
        public object TransmitterList
        {
            get { return null; }
            set
            {
                // The old selection is kept by item and looked up again among the new rows. If the
                // item is gone, IndexOf gives -1 and nothing is selected.
                var selected = lbList.SelectedItem;
                refilling = true;
                lbList.BeginUpdate();
                lbList.Items.Clear();
                var items = value as IEnumerable;
                if (items != null)
                {
                    foreach (var item in items)
                        lbList.Items.Add(item);
                }
                lbList.SelectedIndex = selected != null ? lbList.Items.IndexOf(selected) : -1;
                lbList.EndUpdate();
                // The count is shown against a fixed 12, so five rows show "5 of 12".
                lblCount.Text = lbList.Items.Count + " of 12";
                refilling = false;
                // The event is raised at most once after a refill, and only when the restored
                // selection differs from the old one, as when the selected item was dropped.
                if (lbList.SelectedItem != selected)
                    OnSelectedTransmitterChanged();
            }
        }

        public bool FrequencyHopping
        {
            get { return lblMode.Text == "Freq.Hopping"; }
            set { lblMode.Text = value ? "Freq.Hopping" : "Narrow Band"; }
        }

        public object SelectedTransmitter
        {
            get { return lbList.SelectedItem; }
            set
            {
                // A selection pushed by the model is flagged, so it does not come back as a user
                // change.
                refilling = true;
                lbList.SelectedIndex = value != null ? lbList.Items.IndexOf(value) : -1;
                refilling = false;
            }
        }

        public event EventHandler SelectedTransmitterChanged;

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!refilling)
                OnSelectedTransmitterChanged();
        }

        private void OnSelectedTransmitterChanged()
        {
            var handler = SelectedTransmitterChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void OnMeasureItem(object sender, MeasureItemEventArgs e)
        {
            e.ItemHeight = renderer.ComputeItemHeight(e.Graphics, lbList.ClientSize, lbList.Items[e.Index]);
        }

        private void OnDrawItem(object sender, DrawItemEventArgs e)
        {
            // Out-of-range indexes, such as -1, draw nothing, not even the background.
            if (e.Index < 0 || e.Index >= lbList.Items.Count)
                return;
            e.DrawBackground();
            // The item is measured again right before Render, so any layout the renderer keeps
            // from measuring belongs to this item.
            renderer.ComputeItemHeight(e.Graphics, lbList.ClientSize, lbList.Items[e.Index]);
            renderer.Render(e.Graphics, rendererComponents, lbList.Items[e.Index], (e.State & DrawItemState.Selected) != 0, e.Bounds.Width, e.Bounds.Top);
        }

        public object DataContext
        {
            set { bsDataContext.DataSource = value; }
        }

        public event EventHandler AddTransmitter
        {
            add { btnAdd.Click += value; }
            remove { btnAdd.Click -= value; }
        }

        public event EventHandler ClearList
        {
            add { btnClear.Click += value; }
            remove { btnClear.Click -= value; }
        }

        public event EventHandler EditList
        {
            add { btnEdit.Click += value; }
            remove { btnEdit.Click -= value; }
        }

        public event EventHandler Listen
        {
            add { btnListen.Click += value; }
            remove { btnListen.Click -= value; }
        }

        public event EventHandler DeleteEntry
        {
            add { btnDelete.Click += value; }
            remove { btnDelete.Click -= value; }
        }
    }
}

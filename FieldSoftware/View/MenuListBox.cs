/*
 * Wraps an owner-drawn ListBox and fills it from DataSource, or from the DataMember property of
 * it, reading the rows again whenever a hooked change event fires. The highlighted row is kept in
 * selectedIndex apart from the inner list, so that clearing and refilling the list does not lose
 * it; the refilling flag keeps the list's own SelectedIndexChanged from overwriting that field
 * while the control sets it. Every event subscription made in Rebind is stored as an undo action
 * in unhooks and run on the next Rebind and on Dispose. Drawing goes to DefaultItemRenderer, which
 * receives the shared components cache, or else falls back to plain text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Collections;

namespace CalvaVo.FieldSoftware.View
{
    /// <summary>
    /// A list whose rows are the items of DataSource, or of its DataMember property (a
    /// BindingSource stands for the object it holds). DefaultItemRenderer draws each row at the
    /// height it asks for; without one a row is its text in ItemFont. The rows are read again when
    /// the list or the object holding it announces a change, and on UpdateCachedRendering.
    /// A tap or Enter chooses the highlighted row (SelectedIndex): ItemSelected; with MultiSelect it
    /// toggles the row in Selections, which holds at most MaxSelections rows, and raises
    /// ItemSelected or ItemDeselected. A double tap is also the list's own DoubleClick.
    /// </summary>
    public partial class MenuListBox : UserControl
    {
        /// <summary>
        /// OwnerDrawVariable makes the list raise MeasureItem for each row, so rows may differ in
        /// height; without IntegralHeight the list fills the control instead of snapping to whole
        /// rows.
        /// </summary>
        private readonly ListBox list = new ListBox { Dock = DockStyle.Fill, DrawMode = DrawMode.OwnerDrawVariable, IntegralHeight = false, BorderStyle = BorderStyle.None };
        /// <summary>
        /// Passed to the renderer on every Render call and disposed together with the control.
        /// </summary>
        private readonly Cache<string, IDisposable> components = new Cache<string, IDisposable>();
        /// <summary>
        /// Holds row positions, not items; Refill leaves it untouched, so after the rows change it
        /// still names the same positions.
        /// </summary>
        private readonly List<int> selections = new List<int>();
        private readonly List<Action> unhooks = new List<Action>();
        private object dataSource;
        private string dataMember;
        private int selectedIndex = -1;
        /// <summary>
        /// True while the control itself moves list.SelectedIndex. Without it, Items.Clear in
        /// Refill would set selectedIndex to -1 and the row to restore would be lost.
        /// </summary>
        private bool refilling;

        public MenuListBox()
        {
            MaxSelections = int.MaxValue;
            ScrollBarWidth = SystemInformation.VerticalScrollBarWidth;
            Controls.Add(list);
            list.MeasureItem += OnMeasureItem;
            list.DrawItem += OnDrawItem;
            list.SelectedIndexChanged += (sender, e) =>
            {
                if (!refilling)
                    selectedIndex = list.SelectedIndex;
            };
            list.MouseUp += (sender, e) =>
            {
                // A tap below the last row gives -1 and chooses nothing. Otherwise the tap has
                // already moved list.SelectedIndex, which ChooseItem reads.
                if (list.IndexFromPoint(e.Location) >= 0)
                    ChooseItem();
            };
            list.KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                    ChooseItem();
            };
            list.DoubleClick += (sender, e) => OnDoubleClick(e);
        }

        public event EventHandler<EventArgs<int>> ItemSelected;
        public event EventHandler<EventArgs<int>> ItemDeselected;

        public IMenuItemRenderer DefaultItemRenderer { get; set; }
        public bool MultiSelect { get; set; }
        public int MaxSelections { get; set; }

        /// <summary>
        /// The width at the right that the item renderers leave to the scroll bar.
        /// </summary>
        public int ScrollBarWidth { get; set; }

        public System.Drawing.Font ItemFont
        {
            get { return list.Font; }
            set { list.Font = value; }
        }

        /// <summary>
        /// The indexes of the chosen rows (MultiSelect); the owner may change it, then calls
        /// UpdateCachedRendering.
        /// </summary>
        public IList<int> Selections
        {
            get { return selections; }
        }

        /// <summary>
        /// The highlighted row, -1 for none; kept when the rows are read again.
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                InvokeIfRequired(ShowSelectedIndex);
            }
        }

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                InvokeIfRequired(Rebind);
            }
        }

        public string DataMember
        {
            get { return dataMember; }
            set
            {
                dataMember = value;
                InvokeIfRequired(Rebind);
            }
        }

        /// <summary>
        /// Reports the inner list, because that is the control that holds the keyboard focus.
        /// </summary>
        public override bool Focused
        {
            get { return list.Focused; }
        }

        public new bool Focus()
        {
            return list.Focus();
        }

        /// <summary>
        /// Reads the rows again and draws them anew, measured again.
        /// </summary>
        public void UpdateCachedRendering()
        {
            InvokeIfRequired(Refill);
        }

        private void InvokeIfRequired(Action action)
        {
            // BeginInvoke needs a window handle, so before the handle exists the action runs at
            // once on the calling thread. After that, a call from another thread returns before
            // the action has run.
            if (IsHandleCreated && InvokeRequired)
                BeginInvoke(action);
            else
                action();
        }

        private void Rebind()
        {
            // Old subscriptions are removed first, so repeated Rebind calls do not stack handlers
            // on the same source.
            foreach (var unhook in unhooks)
                unhook();
            unhooks.Clear();
            var source = dataSource as BindingSource;
            if (source != null)
            {
                ListChangedEventHandler changed = (sender, e) => UpdateCachedRendering();
                // When the BindingSource is pointed at another object, the hooks must be made
                // again on the new holder.
                EventHandler sourceChanged = (sender, e) => InvokeIfRequired(Rebind);
                source.ListChanged += changed;
                source.DataSourceChanged += sourceChanged;
                unhooks.Add(() => source.ListChanged -= changed);
                unhooks.Add(() => source.DataSourceChanged -= sourceChanged);
            }
            var holder = source != null ? source.DataSource : dataSource;
            var notifying = holder as INotifyPropertyChanged;
            // Hooked only with a DataMember, because then the rows come from a property of the
            // holder, and that property's value may be replaced.
            if (notifying != null && !string.IsNullOrEmpty(dataMember))
            {
                PropertyChangedEventHandler changed = (sender, e) => UpdateCachedRendering();
                notifying.PropertyChanged += changed;
                unhooks.Add(() => notifying.PropertyChanged -= changed);
            }
            var bindingList = Items() as IBindingList;
            // Without a DataMember, Items() returns the BindingSource itself, which is already
            // hooked above; hooking it twice would refill twice per change.
            if (bindingList != null && bindingList != source)
            {
                ListChangedEventHandler changed = (sender, e) => UpdateCachedRendering();
                bindingList.ListChanged += changed;
                unhooks.Add(() => bindingList.ListChanged -= changed);
            }
            Refill();
        }

        /// <summary>
        /// Example: a DataSource with a property "Orders" and DataMember "Orders" gives that
        /// property's value. An unknown member gives null and so no rows. An IListSource is
        /// replaced by the list it returns.
        /// </summary>
        private IEnumerable Items()
        {
            var source = dataSource;
            if (!string.IsNullOrEmpty(dataMember))
            {
                var bindingSource = source as BindingSource;
                var holder = bindingSource != null ? bindingSource.DataSource : source;
                var property = holder == null ? null : TypeDescriptor.GetProperties(holder)[dataMember];
                source = property == null ? null : property.GetValue(holder);
            }
            var listSource = source as IListSource;
            if (listSource != null)
                source = listSource.GetList();
            return source as IEnumerable ?? new object[0];
        }

        private void Refill()
        {
            // Null items are dropped, so row indexes, SelectedIndex and Selections count only the
            // non-null items.
            var items = Items().Cast<object>().Where(item => item != null).ToArray();
            refilling = true;
            list.BeginUpdate();
            // The scroll position is restored only if that row still exists. For example, with
            // TopIndex 12 and only 10 new rows, the list keeps the position it chose itself.
            var top = list.TopIndex;
            list.Items.Clear();
            list.Items.AddRange(items);
            ShowSelectedIndex();
            if (top < items.Length)
                list.TopIndex = top;
            list.EndUpdate();
            refilling = false;
            // Mono's ListBox keeps the height it measured for a row until it is refreshed.
            list.Refresh();
        }

        private void ShowSelectedIndex()
        {
            // Saved and restored rather than cleared, so that a call from inside Refill leaves the
            // flag set.
            var wasRefilling = refilling;
            refilling = true;
            // An index out of range shows no highlight, but selectedIndex keeps its value. With
            // selectedIndex 5 and 3 rows, nothing is highlighted; once a refill brings 6 or more
            // rows, row 5 is highlighted again.
            list.SelectedIndex = selectedIndex >= 0 && selectedIndex < list.Items.Count ? selectedIndex : -1;
            refilling = wasRefilling;
        }

        private void ChooseItem()
        {
            var index = list.SelectedIndex;
            if (index < 0)
                return;
            // With MultiSelect each choice toggles the row. With MaxSelections 2 and Selections
            // {1, 4}, choosing 4 removes it and raises ItemDeselected, while choosing 7 does
            // nothing and raises no event.
            if (!MultiSelect)
                Raise(ItemSelected, index);
            else if (selections.Remove(index))
                Raise(ItemDeselected, index);
            else if (selections.Count < MaxSelections)
            {
                selections.Add(index);
                Raise(ItemSelected, index);
            }
            // Repaints so that the chosen-row marks follow the change.
            list.Invalidate();
        }

        private void Raise(EventHandler<EventArgs<int>> handler, int index)
        {
            if (handler != null)
                handler(this, new EventArgs<int>(index));
        }

        private void OnMeasureItem(object sender, MeasureItemEventArgs e)
        {
            var item = list.Items[e.Index];
            // Without a renderer, a row is its text height plus 6 pixels of padding.
            e.ItemHeight = DefaultItemRenderer != null
                ? DefaultItemRenderer.ComputeItemHeight(e.Graphics, list.ClientSize, item)
                : TextRenderer.MeasureText(item.ToString(), list.Font).Height + 6;
        }

        private void OnDrawItem(object sender, DrawItemEventArgs e)
        {
            // DrawItem may arrive with an index outside the items, for example -1 for an empty
            // list.
            if (e.Index < 0 || e.Index >= list.Items.Count)
                return;
            var item = list.Items[e.Index];
            var selected = MultiSelect ? selections.Contains(e.Index) : e.Index == list.SelectedIndex;
            // The clip is narrowed to the row so that a renderer cannot paint over neighbouring
            // rows; Restore widens it again for the next row.
            var state = e.Graphics.Save();
            e.Graphics.IntersectClip(e.Bounds);
            using (var background = new System.Drawing.SolidBrush(list.BackColor))
                e.Graphics.FillRectangle(background, e.Bounds);
            if (DefaultItemRenderer != null)
            {
                // Renderers keep what they measured for the next Render, so the row is measured first.
                DefaultItemRenderer.ComputeItemHeight(e.Graphics, list.ClientSize, item);
                // The row's top edge is handed over as the vertical offset, because the renderer
                // draws on the whole list's surface.
                DefaultItemRenderer.Render(e.Graphics, components, item, selected, e.Bounds.Width, e.Bounds.Top);
            }
            else
            {
                if (selected)
                    e.Graphics.FillRectangle(System.Drawing.SystemBrushes.Highlight, e.Bounds);
                TextRenderer.DrawText(e.Graphics, item.ToString(), list.Font, e.Bounds, selected ? System.Drawing.SystemColors.HighlightText : list.ForeColor, TextFormatFlags.VerticalCenter);
            }
            // In MultiSelect the highlight shows Selections, so the cursor row gets a focus
            // rectangle instead.
            if (MultiSelect && e.Index == list.SelectedIndex && list.Focused)
                ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds);
            e.Graphics.Restore(state);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes the handlers from the sources so they stop calling into a disposed
                // control.
                foreach (var unhook in unhooks)
                    unhook();
                unhooks.Clear();
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

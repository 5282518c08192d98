/*
 * Shows menu entries as a two-line owner-drawn list and reports which one the user picks. Setting
 * MenuDataSource keeps the given list for drawing and copies its entries into the ListBox on the
 * view's thread. OnDrawItem then paints each row from the kept list, greying entries whose
 * ActionEnabled is false. A double-click or Enter raises ItemSelected with the selected row's
 * index, which is also the entry's index in the given list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Shell.Model;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.Shell.Model
{
    /// <summary>
    /// A menu entry with a title and a description; its action runs when it is chosen.
    /// </summary>
    public partial class DetailedMenuModel : SynchronizedBaseEntity
    {
        private string title;
        private string description;
        private bool actionEnabled = true;

        public DetailedMenuModel(Action action, string title, string description)
            : this(action, title, description, true)
        {
        }

        /// <summary>
        /// Fields are set directly, not through Set, so building an entry announces no property
        /// change.
        /// </summary>
        public DetailedMenuModel(Action action, string title, string description, bool actionEnabled)
        {
            Action = action;
            this.title = title;
            this.description = description;
            this.actionEnabled = actionEnabled;
        }

        public Action Action { get; set; }

        public string Title
        {
            get { return title; }
            set { Set(ref title, value); }
        }

        public string Description
        {
            get { return description; }
            set { Set(ref description, value); }
        }

        public bool ActionEnabled
        {
            get { return actionEnabled; }
            set { Set(ref actionEnabled, value); }
        }

        public override string ToString()
        {
            return Title;
        }
    }
}

namespace CalvaVo.FieldSoftware.Shell.View
{
    public interface IMenuSelectionPage : IChildView
    {
        /// <summary>
        /// Carries a row index, not the entry, and is raised for greyed entries too, because
        /// ActionEnabled only changes how a row is drawn.
        /// </summary>
        event EventHandler<EventArgs<int>> ItemSelected;
        IList<DetailedMenuModel> MenuDataSource { set; }
        int SelectedMenuIndex { get; }
        void Invalidate();
    }

    /// <summary>
    /// A list of menu entries, each drawn as its title over its description.
    /// </summary>
    public class MenuSelectionPage : BaseUserControl, IMenuSelectionPage
    {
        /// <summary>
        /// Rows are 40 pixels high, enough for two text lines; with IntegralHeight off, the docked
        /// list fills the page instead of shrinking to whole rows.
        /// </summary>
        private readonly ListBox list = new ListBox { Dock = DockStyle.Fill, DrawMode = DrawMode.OwnerDrawFixed, ItemHeight = 40, IntegralHeight = false };
        private readonly Font descriptionFont = new Font(FontFamily.GenericSansSerif, 8);
        private IList<DetailedMenuModel> items = new List<DetailedMenuModel>();

        public MenuSelectionPage()
        {
            Controls.Add(list);
            list.DrawItem += OnDrawItem;
            list.DoubleClick += (sender, e) => OnItemSelected();
            list.KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                    OnItemSelected();
            };
        }

        public event EventHandler<EventArgs<int>> ItemSelected;

        public IList<DetailedMenuModel> MenuDataSource
        {
            set
            {
                // Kept before the fill, so rows drawn afterwards read the new entries; the first
                // entry is selected so Enter works at once.
                items = value;
                InvokeIfRequired(() =>
                {
                    list.Items.Clear();
                    foreach (var item in value)
                        list.Items.Add(item);
                    if (list.Items.Count > 0)
                        list.SelectedIndex = 0;
                });
            }
        }

        public int SelectedMenuIndex
        {
            get
            {
                var index = -1;
                // Stays -1 when nothing is selected, or when the page is disposed and the call
                // comes from another thread, since UiThread then drops the action.
                InvokeIfRequired(() => index = list.SelectedIndex);
                return index;
            }
        }

        public new void Invalidate()
        {
            // Rows read their entries at paint time, so a changed title or ActionEnabled shows
            // after this call.
            InvokeIfRequired(() => list.Invalidate());
        }

        public override void Add(System.Collections.IList controls)
        {
            base.Add(controls);
            // Focus comes after placement, so Enter and the arrow keys go to the list as soon as
            // the page appears.
            list.Focus();
        }

        private void OnItemSelected()
        {
            var handler = ItemSelected;
            if (handler != null && list.SelectedIndex >= 0)
                handler(this, new EventArgs<int>(list.SelectedIndex));
        }

        private void OnDrawItem(object sender, DrawItemEventArgs e)
        {
            // Passes over the index -1 that the ListBox can draw with, and any row outside the
            // kept list.
            if (e.Index < 0 || e.Index >= items.Count)
                return;
            var item = items[e.Index];
            e.DrawBackground();
            var color = item.ActionEnabled ? e.ForeColor : SystemColors.GrayText;
            using (var brush = new SolidBrush(color))
            {
                // Row 2, for example, spans y 80 to 120, so its title is drawn at y 83 and its
                // description, in the 8-point font, at y 101.
                e.Graphics.DrawString(item.Title, e.Font, brush, e.Bounds.Left + 4, e.Bounds.Top + 3);
                e.Graphics.DrawString(item.Description ?? string.Empty, descriptionFont, brush, e.Bounds.Left + 4, e.Bounds.Top + 21);
            }
            e.DrawFocusRectangle();
        }
    }
}

/*
 * Shows search criteria in a modal form, one SearchCriteriaControl per row. The rows list and the
 * panel's child order are kept in step, so each row's place in the list is the index the presenter
 * uses. A row's events are raised with that index, and the index is looked up when the event
 * fires, not when the row was added. AddCriteria and DeleteCriteria change both the list and the
 * panel inside InvokeIfRequired. The form's own buttons forward their Click events directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    /// <summary>
    /// Up to three criteria rows (SearchCriteriaControl), the saved search and the result view
    /// chosen, and the form's actions; each row's events are raised with the row's index.
    /// </summary>
    public class SearchCriteriaForm : BaseForm, ISearchCriteriaForm
    {
        private readonly BindingSource bsDataContext = new BindingSource();
        private readonly FlowLayoutPanel criteriaPanel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
        /// <summary>
        /// Invariant: rows[i] is the row shown i-th in criteriaPanel; AddCriteria and
        /// DeleteCriteria change both together.
        /// </summary>
        private readonly List<SearchCriteriaControl> rows = new List<SearchCriteriaControl>();
        private readonly Button btnSelectSearch = new Button { Dock = DockStyle.Top, Height = 28 };
        private readonly Button btnSelectView = new Button { Dock = DockStyle.Top, Height = 28 };
        private readonly Button btnAdd = new Button { Width = 70 };
        private readonly Button btnReset = new Button { Width = 70 };
        private readonly Button btnSave = new Button { Width = 70 };
        private readonly Button btnSearch = new Button { Width = 70 };
        private readonly Button btnClose = new Button { Width = 70 };
        /// <summary>
        /// Backing delegates for the four indexed events, raised through Raise with a row's current
        /// index.
        /// </summary>
        private EventHandler<EventArgs<int>> delete, expandSearchBy, expandSelection, valueTextChanged;

        public SearchCriteriaForm()
        {
            Text = Resources.Search;
            ClientSize = new Size(320, 372);
            StartPosition = FormStartPosition.CenterScreen;
            bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.RouteReading.Model.SearchCriteriaFormViewModel);
            btnAdd.Text = Resources.Add_Additional_Display_Field;
            btnReset.Text = Resources.Reset;
            btnSave.Text = Resources.Save;
            btnSearch.Text = Resources.Search;
            btnClose.Text = Resources.Close;
            btnSelectSearch.DataBindings.Add(new Binding("Text", bsDataContext, "SelectedSearch", true, DataSourceUpdateMode.Never));
            btnSelectSearch.DataBindings.Add(new Binding("Visible", bsDataContext, "SelectSearchVisible", true, DataSourceUpdateMode.Never));
            btnSelectView.DataBindings.Add(new Binding("Text", bsDataContext, "SelectedDisplayText", true, DataSourceUpdateMode.Never));
            btnAdd.DataBindings.Add(new Binding("Enabled", bsDataContext, "AddEnabled", true, DataSourceUpdateMode.Never));
            btnClose.Click += (sender, e) => Close();
            // Bottom keys are added last so they dock first. btnSelectSearch is added after
            // btnSelectView, so it sits above it at the top, and the criteria panel fills the
            // rest.
            var keys = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 64 };
            keys.Controls.AddRange(new Control[] { btnSearch, btnAdd, btnReset, btnSave, btnClose });
            Controls.Add(criteriaPanel);
            Controls.Add(btnSelectView);
            Controls.Add(btnSelectSearch);
            Controls.Add(keys);
        }

        public object DataContext
        {
            set { InvokeIfRequired(() => bsDataContext.DataSource = value); }
        }

        public void Display()
        {
            ShowDialog();
        }

        public new void Close()
        {
            InvokeIfRequired(base.Close);
        }

        public void AddCriteria(object viewModel, int index)
        {
            InvokeIfRequired(() =>
            {
                // Declared before it is assigned so the lambdas below can capture the variable
                // that will hold the row itself.
                SearchCriteriaControl row = null;
                // The first two callbacks move focus to the next or previous row by its current
                // place; the third does nothing.
                row = new SearchCriteriaControl(() => Focus(rows.IndexOf(row) + 1), () => Focus(rows.IndexOf(row) - 1), control => { });
                row.DataContext = viewModel;
                // An index past the end appends: with 2 rows, an index of 5 inserts at 2. A
                // negative index makes Insert throw.
                rows.Insert(Math.Min(index, rows.Count), row);
                // Placed before its events are told: the text its binding puts in the box is no
                // value typed (the presenter may add the row to its model only afterwards).
                criteriaPanel.Controls.Add(row);
                // Controls.Add put the row last, so it is moved to its list position. For example,
                // rows [A,B] with C inserted at 1 gives [A,C,B], and SetChildIndex(C,1) makes the
                // panel show A, C, B.
                criteriaPanel.Controls.SetChildIndex(row, rows.IndexOf(row));
                // IndexOf runs when the event fires, so after row 0 is deleted the former row 1
                // reports index 0.
                row.Delete += (sender, e) => Raise(delete, rows.IndexOf(row));
                row.ExpandSearchBy += (sender, e) => Raise(expandSearchBy, rows.IndexOf(row));
                row.ExpandSelection += (sender, e) => Raise(expandSelection, rows.IndexOf(row));
                row.ValueTextChanged += (sender, e) => Raise(valueTextChanged, rows.IndexOf(row));
            });
        }

        public void DeleteCriteria(int index)
        {
            InvokeIfRequired(() =>
            {
                // The index must be valid; an index out of range throws before anything is
                // removed.
                var row = rows[index];
                rows.RemoveAt(index);
                criteriaPanel.Controls.Remove(row);
                // The row is taken out of the panel before it is disposed, which frees it and its
                // controls.
                row.Dispose();
            });
        }

        /// <summary>
        /// An out-of-range index is ignored, so "previous" on the first row and "next" on the last
        /// row do nothing.
        /// </summary>
        private void Focus(int index)
        {
            if (index >= 0 && index < rows.Count)
                rows[index].Focus();
        }

        private void Raise(EventHandler<EventArgs<int>> handler, int index)
        {
            // Skips the call when nothing subscribed to that event.
            if (handler != null)
                handler(this, new EventArgs<int>(index));
        }

        public event EventHandler Add { add { btnAdd.Click += value; } remove { btnAdd.Click -= value; } }
        public event EventHandler Reset { add { btnReset.Click += value; } remove { btnReset.Click -= value; } }
        public event EventHandler Save { add { btnSave.Click += value; } remove { btnSave.Click -= value; } }
        public event EventHandler Search { add { btnSearch.Click += value; } remove { btnSearch.Click -= value; } }
        public event EventHandler SelectSearch { add { btnSelectSearch.Click += value; } remove { btnSelectSearch.Click -= value; } }
        public event EventHandler SelectView { add { btnSelectView.Click += value; } remove { btnSelectView.Click -= value; } }
        public event EventHandler<EventArgs<int>> Delete { add { delete += value; } remove { delete -= value; } }
        public event EventHandler<EventArgs<int>> ExpandSearchBy { add { expandSearchBy += value; } remove { expandSearchBy -= value; } }
        public event EventHandler<EventArgs<int>> ExpandSelection { add { expandSelection += value; } remove { expandSelection -= value; } }
        public event EventHandler<EventArgs<int>> ValueTextChanged { add { valueTextChanged += value; } remove { valueTextChanged -= value; } }
    }
}

/*
 * Lists transfer files in a multi-select MenuListBox drawn by TransferFilesMenuRenderer, with the
 * Select All and Archived buttons and a count label alongside. The list reads its rows from
 * bsDataContext, so setting DataContext refills it. The Up and Down handlers let focus leave the
 * list at either end and come back in. The buttons, selection changes and the selected indices are
 * passed straight to the page's consumers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.View;
using Resources = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources;
 

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public partial class TansferProfilesPage : BaseUserControl, ITransferProfilesPage
    {
        public TansferProfilesPage()
        {
            InitializeComponent();
            transferFileListView.DefaultItemRenderer = new TransferFilesMenuRenderer();
            // Starts with no row highlighted; the list is then bound to the binding source, not to
            // the raw data context.
            transferFileListView.SelectedIndex = -1;
            transferFileListView.DataSource = bsDataContext;

            // Both handlers run on KeyDown and return true only when they moved focus themselves.
            AddKeyHandler(KeyHandlerType.KeyDown, HandleUpKey, '&');
            AddKeyHandler(KeyHandlerType.KeyDown, HandleDownKey, '(');
        }

        private bool HandleDownKey()
        {
            bool result = false;
            // Down on the last row leaves the list for btnArchived; for example, with 3 rows,
            // index 2 moves focus there. Down from btnSelectAll enters the list at row 0. With an
            // empty list, Count - 1 is -1, which matches an unselected list.
            if (transferFileListView.Focused && transferFileListView.SelectedIndex == bsDataContext.Count - 1)
            {
                btnArchived.Focus();
                result = true;
            }
            else if (btnSelectAll.Focused)
            {
                transferFileListView.Focus();
                transferFileListView.SelectedIndex = 0;
                result = true;
            }
            return result;
        }

        private bool HandleUpKey()
        {
            bool result = false;
            // Up on row 0 goes to btnSelectAll. From btnArchived it enters at the last row only
            // when rows exist, because otherwise Count - 1 would be -1.
            if (transferFileListView.Focused && transferFileListView.SelectedIndex == 0)
            {
                btnSelectAll.Focus();
                result = true;
            }
            else if (btnArchived.Focused && bsDataContext.Count != 0)
            {
                transferFileListView.Focus();
                transferFileListView.SelectedIndex = bsDataContext.Count - 1;
                result = true;
            }

            return result;
        }

        public object DataContext
        {
            set { bsDataContext.DataSource = value; }
        }

        public string ShowArchiveText
        {
            get { return btnArchived.Text; }
            // Both setters also force the button text colour to black.
            set { btnArchived.Text = value; btnArchived.ForeColor = Color.Black; }
        }
        public string NumberOfSelectedItem
        {
            get { return lblNumber.Text; }
            set { lblNumber.Text = value; }
        }

        public bool EnableSelectAll
        {
            get { return btnSelectAll.Enabled; }
            set { btnSelectAll.Enabled = value; btnSelectAll.ForeColor = Color.Black; }
        }

        void ITransferProfilesPage.Invalidate()
        {
            // Explicit interface member: it refreshes the list's cached item drawings rather than
            // calling Control.Invalidate.
            transferFileListView.UpdateCachedRendering();
        }

        public event EventHandler<EventArgs<int>> ItemDeselected
        {
            add { transferFileListView.ItemDeselected += value; }
            remove { transferFileListView.ItemDeselected -= value; }
        }

        public event EventHandler ShowArchived
        {
            add { btnArchived.Click += value; }
            remove { btnArchived.Click -= value; }
        }

        public event EventHandler SelectAll
        {
            add { btnSelectAll.Click += value; }
            remove { btnSelectAll.Click -= value; }
        }

        public IList<int> SelectedFiles
        {
            // Returns the list's own Selections collection of row indices.
            get { return transferFileListView.Selections; }
        }

        public event EventHandler<EventArgs<int>> ItemSelected
        {
            add { transferFileListView.ItemSelected += value; }
            remove { transferFileListView.ItemSelected -= value; }
        }

        public override void Add(System.Collections.IList controls)
        {
            base.Add(controls);
            transferFileListView.Focus();
        }
    }
}

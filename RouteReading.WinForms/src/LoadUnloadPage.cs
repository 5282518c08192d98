/*
 * Lists transfer summaries in a MenuListBox drawn by TransferSummaryMenuRenderer, and passes item
 * selections on as its own ItemSelected event through the inherited Events list. The data source
 * and selected index are write-only. Both setters go through InvokeIfRequired, so a presenter may
 * set them from any thread. Invalidate repaints the cached item drawings after the data changes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.Collections;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    using CalvaVo.FieldSoftware.Model;

    public class LoadUnloadPage : BaseUserControl, ILoadUnloadPage
    {
        #region Private fields

        private const string itemSelectedEventKey = "LoadUnloadPage.ItemSelected";

        #endregion

        #region Control Declarations

        private System.ComponentModel.IContainer components;
        private MenuListBox transferSummaryMenuList;
        #endregion
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoadUnloadPage));
            this.transferSummaryMenuList = new MenuListBox();
            this.SuspendLayout();
            // 
            // transferSummaryMenuList
            // 
            resources.ApplyResources(this.transferSummaryMenuList, "transferSummaryMenuList");
            this.transferSummaryMenuList.ItemFont = new System.Drawing.Font("Tahoma", 18F, System.Drawing.FontStyle.Regular);
            this.transferSummaryMenuList.Name = "transferSummaryMenuList";
            // 
            // LoadUnloadPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.transferSummaryMenuList);
            this.Name = "LoadUnloadPage";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }
        #endregion

        #region Construction

        public LoadUnloadPage()
        {
            InitializeComponent();
            transferSummaryMenuList.ItemSelected += OnMenuListItemSelected;
            transferSummaryMenuList.DefaultItemRenderer = new TransferSummaryMenuRenderer();
        }

        #endregion
        #region Methods

        /// <summary>
        /// Passes on the list box as sender, not this page, along with the selected index.
        /// </summary>
        private void OnMenuListItemSelected(object sender, EventArgs<int> e)
        {
            Events.CallThreadedEvent(itemSelectedEventKey, sender, e);
        }

        #endregion
        #region Properties

        public object TransferSummaryDataSource
        {
            set { InvokeIfRequired(() => transferSummaryMenuList.DataSource = value); }
        }

        public int SelectedIndex
        {
            set { InvokeIfRequired(() => transferSummaryMenuList.SelectedIndex = value); }
        }

        #endregion
        #region Implementation of ILoadUnloadPage

        void ILoadUnloadPage.Invalidate()
        {
            transferSummaryMenuList.UpdateCachedRendering();
        }

        #endregion
        #region Implementation of IIndexPage

        public event System.EventHandler<EventArgs<int>> ItemSelected
        {
            add { Events.AddHandler(itemSelectedEventKey, value); }
            remove { Events.RemoveHandler(itemSelectedEventKey, value); }
        }

        #endregion
        #region Overrides of BaseUserControl

        /// <summary>
        /// Focuses the list once the page has been added, so keys go to it straight away.
        /// </summary>
        public override void Add(IList controls)
        {
            base.Add(controls);
            transferSummaryMenuList.Focus();
        }

        #endregion

        public void UpdatedText()
        {
        }
    }
}

using System;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    /// <summary>
    /// Advanced actions on an ORION Cellular V5 (LTE) endpoint over IR: set its clock, and in
    /// engineering mode its register type.
    /// </summary>
    public partial class OrionCellularV5AdvancedIrPage : BaseForm, IOrionCellularV5AdvancedIrPage
    {
        /// <summary>
        /// Keys into the inherited Events list.
        /// </summary>
        private const string setDateKey = "OrionCellularV5AdvancedIrPage.SetDate",
            setRegisterKey = "OrionCellularV5AdvancedIrPage.SetRegister";

        public OrionCellularV5AdvancedIrPage()
        {
            this.InitializeComponent();
            this.batteryTitleBar.DataBindings.Add("Text", this.bsDataContext, "Title", true, DataSourceUpdateMode.Never);
            // The register type starts hidden, so it is shown through the page's own property: Mono
            // leaves the bindings of a hidden (not yet created) control inactive.
            this.DataBindings.Add("RegisterTypeVisible", this.bsDataContext, "RegisterTypeVisible", true, DataSourceUpdateMode.Never);
            // Both choices write back as soon as they change; the model keeps them exclusive.
            this.rbRtr.DataBindings.Add("Checked", this.bsDataContext, "RegisterTypeIsRtr", true, DataSourceUpdateMode.OnPropertyChanged);
            this.rbEncoder.DataBindings.Add("Checked", this.bsDataContext, "RegisterTypeIsEncoder", true, DataSourceUpdateMode.OnPropertyChanged);
        }

        public bool RegisterTypeVisible
        {
            get { return this.pRegisterType.Visible; }
            set { this.InvokeIfRequired(() => this.pRegisterType.Visible = value); }
        }

        private void OnSetDateClick(object sender, EventArgs e)
        {
            // Each IR exchange takes time, so it runs off the UI thread.
            this.Events.CallThreadedEvent(setDateKey, sender, e);
        }

        private void OnSetRegisterClick(object sender, EventArgs e)
        {
            this.Events.CallThreadedEvent(setRegisterKey, sender, e);
        }

        private void OnBackClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        #region IOrionCellularV5AdvancedIrPage Members

        public object DataContext
        {
            set { this.bsDataContext.DataSource = value; }
        }

        /// <summary>
        /// Shows the page until the user goes back.
        /// </summary>
        public void Display()
        {
            this.ShowDialog();
        }

        public event EventHandler SetDate
        {
            add { this.Events.AddHandler(setDateKey, value); }
            remove { this.Events.RemoveHandler(setDateKey, value); }
        }

        public event EventHandler SetRegister
        {
            add { this.Events.AddHandler(setRegisterKey, value); }
            remove { this.Events.RemoveHandler(setRegisterKey, value); }
        }

        #endregion
    }
}

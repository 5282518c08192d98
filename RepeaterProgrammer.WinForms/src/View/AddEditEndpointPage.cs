/*
 * Page for typing an endpoint's serial number. The text box writes SerialNumber back to the bound
 * model on every change. The model's ShowAlreadyInList shows or hides the red warning label. Enter
 * in the box raises Done, and the Use IR button raises UseIR.
 */
using System;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.View
{
    public partial class AddEditEndpointPage : BaseUserControl, IAddEditEndpointPage
    {
        private const string DoneKey = "AddEditEndpointPage.Done";

        public AddEditEndpointPage()
        {
            InitializeComponent();
            // Bound to the page's own property, which forwards the model's flag to the warning
            // label.
            this.DataBindings.Add(new Binding("AlreadyInListVisible", bsDataContext, "ShowAlreadyInList", true, DataSourceUpdateMode.Never));
        }

        private void OnSerialNumberKeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // The key is marked handled, then Done is raised through the inherited Events list
                // under DoneKey, the key the Done accessors register with.
                e.Handled = true;
                Events.CallEvent(DoneKey, sender, e);
            }
        }

        public bool AlreadyInListVisible
        {
            get { return lblAlreadyInList.Visible; }
            set { lblAlreadyInList.Visible = value; }
        }

        public object DataContext
        {
            set { bsDataContext.DataSource = value; }
        }

        public event EventHandler UseIR
        {
            add { btnUseIR.Click += value; }
            remove { btnUseIR.Click -= value; }
        }

        public event EventHandler Done
        {
            add { Events.AddHandler(DoneKey, value); }
            remove { Events.RemoveHandler(DoneKey, value); }
        }

        public void SetFocus()
        {
            InvokeIfRequired(() => txtSerialNumber.Focus());
        }
    }
}

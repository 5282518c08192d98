/*
 * Shows a startup checklist of steps, each as a picture box whose icon reflects a
 * StartupTaskState, and keeps those states in step with a view model through a BindingSource. The
 * constructor binds six public properties of the control to view model properties of the same
 * names, so the view model drives the icons and whether the encoder row is shown. Each state is
 * kept only as the resource file name stored in the picture box's Tag. GetTaskState reads that
 * name back, and SetTaskState writes it through AssignImage.
 */
using CalvaVo;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public partial class OrionCellularStartupPage : BaseUserControl, IOrionCellularStartupPage
    {
        public OrionCellularStartupPage()
        {
            InitializeComponent();

            // Formatting is enabled and updates flow on property change. The view model's property
            // names must match these strings exactly.
            DataBindings.Add(new Binding("CheckingEncoder", bsDataContext, "CheckingEncoder", true, DataSourceUpdateMode.OnPropertyChanged));
            DataBindings.Add(new Binding("CheckingEncoderVisible", bsDataContext, "CheckingEncoderVisible", true, DataSourceUpdateMode.OnPropertyChanged));
            DataBindings.Add(new Binding("StartingModem", bsDataContext, "StartingModem", true, DataSourceUpdateMode.OnPropertyChanged));
            DataBindings.Add(new Binding("Registering", bsDataContext, "Registering", true, DataSourceUpdateMode.OnPropertyChanged));
            DataBindings.Add(new Binding("SendingData", bsDataContext, "SendingData", true, DataSourceUpdateMode.OnPropertyChanged));
            DataBindings.Add(new Binding("RefreshingData", bsDataContext, "RefreshingData", true, DataSourceUpdateMode.OnPropertyChanged));
        }

        public object DataContext
        {
            // Write-only. Replacing the source rebinds all six properties to the new object.
            set { bsDataContext.DataSource = value; }
        }

        public StartupTaskState CheckingEncoder
        {
            get { return GetTaskState(pbEncoderConnectivity); }
            set { SetTaskState(value, pbEncoderConnectivity); }
        }

        public bool CheckingEncoderVisible
        {
            get { return pbEncoderConnectivity.Visible; }
            // Shows or hides the icon and its label together, but the getter reads only the icon.
            set { 
                pbEncoderConnectivity.Visible =  
                lbEncoderConnectivity.Visible = value;
            }
        }


        public StartupTaskState StartingModem
        {
            get { return this.GetTaskState(pbStartingModem); }
            set { SetTaskState(value, pbStartingModem); }
        }

        public StartupTaskState Registering
        {
            get { return GetTaskState(pbRegsitering); }
            set { SetTaskState(value, pbRegsitering); }
        }

        public StartupTaskState SendingData
        {
            get { return GetTaskState(pbSendingData); }
            set { SetTaskState(value, pbSendingData); }
        }

        public StartupTaskState RefreshingData
        {
            get { return GetTaskState(pbRefreshingData); }
            set { SetTaskState(value, pbRefreshingData); }
        }

        private StartupTaskState GetTaskState(PictureBox pb)
        {
            // A null Tag, or any name not listed here, falls through to NotStarted.
            switch (pb.Tag as string)
            {
                case "Hourglass.png":
                    return StartupTaskState.Running;

                case "GenericError.png":
                    return StartupTaskState.Error;

                case "GreenCheck.png":
                    return StartupTaskState.Success;
            }

            return StartupTaskState.NotStarted;
        }

        private void SetTaskState(StartupTaskState state, PictureBox pb)
        {
            // Skips reloading the bitmap when the binding pushes the same state again. For
            // example, setting Running twice leaves the existing hourglass image as it is.
            if (state == GetTaskState(pb))
                return;
            
            switch (state)
            {
                case StartupTaskState.NotStarted:
                    pb.Image = null;
                    break;
                case StartupTaskState.Running:
                    AssignImage("Hourglass.png", pb);
                    break;

                case StartupTaskState.Error:
                    AssignImage("GenericError.png", pb);
                    break;

                case StartupTaskState.Success:
                    AssignImage("GreenCheck.png", pb);
                    break;

                default:
                    pb.Image = null;
                    break;
            }
        }

        private void AssignImage(string resource, PictureBox pb)
        {
            // Tag must hold the exact name that GetTaskState matches. For example,
            // AssignImage("GreenCheck.png", pb) makes GetTaskState(pb) return Success.
            pb.Tag = resource;
            pb.Image = new Bitmap(GlobalResources.GetStream(resource));
        }
    }
}

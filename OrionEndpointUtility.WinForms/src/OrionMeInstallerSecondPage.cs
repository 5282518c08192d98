/*
 * A WinForms page that shows one endpoint from a view model and lets the user edit its reading.
 * DataContext sets the model on bsDataContext, and bsData follows that model's EndpointData
 * member. Labels and the reading control show EndpointData values, and most buttons are enabled by
 * the model's EditEnable flag. Bindings on the page itself push EndpointData flags into the
 * boolean properties below, which show or hide buttons or colour fields coral to mark changed
 * values. The events pass button clicks straight to subscribers, so the page holds no logic of its
 * own for those actions.
 */
using System;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public partial class OrionMeInstallerSecondPage : BaseUserControl, IOrionMeInstallerSecondPage
    {
        public OrionMeInstallerSecondPage()
        {
            InitializeComponent();
            // This must follow InitializeComponent, because bsData and bsDataContext are created
            // there.
            FollowMember(bsData, bsDataContext, "EndpointData");
            // These bindings target the page's own properties, so each flag's value decides
            // visibility or highlighting through the setters below.
            DataBindings.Add("CaptureGpsVisible", bsData, "CaptureGpsVisible", true, DataSourceUpdateMode.OnValidation);
            DataBindings.Add("DriveCircleChanged", bsData, "DriveCircleChanged", true, DataSourceUpdateMode.OnValidation);
            DataBindings.Add("DriveCircleVisible", bsData, "DriveCircleVisible", true, DataSourceUpdateMode.OnValidation);
            DataBindings.Add("ListenForGatewaysVisible", bsData, "ListenForGatewaysVisible", true, DataSourceUpdateMode.OnValidation);
            DataBindings.Add("ReadingChanged", bsData, "ReadingChanged", true, DataSourceUpdateMode.OnValidation);
            DataBindings.Add("SetPropertiesVisible", bsData, "SetPropertiesVisible", true, DataSourceUpdateMode.OnValidation);
            DataBindings.Add("UnitVisible", bsData, "UnitVisible", true, DataSourceUpdateMode.OnValidation);
            // This binds to NetworkInstall on the context rather than EndpointData, and
            // OnPropertyChanged writes each click back at once.
            var checkDataBinding = new Binding("CheckState", bsDataContext, "NetworkInstall", true, DataSourceUpdateMode.OnPropertyChanged);
            checkDataBinding.Format += (sender, e) =>
                {
                    // ?? binds tighter than ?:, so a null or non-bool value becomes false and
                    // shows as Unchecked.
                    e.Value = (e.Value as bool?) ?? false ? CheckState.Checked : CheckState.Unchecked;
                };
            checkDataBinding.Parse += (sender, e) =>
                {
                    // Only Checked gives true, so an Indeterminate state is saved as false.
                    e.Value = ((CheckState) e.Value) == CheckState.Checked;
                };
            cbNetworkInstall.DataBindings.Add(checkDataBinding);
        }                

        public event EventHandler CaptureGPS
        {
            add { btnCaptureGPS.Click += value; }
            remove { btnCaptureGPS.Click -= value; }
        }

        public bool CaptureGpsVisible
        {
            get { return btnCaptureGPS.Visible; }
            set { btnCaptureGPS.Visible = value; }
        }

        public event EventHandler ChangeDriveCircle
        {
            add { btnDriveCircle.Click += value; }
            remove { btnDriveCircle.Click -= value; }
        }

        public bool DriveCircleChanged
        {
            // The changed state is kept only as the label colour: it is true exactly when
            // BackColor is Coral.
            get { return lblDriveCircleValue.BackColor == System.Drawing.Color.Coral; }
            set
            {
                // Comparing first skips recolouring when the value is unchanged.
                if (DriveCircleChanged != value)
                {
                    // The panel is coloured with the label so the whole drive-circle area is
                    // highlighted.
                    pDriveCircle.BackColor = lblDriveCircleValue.BackColor = value ? System.Drawing.Color.Coral : System.Drawing.SystemColors.ControlLight;
                }
            }
        }

        public bool DriveCircleVisible
        {
            get { return btnDriveCircle.Visible; }
            set 
                { 
                    // The button and its value label are always shown or hidden together.
                    InvokeIfRequired(() => {
                        btnDriveCircle.Visible = value;
                        lblDriveCircleValue.Visible = value;
                    });
                }
        }

        public bool ListenForGatewaysVisible
        {
            get { return cbNetworkInstall.Visible; }
            set { cbNetworkInstall.Visible = value; }
        }

        public bool ReadingChanged
        {
            // Like DriveCircleChanged, this state lives only in the reading control's input
            // colour.
            get { return readingInput.InputBackColor == System.Drawing.Color.Coral; }
            set
            {
                if(ReadingChanged != value)
                {
                    readingInput.InputBackColor = value ? System.Drawing.Color.Coral : System.Drawing.SystemColors.ControlLight;
                }
            }
        }

        public bool SetPropertiesVisible
        {
            get { return btnViewStatus.Visible; }
            set { btnViewStatus.Visible = value; }
        }

        public event EventHandler ToggleUnit
        {
            add { btnToggleUnit.Click += value; }
            remove { btnToggleUnit.Click -= value; }
        }

        public bool UnitVisible
        {
            get { return btnToggleUnit.Visible; }
            set { btnToggleUnit.Visible = value; }
        }

        public event EventHandler ViewStatus
        {
            add { btnViewStatus.Click += value; }
            remove { btnViewStatus.Click -= value; }
        }

        public object DataContext
        {
            // This property is write-only. Assigning it swaps the model behind every binding on
            // the page, including bsData, which follows the model's EndpointData.
            set { bsDataContext.DataSource = value; }
        }
    }
}

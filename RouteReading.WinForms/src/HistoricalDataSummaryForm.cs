/*
 * A modal dialog that shows one meter's summary using bindings on a single BindingSource. The
 * caller assigns DataContext and then calls Display, which blocks until the OK menu item closes
 * the form.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.RouteReading.Domain;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    /// <summary>
    /// Formulario utilizado para mostrar al vendedor el resumen
    /// de un medidor.
    /// </summary>
    public class HistoricalDataSummaryForm: BaseForm, IHistoricalDataSummaryForm
    {
        private IContainer components;
        private MainMenu mainMenu1;
        private BindingSource bsDataContext;
        private Label label1;
        private Label label2;
        private Label label11;
        private Label label10;
        private Label label4;
        private Label label6;
        private MenuItem menuItem1;
        private Label lblOldestReading_data;
        private BatteryTitleBar batteryTitleBar;
        private CheckBox chkReverseFlow;
        private CheckBox chkLeak;
        private CheckBox chkTamper;
        private CheckBox checkBox1;
        private Label label3;
        private Label label5;

        protected override void Dispose(bool disposing)
        {
            // bsDataContext is created on components, so disposing components also releases the
            // BindingSource.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HistoricalDataSummaryForm));
            mainMenu1 = new MainMenu();
            menuItem1 = new MenuItem();
            label1 = new Label();
            label2 = new Label();
            label11 = new Label();
            bsDataContext = new BindingSource(components);
            label10 = new Label();
            label4 = new Label();
            label6 = new Label();
            lblOldestReading_data = new Label();
            batteryTitleBar = new BatteryTitleBar();
            chkReverseFlow = new CheckBox();
            chkLeak = new CheckBox();
            chkTamper = new CheckBox();
            checkBox1 = new CheckBox();
            label3 = new Label();
            label5 = new Label();
            ((ISupportInitialize)bsDataContext).BeginInit();
            SuspendLayout();
            // 
            // mainMenu1
            // 
            mainMenu1.MenuItems.Add(menuItem1);
            // 
            // menuItem1
            // 
            resources.ApplyResources(menuItem1, "menuItem1");
            menuItem1.Click += new System.EventHandler(OnCloseClick);
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // label11
            // 
            label11.DataBindings.Add(new Binding("Text", bsDataContext, "Interval", true, DataSourceUpdateMode.Never));
            resources.ApplyResources(label11, "label11");
            label11.Name = "label11";
            // 
            // bsDataContext
            // 
            bsDataContext.DataSource = typeof(HistoricalDataSummaryFormViewModel);
            // 
            // label10
            // 
            label10.DataBindings.Add(new Binding("Text", bsDataContext, "Quantity", true, DataSourceUpdateMode.Never));
            resources.ApplyResources(label10, "label10");
            label10.Name = "label10";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.ForeColor = Color.FromArgb(0, 109, 202);
            label6.Name = "label6";
            // 
            // lblOldestReading_data
            // 
            lblOldestReading_data.DataBindings.Add(new Binding("Text", bsDataContext, "OldestReading", true, DataSourceUpdateMode.Never));
            resources.ApplyResources(lblOldestReading_data, "lblOldestReading_data");
            lblOldestReading_data.Name = "lblOldestReading_data";
            // 
            // batteryTitleBar
            // 
            batteryTitleBar.BackColor = Color.MidnightBlue;
            resources.ApplyResources(batteryTitleBar, "batteryTitleBar");
            batteryTitleBar.ForeColor = Color.White;
            batteryTitleBar.Name = "batteryTitleBar";
            batteryTitleBar.TextAlignment = HorizontalAlignment.Center;
            // 
            // chkReverseFlow
            // 
            chkReverseFlow.AutoCheck = false;
            chkReverseFlow.BackColor = Color.Transparent;
            chkReverseFlow.DataBindings.Add(new Binding("Checked", bsDataContext, "ReverseFlow", true, DataSourceUpdateMode.Never));
            resources.ApplyResources(chkReverseFlow, "chkReverseFlow");
            chkReverseFlow.Name = "chkReverseFlow";
            // 
            // chkLeak
            // 
            chkLeak.AutoCheck = false;
            chkLeak.BackColor = Color.Transparent;
            chkLeak.DataBindings.Add(new Binding("Checked", bsDataContext, "Leak", true, DataSourceUpdateMode.Never));
            resources.ApplyResources(chkLeak, "chkLeak");
            chkLeak.Name = "chkLeak";
            // 
            // chkTamper
            // 
            chkTamper.DataBindings.Add(new Binding("Checked", bsDataContext, "Tamper", true, DataSourceUpdateMode.Never));
            resources.ApplyResources(chkTamper, "chkTamper");
            chkTamper.Name = "chkTamper";
            // 
            // checkBox1
            // 
            checkBox1.AutoCheck = false;
            checkBox1.BackColor = Color.Transparent;
            checkBox1.DataBindings.Add(new Binding("Checked", bsDataContext, "DeviceError", true));
            resources.ApplyResources(checkBox1, "checkBox1");
            checkBox1.Name = "checkBox1";
            // 
            // label3
            // 
            label3.DataBindings.Add(new Binding("Text", bsDataContext, "NewestReading", true, DataSourceUpdateMode.Never));
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // HistoricalDataSummaryForm
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            ControlBox = false;
            Controls.Add(label3);
            Controls.Add(label5);
            Controls.Add(checkBox1);
            Controls.Add(chkReverseFlow);
            Controls.Add(chkLeak);
            Controls.Add(chkTamper);
            Controls.Add(batteryTitleBar);
            Controls.Add(lblOldestReading_data);
            Controls.Add(label1);
            Controls.Add(label2);
            Controls.Add(label11);
            Controls.Add(label10);
            Controls.Add(label4);
            Controls.Add(label6);
            Menu = mainMenu1;
            Name = "HistoricalDataSummaryForm";
            WindowState = FormWindowState.Maximized;
            ((ISupportInitialize)bsDataContext).EndInit();
            ResumeLayout(false);
        }

        public HistoricalDataSummaryForm()
        {
            InitializeComponent();

            // This runs after InitializeComponent, so it replaces the menu text taken from
            // resources.
            menuItem1.Text = Domain.Properties.Resources.Ok;

            // The title binding reads the Title property of whatever object is later assigned to
            // DataContext.
            batteryTitleBar.DataBindings.Add("Text", bsDataContext, "Title", true, DataSourceUpdateMode.Never);
        }

        private void OnCloseClick(object sender, System.EventArgs e)
        {
            Close();
        }

        #region IHistoricalDataSummaryForm Members

        public object DataContext
        {
            set
            {
                // Replacing the designer's type placeholder rebinds every bound control to this
                // object. Assign it before Display so the dialog opens showing its values.
                bsDataContext.DataSource = value;
            }
        }

        public void Display()
        {
            // This blocks until OnCloseClick calls Close.
            ShowDialog();
        }

        #endregion
    }
}

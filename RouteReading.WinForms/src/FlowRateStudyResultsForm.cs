/*
 * Shows the results of a flow-rate study on a read-only modal screen. A BindingSource is typed at
 * design time and given its real object through DataContext. Labels bind to the start and end
 * times and the minimum, maximum and total reads. The form's own Title and NotStartedVisible
 * properties bind to source properties with the same names, and NotStartedVisible switches between
 * a not-started message and the result labels. Display shows the form modally, and the close menu
 * item ends it.
 */
namespace CalvaVo.FieldSoftware.RouteReading.View
{
  using System;
  using CalvaVo.FieldSoftware.View;
  using CalvaVo.FieldSoftware.Reflection.Extensions;
  using System.Windows.Forms;


  public class FlowRateStudyResultsForm : BaseForm, IFlowRateStudyResultsForm
  {
    private System.ComponentModel.IContainer components;
    private MainMenu mainMenu1;
    private BatteryTitleBar batteryTitleBar;
    private MenuItem miClose;
    private BindingSource bsDataContext;
    private Label lblStartDate;
    private Label lblMin;
    private Label lblMax;
    private Label lblStartDateValue;
    private Label lblMinValue;
    private Label lblMaxValue;
    private Label lblTotalValue;
    private Label lblTotal;
    private Label lblEndDateTime;
    private Label lblEndDateTimeValue;
    private Label lblNotStarted;

    /// <summary>
    /// True shows only the not-started label and hides all ten result labels, and false does the
    /// reverse; the getter reads only the not-started label.
    /// </summary>
    public bool NotStartedVisible
    {
      get { return this.lblNotStarted.Visible; }
      set
      {
        this.lblNotStarted.Visible = value;
        this.lblStartDate.Visible = !value;
        this.lblStartDateValue.Visible = !value;
        this.lblEndDateTime.Visible = !value;
        this.lblEndDateTimeValue.Visible = !value;
        this.lblMin.Visible = !value;
        this.lblMinValue.Visible = !value;
        this.lblMax.Visible = !value;
        this.lblMaxValue.Visible = !value;
        this.lblTotal.Visible = !value;
        this.lblTotalValue.Visible = !value;
      }
    }

    public string Title
    {
      get { return this.batteryTitleBar.Text; }
      set { this.batteryTitleBar.Text = value; }
    }

    public FlowRateStudyResultsForm() : base()
    {
      this.InitializeComponent();

      // These bindings target the form itself and must come after InitializeComponent creates
      // bsDataContext; Never means the form never writes these values back.
      this.DataBindings.Add(new Binding("Title", bsDataContext, "Title", true, DataSourceUpdateMode.Never));
      this.DataBindings.Add(new Binding("NotStartedVisible", bsDataContext, "NotStartedVisible", true, DataSourceUpdateMode.Never));
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
      {
        this.components.Dispose();
      }

      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(FlowRateStudyResultsForm));
      this.mainMenu1 = new MainMenu();
      this.miClose = new MenuItem();
      this.batteryTitleBar = new BatteryTitleBar();
      this.lblStartDate = new Label();
      this.lblMin = new Label();
      this.lblMax = new Label();
      this.lblStartDateValue = new Label();
      this.bsDataContext = new BindingSource(this.components);
      this.lblMinValue = new Label();
      this.lblMaxValue = new Label();
      this.lblTotalValue = new Label();
      this.lblTotal = new Label();
      this.lblEndDateTime = new Label();
      this.lblEndDateTimeValue = new Label();
      this.lblNotStarted = new Label();
      ((System.ComponentModel.ISupportInitialize)this.bsDataContext).BeginInit();
      this.SuspendLayout();

      this.mainMenu1.MenuItems.Add(this.miClose);

      resources.ApplyResources(this.miClose, "miClose");
      this.miClose.Click += new EventHandler(this.OnCloseClick);

      resources.ApplyResources(this.batteryTitleBar, "batteryTitleBar");
      this.batteryTitleBar.BackColor = System.Drawing.Color.MidnightBlue;
      this.batteryTitleBar.ForeColor = System.Drawing.Color.White;
      this.batteryTitleBar.Name = "batteryTitleBar";
      this.batteryTitleBar.TextAlignment = HorizontalAlignment.Center;

      resources.ApplyResources(this.lblStartDate, "lblStartDate");
      this.lblStartDate.Name = "lblStartDate";

      resources.ApplyResources(this.lblMin, "lblMin");
      this.lblMin.Name = "lblMin";

      resources.ApplyResources(this.lblMax, "lblMax");
      this.lblMax.Name = "lblMax";

      resources.ApplyResources(this.lblStartDateValue, "lblStartDateValue");
      this.lblStartDateValue.DataBindings.Add(new Binding("Text", this.bsDataContext, "StartTime", true, DataSourceUpdateMode.Never));
      this.lblStartDateValue.Name = "lblStartDateValue";

      this.bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.RouteReading.Model.FlowRateStudyResultsViewModel);

      resources.ApplyResources(this.lblMinValue, "lblMinValue");
      this.lblMinValue.DataBindings.Add(new Binding("Text", this.bsDataContext, "MinimumRead", true, DataSourceUpdateMode.Never));
      this.lblMinValue.Name = "lblMinValue";

      resources.ApplyResources(this.lblMaxValue, "lblMaxValue");
      this.lblMaxValue.DataBindings.Add(new Binding("Text", this.bsDataContext, "MaximumRead", true, DataSourceUpdateMode.Never));
      this.lblMaxValue.Name = "lblMaxValue";

      resources.ApplyResources(this.lblTotalValue, "lblTotalValue");
      this.lblTotalValue.DataBindings.Add(new Binding("Text", this.bsDataContext, "TotalRead", true, DataSourceUpdateMode.Never));
      this.lblTotalValue.Name = "lblTotalValue";

      resources.ApplyResources(this.lblTotal, "lblTotal");
      this.lblTotal.Name = "lblTotal";

      resources.ApplyResources(this.lblEndDateTime, "lblEndDateTime");
      this.lblEndDateTime.Name = "lblEndDateTime";

      resources.ApplyResources(this.lblEndDateTimeValue, "lblEndDateTimeValue");
      this.lblEndDateTimeValue.DataBindings.Add(new Binding("Text", this.bsDataContext, "EndTime", true));
      this.lblEndDateTimeValue.Name = "lblEndDateTimeValue";

      resources.ApplyResources(this.lblNotStarted, "lblNotStarted");
      this.lblNotStarted.Name = "lblNotStarted";

      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = AutoScaleMode.Dpi;
      resources.ApplyResources(this, "$this");
      this.ControlBox = false;
      this.Controls.Add(this.lblNotStarted);
      this.Controls.Add(this.lblEndDateTimeValue);
      this.Controls.Add(this.lblEndDateTime);
      this.Controls.Add(this.lblTotalValue);
      this.Controls.Add(this.lblTotal);
      this.Controls.Add(this.lblMaxValue);
      this.Controls.Add(this.lblMinValue);
      this.Controls.Add(this.lblStartDateValue);
      this.Controls.Add(this.lblStartDate);
      this.Controls.Add(this.lblMin);
      this.Controls.Add(this.lblMax);
      this.Controls.Add(this.batteryTitleBar);
      this.Menu = this.mainMenu1;
      this.MinimizeBox = false;
      this.Name = "FlowRateStudyResultsForm";
      this.WindowState = FormWindowState.Maximized;
      ((System.ComponentModel.ISupportInitialize)this.bsDataContext).EndInit();
      this.ResumeLayout(false);
    }

    private void OnCloseClick(object sender, EventArgs e)
    {
      // Closing a modal form ends the ShowDialog call in Display.
      this.Close();
    }

    #region IFlowRateStudyResults Members

    public object DataContext
    {
      // Replacing the design-time type with the real object refreshes every label and both
      // form-level bindings.
      set { this.bsDataContext.DataSource = value; }
    }

    public void Display()
    {
      this.ShowDialog();
    }

    #endregion
  }
}

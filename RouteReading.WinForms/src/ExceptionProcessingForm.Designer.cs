using System;
using System.Windows.Forms;

using CalvaVo.FieldSoftware.RouteReading.Domain;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.RouteReading;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;


namespace CalvaVo.FieldSoftware.RouteReading.View
{
    partial class ExceptionProcessingForm
    {
      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing)
      {
        if (disposing && (components != null))
        {
          components.Dispose();
        }
        base.Dispose(disposing);
      }

      #region Windows Form Designer generated code

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
          this.components = new System.ComponentModel.Container();
          System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExceptionProcessingForm));
          this.mainMenu1 = new System.Windows.Forms.MainMenu();
          this.miOk = new System.Windows.Forms.MenuItem();
          this.miCancel = new System.Windows.Forms.MenuItem();
          this.batteryTitleBar = new CalvaVo.FieldSoftware.View.BatteryTitleBar();
          this.dataContext = new System.Windows.Forms.BindingSource(this.components);
          this.lblTamperSignalCondition = new System.Windows.Forms.Label();
          this.displayFieldListBox1 = new CalvaVo.FieldSoftware.View.MenuListBox();
          this.pAcceptPreviousRead = new System.Windows.Forms.Panel();
          this.btnAcceptPrevious = new System.Windows.Forms.Button();
          this.lblPreviousRead = new System.Windows.Forms.Label();
          this.lblPreviousGoodReadText = new System.Windows.Forms.Label();
          this.btnSelectTroubleCode = new System.Windows.Forms.Button();
          this.lblTroubleCode = new System.Windows.Forms.Label();
          this.pReadingEntry = new System.Windows.Forms.Panel();
          this.pReadingThresholds = new System.Windows.Forms.Panel();
          this.lblHighValue = new System.Windows.Forms.Label();
          this.lblPreviousValue = new System.Windows.Forms.Label();
          this.lblLowValue = new System.Windows.Forms.Label();
          this.lblLow = new System.Windows.Forms.Label();
          this.lblHigh = new System.Windows.Forms.Label();
          this.lblPrevious = new System.Windows.Forms.Label();
          this.btnLeftToRightEntryToggle = new System.Windows.Forms.Button();
          this.txtReading = new WaterMarkTextBox();
          this.lblReading = new System.Windows.Forms.Label();
          ((System.ComponentModel.ISupportInitialize)(this.dataContext)).BeginInit();
          this.pAcceptPreviousRead.SuspendLayout();
          this.pReadingEntry.SuspendLayout();
          this.pReadingThresholds.SuspendLayout();
          this.SuspendLayout();
          // 
          // mainMenu1
          // 
          this.mainMenu1.MenuItems.Add(this.miOk);
          this.mainMenu1.MenuItems.Add(this.miCancel);
          // 
          // miOk
          // 
          resources.ApplyResources(this.miOk, "miOk");
          this.miOk.Click += new System.EventHandler(this.OnOkClick);
          // 
          // miCancel
          // 
          resources.ApplyResources(this.miCancel, "miCancel");
          this.miCancel.Click += new System.EventHandler(this.OnCancelClick);
          // 
          // batteryTitleBar
          // 
          resources.ApplyResources(this.batteryTitleBar, "batteryTitleBar");
          this.batteryTitleBar.BackColor = System.Drawing.Color.MidnightBlue;
          this.batteryTitleBar.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataContext, "Title", true, System.Windows.Forms.DataSourceUpdateMode.Never));
          this.batteryTitleBar.ForeColor = System.Drawing.Color.White;
          this.batteryTitleBar.Name = "batteryTitleBar";
          this.batteryTitleBar.TextAlignment = System.Windows.Forms.HorizontalAlignment.Center;
          // 
          // dataContext
          // 
          this.dataContext.DataSource = typeof(CalvaVo.FieldSoftware.RouteReading.Model.ExceptionProcessingFormViewModel);
          // 
          // lblTamperSignalCondition
          // 
          resources.ApplyResources(this.lblTamperSignalCondition, "lblTamperSignalCondition");
          this.lblTamperSignalCondition.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataContext, "SignalTamperText", true, System.Windows.Forms.DataSourceUpdateMode.Never));
          this.lblTamperSignalCondition.Name = "lblTamperSignalCondition";
          // 
          // displayFieldListBox1
          // 
          resources.ApplyResources(this.displayFieldListBox1, "displayFieldListBox1");
          this.displayFieldListBox1.ItemFont = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
          this.displayFieldListBox1.Name = "displayFieldListBox1";
          this.displayFieldListBox1.ScrollBarWidth = 25;
          this.displayFieldListBox1.SelectedIndex = 0;
          // 
          // pAcceptPreviousRead
          // 
          resources.ApplyResources(this.pAcceptPreviousRead, "pAcceptPreviousRead");
          this.pAcceptPreviousRead.Controls.Add(this.btnAcceptPrevious);
          this.pAcceptPreviousRead.Controls.Add(this.lblPreviousRead);
          this.pAcceptPreviousRead.Controls.Add(this.lblPreviousGoodReadText);
          this.pAcceptPreviousRead.Name = "pAcceptPreviousRead";
          // 
          // btnAcceptPrevious
          // 
          resources.ApplyResources(this.btnAcceptPrevious, "btnAcceptPrevious");
          this.btnAcceptPrevious.Name = "btnAcceptPrevious";
          // 
          // lblPreviousRead
          // 
          resources.ApplyResources(this.lblPreviousRead, "lblPreviousRead");
          this.lblPreviousRead.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataContext, "PreviousReading", true, System.Windows.Forms.DataSourceUpdateMode.Never));
          this.lblPreviousRead.Name = "lblPreviousRead";
          // 
          // lblPreviousGoodReadText
          // 
          resources.ApplyResources(this.lblPreviousGoodReadText, "lblPreviousGoodReadText");
          this.lblPreviousGoodReadText.Name = "lblPreviousGoodReadText";
          // 
          // btnSelectTroubleCode
          // 
          resources.ApplyResources(this.btnSelectTroubleCode, "btnSelectTroubleCode");
          this.btnSelectTroubleCode.Name = "btnSelectTroubleCode";
          // 
          // lblTroubleCode
          // 
          resources.ApplyResources(this.lblTroubleCode, "lblTroubleCode");
          this.lblTroubleCode.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataContext, "TroubleCode", true, System.Windows.Forms.DataSourceUpdateMode.Never));
          this.lblTroubleCode.Name = "lblTroubleCode";
          // 
          // pReadingEntry
          // 
          resources.ApplyResources(this.pReadingEntry, "pReadingEntry");
          this.pReadingEntry.Controls.Add(this.pReadingThresholds);
          this.pReadingEntry.Controls.Add(this.btnLeftToRightEntryToggle);
          this.pReadingEntry.Controls.Add(this.txtReading);
          this.pReadingEntry.Controls.Add(this.btnSelectTroubleCode);
          this.pReadingEntry.Controls.Add(this.lblTroubleCode);
          this.pReadingEntry.Controls.Add(this.lblReading);
          this.pReadingEntry.Name = "pReadingEntry";
          // 
          // pReadingThresholds
          // 
          resources.ApplyResources(this.pReadingThresholds, "pReadingThresholds");
          this.pReadingThresholds.Controls.Add(this.lblHighValue);
          this.pReadingThresholds.Controls.Add(this.lblPreviousValue);
          this.pReadingThresholds.Controls.Add(this.lblLowValue);
          this.pReadingThresholds.Controls.Add(this.lblLow);
          this.pReadingThresholds.Controls.Add(this.lblHigh);
          this.pReadingThresholds.Controls.Add(this.lblPrevious);
          this.pReadingThresholds.Name = "pReadingThresholds";
          // 
          // lblHighValue
          // 
          resources.ApplyResources(this.lblHighValue, "lblHighValue");
          this.lblHighValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataContext, "ThresholdHigh", true));
          this.lblHighValue.Name = "lblHighValue";
          // 
          // lblPreviousValue
          // 
          resources.ApplyResources(this.lblPreviousValue, "lblPreviousValue");
          this.lblPreviousValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataContext, "ThresholdPrevious", true));
          this.lblPreviousValue.Name = "lblPreviousValue";
          // 
          // lblLowValue
          // 
          resources.ApplyResources(this.lblLowValue, "lblLowValue");
          this.lblLowValue.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataContext, "ThresholdLow", true));
          this.lblLowValue.Name = "lblLowValue";
          // 
          // lblLow
          // 
          resources.ApplyResources(this.lblLow, "lblLow");
          this.lblLow.Name = "lblLow";
          // 
          // lblHigh
          // 
          resources.ApplyResources(this.lblHigh, "lblHigh");
          this.lblHigh.Name = "lblHigh";
          // 
          // lblPrevious
          // 
          resources.ApplyResources(this.lblPrevious, "lblPrevious");
          this.lblPrevious.Name = "lblPrevious";
          // 
          // btnLeftToRightEntryToggle
          // 
          resources.ApplyResources(this.btnLeftToRightEntryToggle, "btnLeftToRightEntryToggle");
          this.btnLeftToRightEntryToggle.Name = "btnLeftToRightEntryToggle";
          this.btnLeftToRightEntryToggle.Click += new System.EventHandler(this.OnToggleTextEntryClick);
          // 
          // txtReading
          // 
          resources.ApplyResources(this.txtReading, "txtReading");
          this.txtReading.Name = "txtReading";
          this.txtReading.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnReadingKeyPress);
          // 
          // lblReading
          // 
          resources.ApplyResources(this.lblReading, "lblReading");
          this.lblReading.Name = "lblReading";
          // 
          // ExceptionProcessingForm
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
          resources.ApplyResources(this, "$this");
          this.ControlBox = false;
          this.Controls.Add(this.displayFieldListBox1);
          this.Controls.Add(this.lblTamperSignalCondition);
          this.Controls.Add(this.batteryTitleBar);
          this.Controls.Add(this.pAcceptPreviousRead);
          this.Controls.Add(this.pReadingEntry);
          this.KeyPreview = true;
          this.Menu = this.mainMenu1;
          this.MinimizeBox = false;
          this.Name = "ExceptionProcessingForm";
          this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
          ((System.ComponentModel.ISupportInitialize)(this.dataContext)).EndInit();
          this.pAcceptPreviousRead.ResumeLayout(false);
          this.pReadingEntry.ResumeLayout(false);
          this.pReadingThresholds.ResumeLayout(false);
          this.ResumeLayout(false);

      }

      #endregion

      private BindingSource dataContext;

      private MainMenu mainMenu1;
      private BatteryTitleBar batteryTitleBar;
      private Label lblTamperSignalCondition;
      private MenuListBox displayFieldListBox1;
      private Panel pAcceptPreviousRead;
      private Button btnAcceptPrevious;
      private Label lblPreviousRead;
      private Label lblPreviousGoodReadText;
      private Button btnSelectTroubleCode;
      private Label lblTroubleCode;
      private WaterMarkTextBox txtReading;
      private Panel pReadingEntry;
      private Label lblReading;
      private Button btnLeftToRightEntryToggle;
      private MenuItem miOk;
      private MenuItem miCancel;
      private Panel pReadingThresholds;
      private Label lblHighValue;
      private Label lblPreviousValue;
      private Label lblLowValue;
      private Label lblLow;
      private Label lblHigh;
      private Label lblPrevious;

    }
}

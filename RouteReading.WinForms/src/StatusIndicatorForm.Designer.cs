namespace CalvaVo.FieldSoftware.RouteReading.View
{
	partial class StatusIndicatorForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private CalvaVo.FieldSoftware.View.MenuListBox statusIndicatorList;
		private CalvaVo.FieldSoftware.View.BatteryTitleBar batteryTitleBar;
		private System.Windows.Forms.MenuItem miClose;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusIndicatorForm));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.miClose = new System.Windows.Forms.MenuItem();
			this.statusIndicatorList = new CalvaVo.FieldSoftware.View.MenuListBox();
			this.batteryTitleBar = new CalvaVo.FieldSoftware.View.BatteryTitleBar();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.miClose);
			// 
			// miClose
			// 
			resources.ApplyResources(this.miClose, "miClose");
			this.miClose.Click += new System.EventHandler(this.OnCloseClick);
			// 
			// statusIndicatorList
			// 
			resources.ApplyResources(this.statusIndicatorList, "statusIndicatorList");
			this.statusIndicatorList.ItemFont = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
			this.statusIndicatorList.Name = "statusIndicatorList";
			this.statusIndicatorList.ScrollBarWidth = 25;
			this.statusIndicatorList.SelectedIndex = 0;
			// 
			// batteryTitleBar
			// 
			this.batteryTitleBar.BackColor = System.Drawing.Color.MidnightBlue;
			resources.ApplyResources(this.batteryTitleBar, "batteryTitleBar");
			this.batteryTitleBar.ForeColor = System.Drawing.Color.White;
			this.batteryTitleBar.Name = "batteryTitleBar";
			this.batteryTitleBar.TextAlignment = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// StatusIndicatorForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			resources.ApplyResources(this, "$this");
			this.ControlBox = false;
			this.Controls.Add(this.statusIndicatorList);
			this.Controls.Add(this.batteryTitleBar);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "StatusIndicatorForm";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.ResumeLayout(false);

		}
		#endregion
	}
}

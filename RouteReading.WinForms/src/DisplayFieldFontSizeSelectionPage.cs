namespace CalvaVo.FieldSoftware.RouteReading.View
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using CalvaVo.FieldSoftware.View;

    /// <summary>
    /// A <see cref="Control"/> to display the Display Field Font Size Selection Page.
    /// </summary>
    public class DisplayFieldFontSizeSelectionPage : BaseUserControl, IDisplayFieldFontSizeSelectionPage
    {
        /// <summary>
        /// Holds the logical grouping of <see cref="Component"/> elements.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// A <see cref="MenuListBox"/> that holds the font sizes.
        /// </summary>
        private MenuListBox FontSizeListBox;

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayFieldFontSizeSelectionPage"/> class.
        /// </summary>
        public DisplayFieldFontSizeSelectionPage()
        {
            this.InitializeComponent();

            // The renderer is set after InitializeComponent so it applies to the list box the
            // designer created; items drawn before this would use the list box's own default
            // renderer.
            this.FontSizeListBox.DefaultItemRenderer = new DisplayFieldFontSizeSelectionPageMenuRendrer();
        }

        /// <summary>
        /// Gets or sets Data Context for the Active page.
        /// </summary>
        public object DataContext
        {
            set
            {
                // Assigning a new source replaces the whole list; the selected index is whatever
                // the list box keeps for it.
                this.FontSizeListBox.DataSource = value;
            }
        }

        /// <summary>
        /// Gets or sets the Selected Index
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return this.FontSizeListBox.SelectedIndex;
            }
            set
            {
                this.FontSizeListBox.SelectedIndex = value;
            }
        }

        /// <summary>
        /// Occurs when a font size has been selected.
        /// </summary>
        public event EventHandler<EventArgs<int>> ChangeFont
        {
            // Handlers are attached straight to the list box, so the sender they receive is the
            // list box, not this page.
            add
            {
                this.FontSizeListBox.ItemSelected += value;
            }

            remove
            {
                this.FontSizeListBox.ItemSelected -= value;
            }
        }

        /// <summary>
        /// Focus is given after the base call adds this page to the controls, so the list box can
        /// take key input as soon as the page is shown.
        /// </summary>
        public override void Add(System.Collections.IList controls)
        {
            base.Add(controls);
            this.FontSizeListBox.Focus();
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="DisplayFieldFontSizeSelectionPage"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"><key>true</key> to release both managed and unmanaged resources; <key>false</key> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer code here never assigns components, so it can be null and must be
            // checked before disposing.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DisplayFieldFontSizeSelectionPage));
            this.FontSizeListBox = new MenuListBox();
            this.SuspendLayout();
            // 
            // FontSizeListBox
            // 
            resources.ApplyResources(this.FontSizeListBox, "FontSizeListBox");
            this.FontSizeListBox.ItemFont = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.FontSizeListBox.Name = "FontSizeListBox";
            // 
            // DisplayFieldFontSizeSelectionPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.FontSizeListBox);
            this.Name = "DisplayFieldFontSizeSelectionPage";
            this.ResumeLayout(false);
        }
    } 
}

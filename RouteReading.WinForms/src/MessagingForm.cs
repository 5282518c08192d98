/*
 * Shows a set of message codes bound to a view model and turns the user's taps into events. A
 * BindingSource is typed to MessagingFormViewModel in the designer and gets a real instance
 * through DataContext. From then on it feeds the labels, the code list, the Delete All button's
 * Enabled state and the two visibility flags. The caller should call ResizePanel after the flags
 * change so that the alert and reader panels are added or removed. The caller then opens the form
 * modally with Display and listens for Delete, DeleteAll, Edit and EditSpecific.
 */
namespace CalvaVo.FieldSoftware.RouteReading.View
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
    using CalvaVo.FieldSoftware.View;

    /// <summary>
    /// Form showing a meter's alert and reader codes; the code list is bound to the view model's
    /// FromReaderViewModels and the delete, edit and OK actions are exposed as events.
    /// </summary>
    public class MessagingForm : BaseForm, IMessagingForm
    {
        /// <summary>
        /// Key under which Delete handlers are stored in the form's Events list; the hit-target
        /// callback raises the event by this same key, so both must match or taps reach no handler.
        /// </summary>
        private const string deletedEventKey = "MessagingForm.Delete";

        #region Fields

        /// <summary>
        /// Both flags start false, so a first bound value of false changes nothing and leaves the
        /// labels at the visibility the designer resources gave them.
        /// </summary>
        private bool alertCodeVisible,
            readerCodeVisible;
        
        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private BatteryTitleBar batteryTitleBar;
        private MenuItem menuItem1;
        private Panel panel1;
        private MenuListBox codeListbox;
        private BindingSource dataContext;
        private Panel panel2;
        private Label lblAlertCodeText;
        private Label lblAlertCode;
        private Panel panel3;
        private Label lblToReader;
        private Label lblToReaderText;
        private Panel panel4;
        private Label lblFromReader;
        private GradientFilledButton ibEdit;
        private GradientFilledButton ibDelete;

        #endregion Fields

        #region Constructors

        public MessagingForm()
        {
            InitializeComponent();

            // DataMember is set before DataSource so the list binds to the child collection, not
            // the view model itself.
            codeListbox.DataMember = "FromReaderViewModels";
            codeListbox.DataSource = dataContext;
            codeListbox.DefaultItemRenderer = new MessageCodeMenuRenderer(true);

            menuItem1.Text = Resources.Ok;

            // A throwaway control supplies a Graphics for DPI scaling of the hit-target geometry.
            using (var graphics = new Control().CreateGraphics())
            {
                var size = graphics.Scale(20);
                // Adds a 20-unit square per row, 25 units in from the right edge of the form and 4
                // units down, where a tap raises Delete with that row's index. The rectangle uses
                // Width as it is when the constructor runs.
                codeListbox.AddCustomHitTarget(
                    new Rectangle(Width - graphics.Scale(25) - size, graphics.Scale(4), size, size),
                    index =>
                    {
                        // The index is the row the tap landed on and is passed to Delete handlers
                        // as the event argument.
                        this.Events.CallEvent(deletedEventKey, this, new EventArgs<int>(index));
                    });

            }

            // One-way bindings: view model visibility flags drive the label visibility, and
            // changes here are never written back.
            DataBindings.Add(new Binding("AlertCodeVisible", dataContext, "ToAlertCodeVisible", true, DataSourceUpdateMode.Never));
            // Formatting is enabled on both bindings; they push the view model's values only when
            // dataContext has a real instance, which happens once DataContext is set.
            DataBindings.Add(new Binding("ReaderCodeVisible", dataContext, "ToReaderCodeVisible", true, DataSourceUpdateMode.Never));
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Set through the binding; ResizePanel reads it afterwards to decide whether panel2
        /// belongs in panel1.
        /// </summary>
        public bool AlertCodeVisible
        {
            get { return alertCodeVisible; } 
            set
            {
                // Labels are only touched when the value actually changes.
                if (alertCodeVisible != value)
                {
                    alertCodeVisible = value;
                    lblAlertCode.Visible = value;
                    lblAlertCodeText.Visible = value;
                }
            } 
        }

        public bool ReaderCodeVisible
        {
            get { return readerCodeVisible; } 
            set
            {
                if (readerCodeVisible != value)
                {
                    readerCodeVisible = value;
                    lblToReader.Visible = value;
                    lblToReaderText.Visible = value;
                }
            }
        }

        /// <summary>
        /// Replacing the DataSource swaps the designer's type placeholder for the instance, so
        /// every binding on the form rereads its property from that object.
        /// </summary>
        public object DataContext { set { dataContext.DataSource = value; } }

        /// <summary>
        /// Stored in the form's Events list rather than a delegate field, because the hit-target
        /// lambda raises it by key.
        /// </summary>
        public event EventHandler<EventArgs<int>> Delete
        {
            add { base.Events.AddHandler(deletedEventKey, value); }
            remove { base.Events.RemoveHandler(deletedEventKey, value); }
        }

        /// <summary>
        /// DeleteAll and Edit forward handlers straight to the buttons' Click events, so the form
        /// raises nothing itself.
        /// </summary>
        public event EventHandler DeleteAll
        {
            add { ibDelete.Click += value; }
            remove { ibDelete.Click -= value; }
        }

        public event EventHandler Edit
        {
            add { ibEdit.Click += value; }
            remove { ibEdit.Click -= value; }
        }

        /// <summary>
        /// Handlers go straight onto the list box's ItemSelected, so the arguments are whatever
        /// MenuListBox supplies.
        /// </summary>
        public event EventHandler<EventArgs<int>> EditSpecific
        {
            add { this.codeListbox.ItemSelected += value; }
            remove { this.codeListbox.ItemSelected -= value; }
        }

        public string Title { set { batteryTitleBar.Text = value; } }

        #endregion Properties

        #region Methods

        // Public Methods

        public void Display()
        {
            // Blocks until the dialog closes, for example when OnOkClick sets DialogResult or
            // IMessagingForm.Close is called.
            ShowDialog();
        }

        /// <summary>
        /// Call after the visibility flags change. Height starts at 50 for the always-present
        /// panel, plus 50 for the alert code and 55 for the reader code, e.g. both shown gives 155.
        /// </summary>
        public void ResizePanel()
        {
            // With the alert shown and the reader hidden, height ends as 50 + 50 = 100.
            int height = 50;
            if (AlertCodeVisible) 
            { 
                if (!panel1.Controls.Contains(panel2)) 
                {
                    panel1.Controls.Add(panel2);
                }
                height += 50; 
            }
            else
            {
                if (panel1.Controls.Contains(panel2))
                {
                    // A hidden panel is removed but kept, so it can be added back when shown again;
                    // it is disposed with the form.
                    panel1.Controls.Remove(panel2);
                }
            }

            if (ReaderCodeVisible) 
            { 
                if (!panel1.Controls.Contains(panel3))
                {
                    panel1.Controls.Add(panel3);
                }
                height += 55; 
            }
            else
            {
                if (panel1.Controls.Contains(panel3))
                {
                    panel1.Controls.Remove(panel3);
                }
            }

            // Only the height changes; the width stays as the layout gave it.
            panel1.Size = new Size(panel1.Width, height);
        }

        // Protected Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns dataContext, so disposing it releases the binding source as well.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }

                // A panel that ResizePanel removed is no longer in the control tree, so base
                // disposal would miss it; a panel still inside panel1 is disposed with its parent
                // instead.
                if (!panel1.Controls.Contains(panel2))
                {
                    panel2.Dispose();
                }

                if (!panel1.Controls.Contains(panel3))
                {
                    panel3.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        // Private Methods

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessagingForm));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.batteryTitleBar = new CalvaVo.FieldSoftware.View.BatteryTitleBar();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.lblFromReader = new System.Windows.Forms.Label();
            this.ibEdit = new GradientFilledButton();
            this.ibDelete = new GradientFilledButton();
            this.dataContext = new System.Windows.Forms.BindingSource(this.components);
            this.panel3 = new System.Windows.Forms.Panel();
            this.lblToReader = new System.Windows.Forms.Label();
            this.lblToReaderText = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lblAlertCodeText = new System.Windows.Forms.Label();
            this.lblAlertCode = new System.Windows.Forms.Label();
            this.codeListbox = new CalvaVo.FieldSoftware.View.MenuListBox();
            this.panel1.SuspendLayout();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataContext)).BeginInit();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            // 
            // menuItem1
            // 
            resources.ApplyResources(this.menuItem1, "menuItem1");
            this.menuItem1.Click += new System.EventHandler(this.OnOkClick);
            // 
            // batteryTitleBar
            // 
            this.batteryTitleBar.BackColor = System.Drawing.Color.MidnightBlue;
            resources.ApplyResources(this.batteryTitleBar, "batteryTitleBar");
            this.batteryTitleBar.ForeColor = System.Drawing.Color.White;
            this.batteryTitleBar.Name = "batteryTitleBar";
            this.batteryTitleBar.TextAlignment = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel4);
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.panel2);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.lblFromReader);
            this.panel4.Controls.Add(this.ibEdit);
            this.panel4.Controls.Add(this.ibDelete);
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            // 
            // lblFromReader
            // 
            resources.ApplyResources(this.lblFromReader, "lblFromReader");
            this.lblFromReader.Name = "lblFromReader";
            // 
            // ibEdit
            // 
            this.ibEdit.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(71)))), ((int)(((byte)(105)))), ((int)(((byte)(153)))));
            this.ibEdit.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(69)))), ((int)(((byte)(98)))), ((int)(((byte)(138)))));
            this.ibEdit.BorderColorSelected = System.Drawing.Color.FromArgb(96, 112, 132);
            this.ibEdit.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(71)))), ((int)(((byte)(105)))), ((int)(((byte)(153)))));
            this.ibEdit.EndOffset = ((byte)(5));
            this.ibEdit.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(242)))), ((int)(((byte)(225)))));
            resources.ApplyResources(this.ibEdit, "ibEdit");
            this.ibEdit.Name = "ibEdit";
            this.ibEdit.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(123)))), ((int)(((byte)(147)))), ((int)(((byte)(179)))));
            // 
            // ibDelete
            // 
            this.ibDelete.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(12)))), 4);
            this.ibDelete.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(114)))), 9, 5);
            this.ibDelete.BorderColorSelected = System.Drawing.Color.FromArgb(54, 15, 20);
            this.ibDelete.DataBindings.Add(new System.Windows.Forms.Binding("Enabled", this.dataContext, "DeleteAllEnabled", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            this.ibDelete.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(189)))), ((int)(((byte)(3)))), 4);
            this.ibDelete.EndOffset = ((byte)(5));
            this.ibDelete.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(242)))), ((int)(((byte)(225)))));
            resources.ApplyResources(this.ibDelete, "ibDelete");
            this.ibDelete.Name = "ibDelete";
            this.ibDelete.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(173)))), ((int)(((byte)(12)))), 4);
            // 
            // dataContext
            // 
            this.dataContext.DataSource = typeof(CalvaVo.FieldSoftware.RouteReading.Model.MessagingFormViewModel);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.lblToReader);
            this.panel3.Controls.Add(this.lblToReaderText);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // lblToReader
            // 
            this.lblToReader.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataContext, "ToReaderText", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            resources.ApplyResources(this.lblToReader, "lblToReader");
            this.lblToReader.Name = "lblToReader";
            // 
            // lblToReaderText
            // 
            resources.ApplyResources(this.lblToReaderText, "lblToReaderText");
            this.lblToReaderText.Name = "lblToReaderText";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.lblAlertCodeText);
            this.panel2.Controls.Add(this.lblAlertCode);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // lblAlertCodeText
            // 
            resources.ApplyResources(this.lblAlertCodeText, "lblAlertCodeText");
            this.lblAlertCodeText.Name = "lblAlertCodeText";
            // 
            // lblAlertCode
            // 
            this.lblAlertCode.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataContext, "AlertCodeText", true, System.Windows.Forms.DataSourceUpdateMode.Never));
            resources.ApplyResources(this.lblAlertCode, "lblAlertCode");
            this.lblAlertCode.Name = "lblAlertCode";
            // 
            // codeListbox
            // 
            resources.ApplyResources(this.codeListbox, "codeListbox");
            this.codeListbox.ItemFont = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
            this.codeListbox.Name = "codeListbox";
            this.codeListbox.ScrollBarWidth = 25;
            this.codeListbox.SelectedIndex = 0;
            // 
            // MessagingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.codeListbox);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.batteryTitleBar);
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "MessagingForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.panel1.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataContext)).EndInit();
            this.panel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Wired to the single menu item's Click in InitializeComponent.
        /// </summary>
        private void OnOkClick(object sender, EventArgs e)
        {
            // Setting DialogResult closes the modal dialog opened by Display.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Implemented explicitly so callers holding the interface can close the form; it defers to
        /// Form.Close.
        /// </summary>
        void IMessagingForm.Close()
        {
            this.Close();
        }

        /// <summary>
        /// Implemented explicitly, so a call through IMessagingForm refreshes the list's cached
        /// rows, while Control.Invalidate on the form keeps its usual meaning.
        /// </summary>
        void IMessagingForm.Invalidate()
        {
            // Forces the list to redraw rows after the underlying codes change.
            this.codeListbox.UpdateCachedRendering();
        }

        #endregion Methods
    }
}

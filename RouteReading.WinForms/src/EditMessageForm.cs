/*
 * Shows a modal dialog where the user either picks message codes from one of two lists or types a
 * free-text comment. Three radio buttons decide which of three views is visible: an
 * information-code list allowing up to three selections, a maintenance-code list allowing one, or
 * a comment box with a remaining-character counter. One BindingSource feeds both lists, the radio
 * labels and the comment text. It is typed at design time and receives its real object through
 * DataContext. Display sets the starting view and blocks in ShowDialog until Close sets the dialog
 * result, and Save and Cancel only forward the menu clicks, so the caller decides when to close.
 */
namespace CalvaVo.FieldSoftware.RouteReading.View
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Windows.Forms;
  using CalvaVo.FieldSoftware.Collections;
  using CalvaVo.FieldSoftware.Model;
  using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
  using CalvaVo.FieldSoftware.RouteReading.Model;
  using CalvaVo.FieldSoftware.View;
  using CalvaVo.FieldSoftware.Reflection.Extensions;

  public class EditMessageForm : BaseForm, IEditMessageForm
  {
    private const string okEventKey = "EditMessageForm.OK";

    private System.ComponentModel.IContainer components;
    private MainMenu mainMenu1;
    private BatteryTitleBar batteryTitleBar;
    private Panel pnlSelectCodeType;
    private RadioButton rbText;
    private RadioButton rbTroubleCode;
    private RadioButton rbReaderCode;
    private MenuListBox readerCodeListBox;
    private TextBox txtExtendedComment;
    private MenuItem miSave;
    private MenuItem miClose;
    private BindingSource dataContext;
    private MenuListBox troubleCodeListBox;
    private Panel pExtendedComment;
    private Label lblRemainingChars;

    public EditMessageForm()
    {
      this.InitializeComponent();

      this.miSave.Text = Resources.Save;
      this.miClose.Text = Resources.Cancel;

      // Set up data bindings.
      var extendedCommentBinding = new Binding("Text", this.dataContext, "ExtendedCommentFromReader", true, DataSourceUpdateMode.OnValidation);
      // The binding only updates on validation, so this handler pushes every text change to the
      // data source at once instead of waiting for focus to leave the box.
      this.txtExtendedComment.TextChanged += (sender, e) => extendedCommentBinding.WriteValue();
      this.txtExtendedComment.DataBindings.Add(extendedCommentBinding);

      // Both lists take their items from members of the same binding source, so replacing
      // DataContext refreshes them together.
      this.readerCodeListBox.DataMember = "InformationCodes";
      this.readerCodeListBox.DataSource = this.dataContext;

      this.troubleCodeListBox.DataMember = "MaintenanceCodes";
      this.troubleCodeListBox.DataSource = this.dataContext;

      // Clear key handler: it empties the comment and reports the key as handled only while the
      // comment panel is shown; otherwise it returns false and leaves the listed keys to other
      // handlers.
      this.AddKeyHandler(KeyHandlerType.Clear, () =>
                                               {
                                                 bool handled = false;
                                                 if (this.pExtendedComment.Visible)
                                                 {
                                                   // Assigning Text raises TextChanged, which writes
                                                   // the empty comment to the data source and resets
                                                   // the counter.
                                                   this.txtExtendedComment.Text = string.Empty;
                                                   handled = true;
                                                 }

                                                 return handled;
                                               }, 'u', '\x00D0', '\x00CB');

      this.readerCodeListBox.DefaultItemRenderer = new MessageCodeMenuRenderer(false);
      this.troubleCodeListBox.DefaultItemRenderer = new MessageCodeMenuRenderer(false);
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
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(EditMessageForm));
      this.mainMenu1 = new MainMenu();
      this.miSave = new MenuItem();
      this.miClose = new MenuItem();
      this.batteryTitleBar = new BatteryTitleBar();
      this.pnlSelectCodeType = new Panel();
      this.rbText = new RadioButton();
      this.rbTroubleCode = new RadioButton();
      this.dataContext = new BindingSource(this.components);
      this.rbReaderCode = new RadioButton();
      this.readerCodeListBox = new MenuListBox();
      this.txtExtendedComment = new TextBox();
      this.troubleCodeListBox = new MenuListBox();
      this.pExtendedComment = new Panel();
      this.lblRemainingChars = new Label();
      this.pnlSelectCodeType.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)this.dataContext).BeginInit();
      this.pExtendedComment.SuspendLayout();
      this.SuspendLayout();

      this.mainMenu1.MenuItems.Add(this.miSave);
      this.mainMenu1.MenuItems.Add(this.miClose);

      resources.ApplyResources(this.miSave, "miSave");
      resources.ApplyResources(this.miClose, "miClose");

      this.batteryTitleBar.BackColor = System.Drawing.Color.MidnightBlue;
      resources.ApplyResources(this.batteryTitleBar, "batteryTitleBar");
      this.batteryTitleBar.ForeColor = System.Drawing.Color.White;
      this.batteryTitleBar.Name = "batteryTitleBar";
      this.batteryTitleBar.TextAlignment = HorizontalAlignment.Center;

      this.pnlSelectCodeType.Controls.Add(this.rbText);
      this.pnlSelectCodeType.Controls.Add(this.rbTroubleCode);
      this.pnlSelectCodeType.Controls.Add(this.rbReaderCode);
      resources.ApplyResources(this.pnlSelectCodeType, "pnlSelectCodeType");
      this.pnlSelectCodeType.Name = "pnlSelectCodeType";

      resources.ApplyResources(this.rbText, "rbText");
      this.rbText.Name = "rbText";
      this.rbText.TabStop = false;
      this.rbText.CheckedChanged += new EventHandler(this.OnExtendedCommentCheckedChanged);

      this.rbTroubleCode.DataBindings.Add(new Binding("Text", this.dataContext, "MaintenanceCodesText", true));
      resources.ApplyResources(this.rbTroubleCode, "rbTroubleCode");
      this.rbTroubleCode.Name = "rbTroubleCode";
      this.rbTroubleCode.TabStop = false;
      this.rbTroubleCode.CheckedChanged += new EventHandler(this.OnTroubleCodeCheckedChanged);

      this.dataContext.DataSource = typeof(EditMessageFormViewModel);

      this.rbReaderCode.DataBindings.Add(new Binding("Text", this.dataContext, "InformationCodesText", true));
      resources.ApplyResources(this.rbReaderCode, "rbReaderCode");
      this.rbReaderCode.Name = "rbReaderCode";
      this.rbReaderCode.TabStop = false;
      this.rbReaderCode.CheckedChanged += new EventHandler(this.OnReaderCodeCheckedChanged);

      this.readerCodeListBox.DataBindings.Add(new Binding("SelectedIndex", this.dataContext, "VisibleInformationCode", true, DataSourceUpdateMode.Never));
      this.readerCodeListBox.DisplayMember = "";
      resources.ApplyResources(this.readerCodeListBox, "readerCodeListBox");
      this.readerCodeListBox.ItemFont = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
      this.readerCodeListBox.MaxSelections = 3;
      this.readerCodeListBox.MultiSelect = true;
      this.readerCodeListBox.Name = "readerCodeListBox";
      this.readerCodeListBox.ScrollBarWidth = 25;
      this.readerCodeListBox.SelectedIndex = 0;

      resources.ApplyResources(this.txtExtendedComment, "txtExtendedComment");
      this.txtExtendedComment.Name = "txtExtendedComment";
      this.txtExtendedComment.TextChanged += new EventHandler(this.OnExtendedCommentTextChanged);

      this.troubleCodeListBox.DataBindings.Add(new Binding("SelectedIndex", this.dataContext, "VisibleMaintenanceCode", true, DataSourceUpdateMode.Never));
      resources.ApplyResources(this.troubleCodeListBox, "troubleCodeListBox");
      this.troubleCodeListBox.ItemFont = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular);
      this.troubleCodeListBox.MaxSelections = 1;
      this.troubleCodeListBox.MultiSelect = true;
      this.troubleCodeListBox.Name = "troubleCodeListBox";
      this.troubleCodeListBox.ScrollBarWidth = 25;
      this.troubleCodeListBox.SelectedIndex = 0;

      this.pExtendedComment.Controls.Add(this.txtExtendedComment);
      this.pExtendedComment.Controls.Add(this.lblRemainingChars);
      resources.ApplyResources(this.pExtendedComment, "pExtendedComment");
      this.pExtendedComment.Name = "pExtendedComment";

      resources.ApplyResources(this.lblRemainingChars, "lblRemainingChars");
      this.lblRemainingChars.Name = "lblRemainingChars";

      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = AutoScaleMode.Dpi;
      resources.ApplyResources(this, "$this");
      this.ControlBox = false;
      this.Controls.Add(this.pExtendedComment);
      this.Controls.Add(this.troubleCodeListBox);
      this.Controls.Add(this.readerCodeListBox);
      this.Controls.Add(this.pnlSelectCodeType);
      this.Controls.Add(this.batteryTitleBar);
      this.KeyPreview = true;
      this.Menu = this.mainMenu1;
      this.MinimizeBox = false;
      this.Name = "EditMessageForm";
      this.WindowState = FormWindowState.Maximized;
      this.pnlSelectCodeType.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)this.dataContext).EndInit();
      this.pExtendedComment.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Each radio handler runs on both check and uncheck, so switching buttons hides the old view
    /// and shows the new one; calling the text handler here fills the counter before anything is
    /// typed.
    /// </summary>
    private void OnExtendedCommentCheckedChanged(object sender, EventArgs e)
    {
      this.pExtendedComment.Visible = rbText.Checked;
      if (rbText.Checked)
      {
        this.OnExtendedCommentTextChanged(sender, e);
        this.txtExtendedComment.Focus();
        this.batteryTitleBar.Text = Resources.Edit_Extended_Comment;
      }
    }

    private void OnExtendedCommentTextChanged(object sender, EventArgs e)
    {
      // The counter is MaxLength minus the current length, followed by the Remaining text; with a
      // MaxLength of 100 and 37 typed characters it shows 63.
      this.lblRemainingChars.Text = (this.txtExtendedComment.MaxLength - this.txtExtendedComment.Text.Length) + Resources.Remaining;
    }

    private void OnOkClick(object sender, EventArgs e)
    {
      this.Events.CallEvent(okEventKey, this, EventArgs.Empty);
    }

    private void OnReaderCodeCheckedChanged(object sender, EventArgs e)
    {
      this.readerCodeListBox.Visible = this.rbReaderCode.Checked;
      if (this.rbReaderCode.Checked)
      {
        this.readerCodeListBox.Focus();
        // The title is built from the radio label, which is bound to InformationCodesText, with
        // "s" appended.
        this.batteryTitleBar.Text = Resources.Edit + " " + rbReaderCode.Text + "s";
      }
    }

    private void OnTroubleCodeCheckedChanged(object sender, EventArgs e)
    {
      this.troubleCodeListBox.Visible = this.rbTroubleCode.Checked;
      if (this.rbTroubleCode.Checked)
      {
        this.troubleCodeListBox.Focus();
        this.batteryTitleBar.Text = Resources.Edit + " " + rbTroubleCode.Text + "s";
      }
    }

    #region IEditMessageForm Members

    public object DataContext
    {
      // Replacing the design-time type with the real object refreshes every binding and both code
      // lists.
      set { this.dataContext.DataSource = value; }
    }

    public void Close(bool cancel)
    {
      // Setting DialogResult on a modal form ends ShowDialog, so Display returns true only when
      // cancel is false.
      this.DialogResult = cancel ? DialogResult.Cancel : DialogResult.OK;
    }

    public bool Display(MessageCodeType? type)
    {
      // A null type checks only the text button, and a value matching neither code type leaves all
      // three buttons unchecked; each Checked change raises the handlers that set visibility and
      // the title.
      this.rbReaderCode.Checked = type == MessageCodeType.Information;
      this.rbTroubleCode.Checked = type == MessageCodeType.Maintenance;
      rbText.Checked = !type.HasValue;

      return this.ShowDialog() == DialogResult.OK;
    }

    public IList<int> SelectedInformationCodes
    {
      get { return this.readerCodeListBox.Selections; }
    }

    public IList<int> SelectedMaintenanceCodes
    {
      get { return this.troubleCodeListBox.Selections; }
    }

    /// <summary>
    /// Subscribers attach straight to the menu item, so clicking Cancel or Save does not close the
    /// form until someone calls Close.
    /// </summary>
    public event EventHandler Cancel
    {
      add { this.miClose.Click += value; }
      remove { this.miClose.Click -= value; }
    }

    public event EventHandler Save
    {
      add { this.miSave.Click += value; }
      remove { this.miSave.Click -= value; }
    }

    #endregion
  }
}

/*
 * Lets the user enter a meter reading for a flagged read, or pick a trouble code or accept the
 * previous read instead, with every displayed value coming from a view model through the
 * dataContext BindingSource. The constructor binds the reading box two-way to the view model's
 * Read and binds the form's own flag properties one-way, so view-model changes land in the setters
 * below, which show, hide or recolour controls. The OK menu item and Enter in the reading box both
 * raise the OK event stored under okEventKey. The other two buttons pass their click subscriptions
 * straight through. Display shows the form modally, and it ends when DialogResult is set by Cancel
 * or by Close.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using CalvaVo.FieldSoftware.RouteReading.Domain;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.RouteReading;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;


namespace CalvaVo.FieldSoftware.RouteReading.View
{
    /// <summary>
    /// Form to enter meter readings and either select trouble codes, or accept the previous
    /// read to resolve the exception.
    /// </summary>
    public partial class ExceptionProcessingForm : BaseForm, IExceptionProcessingForm
    {
      #region Constructor

      /// <summary>
      /// Create an instance of ExceptionProcessingForm.
      /// </summary>
      public ExceptionProcessingForm()
      {
        InitializeComponent();

        miCancel.Text = Resources.Cancel;
        miOk.Text = Resources.Ok;
        btnSelectTroubleCode.Text = Resources.Trouble_Code;
        btnAcceptPrevious.Text = Resources.Accept_Prev;

        this.ChangeCulture(Resources.Culture);

        this.txtReading.Focus();

        Binding readingBinding = new Binding("Text",
                                             dataContext,
                                             "Read",
                                             true,
                                             DataSourceUpdateMode.OnPropertyChanged);

        // Pushes every edit into the view model's Read at once, so the model holds the current
        // text before OK is raised.
        txtReading.TextChanged += delegate { readingBinding.WriteValue(); };

        txtReading.DataBindings.Add(readingBinding);

        // These bindings only flow from the view model to the form, so each model change runs the
        // matching setter below.
        this.DataBindings.Add(new Binding("AcceptPreviousReadEnabled", dataContext, "AcceptPreviousReadEnabled", true, DataSourceUpdateMode.Never));
        this.DataBindings.Add(new Binding("IsReadingReadOnly", dataContext, "IsReadingReadOnly", true, DataSourceUpdateMode.Never));
        this.DataBindings.Add(new Binding("TamperConditionVisible", dataContext, "TamperConditionVisible", true, DataSourceUpdateMode.Never));
        this.DataBindings.Add(new Binding("ThresholdPreviousVisible", dataContext, "ThresholdPreviousVisible", true, DataSourceUpdateMode.Never));
        this.DataBindings.Add(new Binding("ThresholdsVisible", dataContext, "ThresholdsVisible", true, DataSourceUpdateMode.Never));

        // Bind field menu renderer 
        displayFieldListBox1.DefaultItemRenderer = displayFieldRenderer = new DisplayFieldMenuRenderer();
      }
      #endregion

      #region IView overrides

      /// <summary>
      /// Replacing the BindingSource's data source makes every binding on the form read from the
      /// new object.
      /// </summary>
      public object DataContext
      {
        set
        {
          this.dataContext.DataSource = value;
        }
      }

      #endregion

      #region IExceptionProcessingForm Members

      public bool AcceptPreviousReadEnabled
      {
        set
        {
          this.pAcceptPreviousRead.Visible = value;
        }
        get
        {
          return this.pAcceptPreviousRead.Visible;
        }
      }


      /// <summary>
      /// Read-only mode drops the border, disables accepting the previous read and hides the
      /// entry-direction toggle.
      /// </summary>
      public bool IsReadingReadOnly
      {
        set
        {
          if (value)
          {
            this.txtReading.BorderStyle = BorderStyle.None;
          }
          else
          {
            this.txtReading.BorderStyle = BorderStyle.FixedSingle;
          }

          this.txtReading.ReadOnly = value;

          this.txtReading.BackColor = System.Drawing.SystemColors.Window;

          this.btnAcceptPrevious.Enabled = !value;

          this.btnLeftToRightEntryToggle.Visible = !value;

          // With OkEnabled true, OK is enabled only while the reading is read-only; with it false,
          // OK is enabled only while the reading is editable.
          miOk.Enabled = OkEnabled ? value : !value;
        }
        get
        {
          return this.txtReading.ReadOnly;
        }
      }

      /// <summary>
      /// Only stored here; it has an effect the next time IsReadingReadOnly is set, so it must be
      /// assigned first.
      /// </summary>
      public bool OkEnabled
      {
        set
        {
          this.okEnabled = value;
        }
        get
        {
          return this.okEnabled;
        }
      }

      public bool TamperConditionVisible
      {
        set
        {
          this.lblTamperSignalCondition.Visible = value;
        }
        get
        {
          return this.lblTamperSignalCondition.Visible;
        }
      }

      public bool ThresholdPreviousVisible
      {
        set
        {
          // The label and its value share one visibility, and the getter reads only the label.
          this.lblPrevious.Visible = this.lblPreviousValue.Visible = value;
        }
        get
        {
          return this.lblPrevious.Visible;
        }
      }

      public bool ThresholdsVisible
      {
        set
        {
          this.pReadingThresholds.Visible = value;
        }
        get
        {
          return this.pReadingThresholds.Visible;
        }
      }

      private void OnCancelClick(object sender, EventArgs e)
      {
        this.DialogResult = DialogResult.Cancel;
      }

      /// <summary>
      /// Runs the handlers added through the OK event, the same path the Enter key takes.
      /// </summary>
      private void OnOkClick(object sender, EventArgs e)
      {
        Events.CallEvent(okEventKey, this, EventArgs.Empty);
      }

      /// <summary>
      /// Enter with real text (not the watermark prompt) raises OK and is swallowed; otherwise the
      /// toggle's text selects reverse or normal digit entry.
      /// </summary>
      private void OnReadingKeyPress(object sender, KeyPressEventArgs e)
      {
        // If enter was pressed and there is a value in the reading textbox, treat it as the ok
        // key was selected (as long as the text is not just the prompt)

        if (e.KeyChar == '\r' &&
            !string.IsNullOrEmpty(this.txtReading.Text) &&
            !string.Equals(this.txtReading.Text, this.txtReading.TextPrompt))
        {
            e.Handled = true;
            Events.CallEvent(okEventKey, this, EventArgs.Empty);
        }

        else if (string.Equals(this.btnLeftToRightEntryToggle.Text, "<"))
        {
          if (char.IsControl(e.KeyChar) == false)
          {
            e.Handled = true;

            string newText = this.txtReading.Text;

            // In reverse mode every printable key is swallowed, and only a digit that fits under
            // MaxLength is inserted by hand.
            if (char.IsDigit(e.KeyChar) && newText.Length < this.txtReading.MaxLength)
            {
              // An empty box forces the insertion point to 0 whatever the reported selection is.
              int selectionStart = (string.IsNullOrEmpty(this.txtReading.Text)) ? 0 : this.txtReading.SelectionStart;

              int selectionLength = (string.IsNullOrEmpty(this.txtReading.Text)) ? 0 : this.txtReading.SelectionLength;

              if (selectionLength > 0)
              {
                // Removes the selected range first, e.g. "12345" with start 1 and length 2 becomes
                // "145".
                newText = newText.Substring(0, selectionStart) + newText.Substring(selectionStart + selectionLength, newText.Length - (selectionStart + selectionLength));
              }

              this.txtReading.Text = newText.Insert(selectionStart, e.KeyChar.ToString());
              // The caret stays put, so new digits push earlier ones right: typing 1, 2, 3 into an
              // empty box gives "321".
              this.txtReading.SelectionStart = selectionStart;
            }
          }
          else if (this.txtReading.SelectionLength == 0 && e.KeyChar == (char)Keys.Back)
          {
            // Backspace at the end of the text has nothing to its right, so it is swallowed.
            if (this.txtReading.SelectionStart == this.txtReading.Text.Length)
            {
              e.Handled = true;
              return;
            }
            // Moving the caret one step right lets the default backspace remove the character that
            // was just right of it, e.g. "321" with the caret at 0 becomes "21".
            this.txtReading.SelectionStart++;

          }
        }
        else
        {
          if (char.IsControl(e.KeyChar) == false)
          {
            // Normal mode rejects printable non-digits and lets control keys such as backspace
            // through.
            e.Handled = !char.IsDigit(e.KeyChar);
          }
        }
      }

      private void OnToggleTextEntryClick(object sender, EventArgs e)
      {
        // The button's text is the only record of the entry mode; "<" is what OnReadingKeyPress
        // checks for.
        if (this.btnLeftToRightEntryToggle.Text == ">")
        {
          this.btnLeftToRightEntryToggle.Text = "<";
        }
        else
        {
          this.btnLeftToRightEntryToggle.Text = ">";
        }

        this.txtReading.Focus();
      }

      public object DisplayFieldDataSource
      {
        set
        {
          base.InvokeIfRequired(delegate
          {
            this.displayFieldListBox1.DataSource = value;
          });
        }
      }

      public float DisplayFieldFontSize
      {
        set
        {
          // The renderer is created in the constructor, so this works on any constructed form.
          this.displayFieldRenderer.FontSize = value;
        }
      }

      public bool ProcessingManualException
      {
        get
        {
          // The state is read back from the panel colour, so it stays correct only while nothing
          // else recolours the panel.
          return this.pReadingEntry.BackColor == Color.Yellow;
        }
        set
        {
          this.pReadingEntry.BackColor =
            this.pAcceptPreviousRead.BackColor =
            this.pReadingThresholds.BackColor =

            value ? Color.Yellow : SystemColors.ControlLight;

          // The prompt matters beyond display: OnReadingKeyPress ignores Enter while the box shows
          // only this prompt.
          this.txtReading.TextPrompt =
            value ? Resources.Reentry_Required : Resources.Enter_Reading;
        }
      }

      void IExceptionProcessingForm.Close()
      {
        // Setting DialogResult ends the modal ShowDialog started by Display instead of calling
        // Form.Close.
        base.DialogResult = DialogResult.OK;
      }

      public void Display()
      {
        // Blocks until OK, Cancel or Close sets DialogResult.
        this.ShowDialog();
      }

      public event EventHandler SelectTroubleCode
      {
        add
        {
          // Handlers receive the button itself as sender.
          this.btnSelectTroubleCode.Click += value;
        }
        remove
        {
          this.btnSelectTroubleCode.Click -= value;
        }
      }

      public event EventHandler AcceptPrevious
      {
        add
        {
          this.btnAcceptPrevious.Click += value;
        }
        remove
        {
          this.btnAcceptPrevious.Click -= value;
        }
      }

      public event EventHandler OK
      {
        add
        {
          // Handlers are kept in the component's Events list under okEventKey and run by both the
          // menu item and the Enter key.
          Events.AddHandler(okEventKey, value);
        }
        remove
        {
          Events.RemoveHandler(okEventKey, value);
        }
      }
      #endregion

      #region Events

      const string okEventKey = "ExceptionProcessingForm.OK";

      #endregion

      #region Private Members

      private DisplayFieldMenuRenderer displayFieldRenderer;

      /// <summary>
      /// False until assigned, which makes IsReadingReadOnly enable OK only for an editable
      /// reading.
      /// </summary>
      bool okEnabled;

      #endregion
    }
}

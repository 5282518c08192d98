/*
 * Shows one route account in a WinForms user control. Every bound control reads from one
 * BindingSource. Its DataSource starts as the view-model type, so the bindings can be built before
 * any model exists, and the DataContext setter later swaps in the live instance. The page's events
 * are the buttons' own Click events, so handlers get the button as sender. ManualReadEntered is
 * the exception: it is raised only by Enter in the reading box, with the page as sender. Controls
 * are added in a set order because WinForms docks them starting from the last one added.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    /// <summary>
    /// One account of the route: the status icons, its display fields, the reading (typed and
    /// confirmed with Enter unless it is read-only), the limits when shown, and the buttons to the
    /// account's codes, exception, work items, indicators and all its fields.
    /// </summary>
    public class AccountPage : BaseUserControl, IAccountPage
    {
        /// <summary>
        /// Shared source for every binding below; replacing its DataSource rebinds them all at
        /// once.
        /// </summary>
        private readonly BindingSource bsDataContext = new BindingSource();
        private readonly IconPanel iconPanel = new IconPanel { Dock = DockStyle.Top, Height = 22 };
        private readonly MenuListBox displayFieldList = new MenuListBox { Dock = DockStyle.Fill };
        private readonly DisplayFieldMenuRenderer displayFieldRenderer = new DisplayFieldMenuRenderer();
        private readonly Label lblReverse = new Label { Dock = DockStyle.Right, Width = 20, Text = "<", Visible = false };
        private readonly Label lblRead = new Label { Dock = DockStyle.Left, Width = 70 };
        private readonly TextBox txtRead = new TextBox { Dock = DockStyle.Fill, Font = new Font("Tahoma", 14F) };
        private readonly Label lblThresholds = new Label { Dock = DockStyle.Bottom, Height = 20 };
        private readonly Label lblPrevious = new Label { Dock = DockStyle.Bottom, Height = 20 };
        private readonly Button btnPrevious = new Button { Width = 30, Text = "<" };
        private readonly Button btnNext = new Button { Width = 30, Text = ">" };
        private readonly Button btnCodes = new Button { Width = 60 };
        private readonly Button btnException = new Button { Width = 60 };
        private readonly Button btnWorkItems = new Button { Width = 60 };
        private readonly Button btnIndicators = new Button { Width = 60 };
        private readonly Button btnAllFields = new Button { Width = 60 };
        /// <summary>
        /// Backing delegate for ManualReadEntered, kept here so the KeyDown handler can test
        /// whether anyone subscribed.
        /// </summary>
        private EventHandler manualReadEntered;

        public AccountPage()
        {
            bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.RouteReading.Model.AccountPageViewModel);
            lblRead.Text = Resources.Reading;
            btnCodes.Text = Resources.Messaging;
            btnWorkItems.Text = Resources.Work_Items;
            btnIndicators.Text = Resources.Status_Indicators;
            btnAllFields.Text = Resources.Details;
            displayFieldList.DefaultItemRenderer = displayFieldRenderer;
            displayFieldList.Enabled = true;

            // OnPropertyChanged pushes each keystroke into the model's Read property, so the value
            // is already in the model when Enter raises ManualReadEntered.
            txtRead.DataBindings.Add(new Binding("Text", bsDataContext, "Read", true, DataSourceUpdateMode.OnPropertyChanged));
            // DataSourceUpdateMode.Never makes this and the following bindings one-way: the model
            // drives the control, never the reverse.
            txtRead.DataBindings.Add(new Binding("ReadOnly", bsDataContext, "IsReadingReadOnly", true, DataSourceUpdateMode.Never));
            lblThresholds.DataBindings.Add(new Binding("Visible", bsDataContext, "ThresholdsVisible", true, DataSourceUpdateMode.Never));
            lblPrevious.DataBindings.Add(new Binding("Visible", bsDataContext, "PreviousReadVisible", true, DataSourceUpdateMode.Never));
            lblPrevious.DataBindings.Add(new Binding("Text", bsDataContext, "ThresholdPrevious", true, DataSourceUpdateMode.Never));
            btnCodes.DataBindings.Add(new Binding("Visible", bsDataContext, "MessageButtonVisible", true, DataSourceUpdateMode.Never));
            btnException.DataBindings.Add(new Binding("Text", bsDataContext, "ViewExceptionText", true, DataSourceUpdateMode.Never));
            btnException.DataBindings.Add(new Binding("Visible", bsDataContext, "ViewExceptionVisable", true, DataSourceUpdateMode.Never));
            btnWorkItems.DataBindings.Add(new Binding("Visible", bsDataContext, "ViewWorkItemsVisible", true, DataSourceUpdateMode.Never));
            btnWorkItems.DataBindings.Add(new Binding("Enabled", bsDataContext, "ViewWorkItemsEnabled", true, DataSourceUpdateMode.Never));
            btnWorkItems.DataBindings.Add(new Binding("BackColor", bsDataContext, "WorkItemsButtonColor", true, DataSourceUpdateMode.Never));
            lblThresholds.DataBindings.Add(new Binding("Text", bsDataContext, "ThresholdHigh", true, DataSourceUpdateMode.Never));

            txtRead.KeyDown += (sender, e) =>
            {
                // Enter is taken over only when ManualReadEntered has a subscriber; otherwise the
                // key goes through to the text box as normal.
                if (e.KeyCode == Keys.Enter && manualReadEntered != null)
                {
                    // Marks the key as handled so the box does no further processing of it before
                    // the page raises its event.
                    e.Handled = true;
                    manualReadEntered(this, EventArgs.Empty);
                }
            };

            // Inside the row, txtRead (Fill) is added first and the side labels after, so the
            // labels take their edges and the box gets the space between them.
            var reading = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            reading.Controls.Add(txtRead);
            reading.Controls.Add(lblReverse);
            reading.Controls.Add(lblRead);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 64 };
            buttons.Controls.AddRange(new Control[] { btnPrevious, btnNext, btnCodes, btnException, btnWorkItems, btnIndicators, btnAllFields });
            // The Fill list is added first so it takes what the strips leave. The strips dock from
            // the last added: iconPanel at the top, buttons at the very bottom, then the reading
            // row, lblPrevious and lblThresholds stacked upward above it.
            Controls.Add(displayFieldList);
            Controls.Add(lblThresholds);
            Controls.Add(lblPrevious);
            Controls.Add(reading);
            Controls.Add(buttons);
            Controls.Add(iconPanel);
        }

        public string IsRead { get; set; }

        public bool ReverseDirectionalIndicatorVisible
        {
            // Like the other setters wrapped in InvokeIfRequired, the change to the control is
            // made inside the base class's call.
            set { InvokeIfRequired(() => lblReverse.Visible = value); }
        }

        public string SetTextEntryDirection
        {
            // Only the exact string "Right To Left" right-aligns the entry; any other value, null
            // included, left-aligns it.
            set { InvokeIfRequired(() => txtRead.TextAlign = value == "Right To Left" ? HorizontalAlignment.Right : HorizontalAlignment.Left); }
        }

        public void SetIcons(IEnumerable<string> left, IEnumerable<string> right)
        {
            InvokeIfRequired(() =>
            {
                iconPanel.SetLeftIcons(left);
                iconPanel.SetRightIcons(right);
            });
        }

        public object DataContext
        {
            // Handing the live model to the BindingSource refreshes every binding made in the
            // constructor against that instance.
            set { InvokeIfRequired(() => bsDataContext.DataSource = value); }
        }

        public object DisplayFieldDataSource
        {
            set { InvokeIfRequired(() => displayFieldList.DataSource = value); }
        }

        public float DisplayFieldFontSize
        {
            // This setter, unlike the others, is not wrapped in InvokeIfRequired: it only sets the
            // renderer and makes no call on any control.
            set { displayFieldRenderer.FontSize = value; }
        }

        public bool ProcessingManualException { get; set; }

        public void FocusReadingEntry()
        {
            InvokeIfRequired(() => txtRead.Focus());
        }

        /// <summary>
        /// Add and remove go to the private delegate that the Enter handler invokes.
        /// </summary>
        public event EventHandler ManualReadEntered { add { manualReadEntered += value; } remove { manualReadEntered -= value; } }
        /// <summary>
        /// Forwarded straight to the button's Click, so a handler receives the button, not the
        /// page, as sender; each remove must pass the same delegate that was added.
        /// </summary>
        public event EventHandler Next { add { btnNext.Click += value; } remove { btnNext.Click -= value; } }
        public event EventHandler Previous { add { btnPrevious.Click += value; } remove { btnPrevious.Click -= value; } }
        public event EventHandler ViewAllDisplayFields { add { btnAllFields.Click += value; } remove { btnAllFields.Click -= value; } }
        public event EventHandler ViewException { add { btnException.Click += value; } remove { btnException.Click -= value; } }
        public event EventHandler ViewCodes { add { btnCodes.Click += value; } remove { btnCodes.Click -= value; } }
        public event EventHandler ViewWorkItems { add { btnWorkItems.Click += value; } remove { btnWorkItems.Click -= value; } }
        public event EventHandler ViewStatusIndicators { add { btnIndicators.Click += value; } remove { btnIndicators.Click -= value; } }
    }
}

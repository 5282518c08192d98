/*
 * Shows a status's indicators as a modal dialog of check boxes, run through the synchronizer.
 * Display shows them read-only; Editor enables the boxes and adds an OK button that hands this
 * presenter to the caller's program, which can copy the boxes into a status with AssignValues. The
 * form and boxes fields are shared by Show, Close and AssignValues: form is set only while a
 * dialog is open, and boxes keep the last dialog's check boxes. OK leaves the dialog open; only
 * Close, the close button or Escape ends it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Presenter;

namespace CalvaVo.FieldSoftware.Orion.Presenter
{
    /// <summary>
    /// The edits of an extended status editor, applied to a status.
    /// </summary>
    public interface ISpecificExtendedStatusDisplay
    {
        void AssignValues(Status status);
    }

    /// <summary>
    /// Shows an endpoint's extended status, one check box per status indicator; the editor hands
    /// the user's choice to its caller on OK and stays open until Close.
    /// </summary>
    public class ExtendedStatusFormPresenter : BasePresenter, ISpecificExtendedStatusDisplay
    {
        private readonly ISynchronizer synchronizer;
        private Form form;
        private IList<CheckBox> boxes;

        public ExtendedStatusFormPresenter(View.IView synchronizer)
        {
            this.synchronizer = synchronizer;
        }

        public ExtendedStatusFormPresenter(View.IExtendedStatusForm view, Func<string, ISpecificExtendedStatusDisplay> statusCreators)
            : this(view)
        {
        }

        public void Display(uint serialNumber, Status status)
        {
            Show(serialNumber, status, null);
        }

        public void Editor(uint serialNumber, Status status, Action<ISpecificExtendedStatusDisplay> program)
        {
            Show(serialNumber, status, program);
        }

        public void Close()
        {
            // Setting DialogResult on a modal form ends its ShowDialog; with no dialog open, form
            // is null and nothing happens.
            if (form != null)
                form.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Sets each indicator of the status to its box.
        /// </summary>
        public void AssignValues(Status status)
        {
            // Needs the boxes of a shown dialog; each box's Tag holds the StatusIndicator it
            // stands for.
            foreach (var box in boxes)
                status.SetIndicator((StatusIndicator)box.Tag, box.Checked);
        }

        private void Show(uint serialNumber, Status status, Action<ISpecificExtendedStatusDisplay> program)
        {
            synchronizer.Invoke(() =>
            {
                using (form = new Form { Text = serialNumber + " " + status.EndpointType, Size = new Size(240, 300), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen })
                {
                    var list = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
                    var indicators = status.GetIndicators().ToList();
                    // Enum.GetValues lists a value once for each name that has it, so Distinct
                    // keeps one box per value; boxes can be changed only in editor mode.
                    boxes = Enum.GetValues(typeof(StatusIndicator)).Cast<StatusIndicator>().Distinct()
                        .Select(item => new CheckBox { Text = item.ToString(), Tag = item, Checked = indicators.Contains(item), Enabled = program != null, AutoSize = true })
                        .ToList();
                    list.Controls.AddRange(boxes.ToArray());
                    var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
                    var close = new Button { Text = program == null ? "Close" : "Cancel", DialogResult = DialogResult.Cancel };
                    buttons.Controls.Add(close);
                    if (program != null)
                    {
                        var ok = new Button { Text = "OK" };
                        // OK has no DialogResult, so the dialog stays open after the program runs;
                        // the program gets this presenter to read the boxes.
                        ok.Click += (sender, e) => program(this);
                        buttons.Controls.Add(ok);
                    }
                    form.Controls.Add(list);
                    form.Controls.Add(buttons);
                    // Escape works as the close button and ends the dialog with Cancel.
                    form.CancelButton = close;
                    form.ShowDialog();
                }
                // Clearing form after the dialog is disposed makes a later Close do nothing.
                form = null;
            });
        }
    }
}

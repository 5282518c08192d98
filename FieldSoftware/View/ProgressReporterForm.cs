/*
 * Shows a job's progress and the errors it meets in a dialog. Changes to controls go through
 * InvokeIfRequired, so callers off the UI thread can update it. The error list is guarded by a
 * lock, and readers get copies or single locked lookups. Menu entries are buttons in a bottom
 * panel, returned as DialogMenuViewModel objects whose setters marshal to the button once it
 * exists. The error list only grows: every member that would remove or replace an entry throws
 * NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaVo.FieldSoftware.View
{
    /// <summary>
    /// A menu entry of a dialog.
    /// </summary>
    public class DialogMenuViewModel
    {
        /// <summary>
        /// Set by ProgressReporterForm.AddMenu inside its invoked callback; until then it is null
        /// and the model keeps values in its own fields.
        /// </summary>
        internal Button Button;
        private string text;
        private bool enabled = true;

        // A model made without a form (no button) keeps its values itself.
        public string Text
        {
            get { return Button == null ? text : Button.Text; }
            // Control.Invoke runs the change on the button's thread and waits for it, so this
            // setter blocks until the UI thread has applied it.
            set { if (Button == null) text = value; else Button.Invoke((Action)(() => Button.Text = value)); }
        }

        public bool Enabled
        {
            get { return Button == null ? enabled : Button.Enabled; }
            set { if (Button == null) enabled = value; else Button.Invoke((Action)(() => Button.Enabled = value)); }
        }
    }

    /// <summary>
    /// A window that shows a job's progress and the errors it meets, with menu entries below.
    /// </summary>
    public interface IProgressReporterForm : IProgressReporter, IList<Error>
    {
        string Title { get; set; }
        bool ProgressDisplayVisible { get; set; }
        void Display();
        DialogMenuViewModel AddMenu(string text, Action action);
        void Close();
    }

    public class ProgressReporterForm : BaseForm, IProgressReporterForm
    {
        private readonly List<Error> errors = new List<Error>();
        private readonly Label progressLabel = new Label { Dock = DockStyle.Top, Height = 36 };
        private readonly ProgressBar progressBar = new ProgressBar { Dock = DockStyle.Top, Height = 20, Style = ProgressBarStyle.Marquee };
        private readonly ListBox errorList = new ListBox { Dock = DockStyle.Fill, HorizontalScrollbar = true };
        private readonly FlowLayoutPanel menu = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
        private ProgressStyle style;
        private bool canceled;

        public ProgressReporterForm()
        {
            Size = new Size(240, 280);
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // Docking is laid out from the last control added to the first: the menu takes the
            // bottom, then the label and the bar stack at the top, and the list fills what
            // remains.
            Controls.Add(errorList);
            Controls.Add(progressBar);
            Controls.Add(progressLabel);
            Controls.Add(menu);
            // Creating the handle here binds the form to the constructing thread, so calls
            // marshalled before Display has shown it have a thread to run on.
            CreateHandle();
        }

        public string Title
        {
            get { return Text; }
            set { InvokeIfRequired(() => Text = value); }
        }

        public string ProgressText
        {
            get { return progressLabel.Text; }
            set { InvokeIfRequired(() => progressLabel.Text = value); }
        }

        public ProgressStyle Style
        {
            get { return style; }
            set
            {
                // The requested style is kept in a field so the getter needn't read the control;
                // any value other than Continuous shows a marquee.
                style = value;
                InvokeIfRequired(() => progressBar.Style = value == ProgressStyle.Continuous ? ProgressBarStyle.Continuous : ProgressBarStyle.Marquee);
            }
        }

        public int MaxProgress
        {
            get { return progressBar.Maximum; }
            set { InvokeIfRequired(() => progressBar.Maximum = value); }
        }

        public int Progress
        {
            get { return progressBar.Value; }
            // Values above Maximum are clamped, e.g. 150 with Maximum 100 shows 100.
            set { InvokeIfRequired(() => progressBar.Value = Math.Min(value, progressBar.Maximum)); }
        }

        public bool Canceled
        {
            get { return canceled; }
            set { canceled = value; }
        }

        public bool ProgressDisplayVisible
        {
            get { return progressBar.Visible; }
            // The chained assignment sets both the bar and the label; the getter reports the bar
            // only.
            set { InvokeIfRequired(() => progressBar.Visible = progressLabel.Visible = value); }
        }

        public void Display()
        {
            InvokeIfRequired(Show);
        }

        public void Add(Error error)
        {
            // The error is recorded before its message is queued for the list, so Count may
            // already include an error not yet shown.
            lock (errors)
                errors.Add(error);
            InvokeIfRequired(() => errorList.Items.Add(error.Message));
        }

        public DialogMenuViewModel AddMenu(string text, Action action)
        {
            var model = new DialogMenuViewModel();
            // The button is made on the form's thread; the model is returned either way.
            InvokeIfRequired(() =>
            {
                model.Button = new Button { Text = text, AutoSize = true };
                // The action runs on the UI thread for each click.
                model.Button.Click += (sender, e) => action();
                menu.Controls.Add(model.Button);
            });
            return model;
        }

        public new void Close()
        {
            // new hides Form.Close so a close from a worker thread is marshalled; a call through a
            // Form reference bypasses this.
            InvokeIfRequired(() => base.Close());
        }

        public IEnumerator<Error> GetEnumerator()
        {
            lock (errors)
                return new List<Error>(errors).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count
        {
            get { lock (errors) return errors.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public Error this[int index]
        {
            get { lock (errors) return errors[index]; }
            // Replacing an entry is refused like Insert and the removers.
            set { throw new NotSupportedException(); }
        }

        public int IndexOf(Error item)
        {
            lock (errors)
                return errors.IndexOf(item);
        }

        public bool Contains(Error item)
        {
            // Equality is that of List.IndexOf, i.e. Error's Equals.
            return IndexOf(item) >= 0;
        }

        public void CopyTo(Error[] array, int arrayIndex)
        {
            lock (errors)
                errors.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// The errors shown stay: only Add changes the list.
        /// </summary>
        public void Insert(int index, Error item)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        public bool Remove(Error item)
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }
    }
}

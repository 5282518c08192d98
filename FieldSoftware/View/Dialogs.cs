/*
 * Defines the text and selection dialogs the program uses and their WinForms implementation.
 * Callers either use the interfaces directly, passing an ISynchronizer owner so the dialog is
 * built on that owner's thread, or go through the static helpers that fetch the owner or the
 * displayer from the container. DialogDisplayer builds each dialog as a modal form with its
 * caption drawn as a navy label inside the form, and maps the pressed button back to a
 * TextDialogResult. For a selection it returns the chosen item or default(T). Show also moves
 * itself to the first open form's thread when it is called from another thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.IocContainer;

namespace CalvaVo.FieldSoftware.View
{
    /// <summary>
    /// Several names share a value: OK, Ok and Close are all 1, and YesNo and AffirmativeNegative
    /// are both 3.
    /// </summary>
    [Flags]
    public enum TextDialogButtons
    {
        OK = 1,
        Ok = OK,
        Close = OK,
        Yes = 2,
        No = 4,
        YesNo = Yes | No,
        AffirmativeNegative = YesNo
    }

    public enum TextDialogResult
    {
        OK,
        Yes,
        No
    }

    /// <summary>
    /// Shows a message and waits for the user's answer; ShowOn shows it on the owner's thread.
    /// </summary>
    public interface ITextDialogDisplayer
    {
        TextDialogResult Show(string text, string caption);
        TextDialogResult Show(string text, string caption, TextDialogButtons buttons);
        TextDialogResult ShowOn(ISynchronizer owner, string text, string caption);
        TextDialogResult ShowOn(ISynchronizer owner, string text, string caption, TextDialogButtons buttons);
    }

    /// <summary>
    /// Lets the user pick one of the items; the default value when the user cancels.
    /// </summary>
    public interface ISelectionDialogDisplayer
    {
        T Select<T>(ISynchronizer owner, string caption, IEnumerable<T> items, T selected = default(T));
    }

    public static class SelectionDialogDisplayerExtensions
    {
        /// <summary>
        /// Select shown over the main window.
        /// </summary>
        public static T Select<T>(this ISelectionDialogDisplayer displayer, string caption, IEnumerable<T> items, T selected)
        {
            // The owner is whatever IView the container resolves, and the dialog is run through
            // its Invoke.
            return displayer.Select(Container.Instance.GetInstance<IView>(), caption, items, selected);
        }
    }

    public static class TextDialog
    {
        public static void ShowOn(IView owner, string text, string caption)
        {
            // The answer is discarded, so this suits OK-only notices.
            Container.Instance.GetInstance<ITextDialogDisplayer>().ShowOn(owner, text, caption);
        }
    }

    /// <summary>
    /// The WinForms dialogs: message boxes and a list to choose from.
    /// </summary>
    public class DialogDisplayer : ITextDialogDisplayer, ISelectionDialogDisplayer
    {
        public TextDialogResult Show(string text, string caption)
        {
            return Show(text, caption, TextDialogButtons.OK);
        }

        /// <summary>
        /// The caption is drawn at the top of the dialog, as the shell draws its title: a window
        /// manager's title bar may not be there to show it.
        /// </summary>
        public TextDialogResult Show(string text, string caption, TextDialogButtons buttons)
        {
            // Shown from a thread of its own (a watcher), the dialog is the main window's.
            var main = Application.OpenForms.Cast<Form>().FirstOrDefault();
            // Called off the UI thread, Show re-enters itself through Invoke on the first open
            // form and returns that call's answer; with no open form it builds the dialog on the
            // calling thread.
            if (main != null && main.InvokeRequired)
                return (TextDialogResult)main.Invoke((Func<TextDialogResult>)(() => Show(text, caption, buttons)));
            // Yes and No appear only when both bits are set: buttons = Yes (2) gives 2 & 3 = 2, so
            // only OK is shown.
            var answers = (buttons & TextDialogButtons.YesNo) == TextDialogButtons.YesNo ? new[] { DialogResult.Yes, DialogResult.No } : new[] { DialogResult.OK };
            // With no control box the dialog is answered through its buttons or through Enter and
            // Escape.
            using (var form = new Form { Text = caption, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, ControlBox = false, BackColor = Color.Navy, Padding = new Padding(2) })
            {
                var message = new Label { Text = text, Dock = DockStyle.Fill, Padding = new Padding(4), BackColor = SystemColors.Control };
                var keys = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, BackColor = SystemColors.Control };
                foreach (var answer in answers)
                    keys.Controls.Add(new Button { Text = answer.ToString(), DialogResult = answer });
                // The fill label is added first so the caption and the button row, added later,
                // are docked first and the message takes the space left between them.
                form.Controls.Add(message);
                form.Controls.Add(new Label { Text = caption, Dock = DockStyle.Top, Height = 24, BackColor = Color.Navy, ForeColor = Color.White, TextAlign = ContentAlignment.MiddleLeft, Font = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold) });
                form.Controls.Add(keys);
                // Enter picks the first button (OK or Yes) and Escape the last (OK or No); with
                // one button both give OK.
                form.AcceptButton = (IButtonControl)keys.Controls[0];
                form.CancelButton = (IButtonControl)keys.Controls[answers.Length - 1];
                // Height is the message wrapped at 292 pixels plus 76 for the caption, the button
                // row and the padding; a message measuring 30 gives a client height of 106.
                form.ClientSize = new Size(300, TextRenderer.MeasureText(text, message.Font, new Size(292, 0), TextFormatFlags.WordBreak).Height + 76);
                var result = form.ShowDialog();
                // Any result other than Yes or No counts as OK.
                return result == DialogResult.Yes ? TextDialogResult.Yes : result == DialogResult.No ? TextDialogResult.No : TextDialogResult.OK;
            }
        }

        public TextDialogResult ShowOn(ISynchronizer owner, string text, string caption)
        {
            return ShowOn(owner, text, caption, TextDialogButtons.OK);
        }

        public TextDialogResult ShowOn(ISynchronizer owner, string text, string caption, TextDialogButtons buttons)
        {
            // OK stays the answer if the invoked action has not set result by the time Invoke
            // returns.
            var result = TextDialogResult.OK;
            owner.Invoke(() => result = Show(text, caption, buttons));
            return result;
        }

        public T Select<T>(ISynchronizer owner, string caption, IEnumerable<T> items, T selected)
        {
            // default(T) is returned on Cancel, when the dialog is closed with nothing selected,
            // and for an empty list.
            var result = default(T);
            owner.Invoke(() =>
            {
                using (var form = new Form { Text = caption, Size = new Size(240, 300), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen })
                {
                    var list = new ListBox { Dock = DockStyle.Fill };
                    var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
                    var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                    var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                    buttons.Controls.AddRange(new Control[] { cancel, ok });
                    form.Controls.Add(list);
                    form.Controls.Add(buttons);
                    form.AcceptButton = ok;
                    form.CancelButton = cancel;
                    var values = items.ToList();
                    foreach (var item in values)
                        list.Items.Add((object)item ?? string.Empty); // a null item is the list's no-choice line
                    // IndexOf uses default equality and takes the first equal item; a selected
                    // value that is not in the list gives -1, so nothing is preselected.
                    list.SelectedIndex = values.IndexOf(selected);
                    // Setting the form's DialogResult closes the modal form, so a double-click
                    // acts like pressing OK.
                    list.DoubleClick += (sender, e) => form.DialogResult = DialogResult.OK;
                    // The item is taken from the copied list by index, so choosing the empty line
                    // of a null item returns null.
                    if (form.ShowDialog() == DialogResult.OK && list.SelectedIndex >= 0)
                        result = values[list.SelectedIndex];
                }
            });
            return result;
        }
    }
}

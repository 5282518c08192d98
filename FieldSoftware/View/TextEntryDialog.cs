/*
 * Asks the user for a line of text in a modal dialog shown on the owner's thread, returning the
 * text or null on cancel. TextEntryDialogDisplayer is both the displayer and the ITextEntryDialog
 * the setup callback fills in. Each ShowOn resets the mask and validator, runs the setup, then
 * builds the form from the resulting properties. The configuration class maps the displayer
 * interface to this class.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.IocContainer;

namespace CalvaVo.FieldSoftware.View
{
    /// <summary>
    /// The text entry dialog as its caller sets it up: the prompt, the title, the first value, and
    /// the test the value must pass before OK closes it.
    /// </summary>
    public interface ITextEntryDialog
    {
        bool PasswordMaskEnabled { get; set; }
        string Text { get; set; }
        string Title { get; set; }
        string Value { get; set; }
        Func<bool> Validate { get; set; }
    }

    /// <summary>
    /// Asks the user for a line of text; null when the user cancels.
    /// </summary>
    public interface ITextEntryDialogDisplayer
    {
        string ShowOn(ISynchronizer owner, Action<ITextEntryDialog> setup);
        string ShowOn(ISynchronizer owner, string text, string title, string value);
    }

    public class TextEntryDialogDisplayer : ITextEntryDialogDisplayer, ITextEntryDialog
    {
        public bool PasswordMaskEnabled { get; set; }
        public string Text { get; set; }
        public string Title { get; set; }
        public string Value { get; set; }
        public Func<bool> Validate { get; set; }

        public string ShowOn(ISynchronizer owner, string text, string title, string value)
        {
            return ShowOn(owner, dialog =>
            {
                dialog.Text = text;
                dialog.Title = title;
                dialog.Value = value;
            });
        }

        public string ShowOn(ISynchronizer owner, Action<ITextEntryDialog> setup)
        {
            PasswordMaskEnabled = false;
            // Reset before setup so an earlier call's mask and validator don't carry over; Text,
            // Title and Value are not reset, so a setup that leaves them keeps the previous
            // values.
            Validate = () => true;
            setup(this);
            string result = null;
            // result is only set inside the invoked callback, after the dialog closes.
            owner.Invoke(() =>
            {
                using (var form = new BaseForm { Text = Title, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, ClientSize = new Size(240, 110) })
                {
                    var prompt = new Label { Text = Text, Location = new Point(6, 6), Size = new Size(228, 20) };
                    var box = new TextBox { Text = Value, Location = new Point(6, 30), Width = 228, UseSystemPasswordChar = PasswordMaskEnabled };
                    var ok = new Button { Text = "OK", Location = new Point(78, 70) };
                    // Cancel carries DialogResult.Cancel and closes the dialog itself; OK has
                    // none, so only its handler can close it.
                    var cancel = new Button { Text = "Cancel", Location = new Point(159, 70), DialogResult = DialogResult.Cancel };
                    ok.Click += (sender, e) =>
                    {
                        // Value is set first so the validator can read the typed text; when it
                        // returns false the dialog stays open with Value already changed.
                        Value = box.Text;
                        if (Validate())
                            form.DialogResult = DialogResult.OK;
                    };
                    form.Controls.AddRange(new Control[] { prompt, box, ok, cancel });
                    // Enter clicks OK, going through validation, and Escape clicks Cancel.
                    form.AcceptButton = ok;
                    form.CancelButton = cancel;
                    // Closing by the window's close box also gives Cancel, leaving result null.
                    if (form.ShowDialog() == DialogResult.OK)
                        result = Value;
                }
            });
            return result;
        }
    }

    internal class TextEntryDialogConfiguration : ConfigurationExpression
    {
        public TextEntryDialogConfiguration()
        {
            For<ITextEntryDialogDisplayer>().Use<TextEntryDialogDisplayer>();
        }
    }
}

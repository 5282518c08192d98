/*
 * Shows a modal message whose buttons the caller defines. The extension creates the dialog, lets
 * the setup callback add entries with AddMenu, and then builds and shows the form through the
 * owner's Invoke. Each button runs its entry's action and closes the form once some action has set
 * DialogResult. The answer is that DialogResult, or OK when none was set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaVo.FieldSoftware.View
{
    /// <summary>
    /// A text dialog whose answers are the caller's own: each AddMenu is a button running its
    /// action; the dialog closes once an action has set DialogResult.
    /// </summary>
    public interface IMenuTextDialog
    {
        void AddMenu(string text, Action action);
        /// <summary>
        /// Null keeps the dialog open after a button's action has run.
        /// </summary>
        TextDialogResult? DialogResult { get; set; }
    }

    public static class MenuTextDialogExtensions
    {
        public static TextDialogResult ShowOn(this ITextDialogDisplayer displayer, ISynchronizer owner, string text, string caption, Action<IMenuTextDialog> setup)
        {
            var dialog = new MenuTextDialog();
            setup(dialog);
            // OK is returned if the invoked action has not set result by the time Invoke returns.
            var result = TextDialogResult.OK;
            owner.Invoke(() => result = dialog.Show(text, caption));
            return result;
        }

        private class MenuTextDialog : IMenuTextDialog
        {
            /// <summary>
            /// A list keeps the buttons in AddMenu order and allows duplicate texts.
            /// </summary>
            private readonly List<KeyValuePair<string, Action>> menus = new List<KeyValuePair<string, Action>>();

            public TextDialogResult? DialogResult { get; set; }

            public void AddMenu(string text, Action action)
            {
                menus.Add(new KeyValuePair<string, Action>(text, action));
            }

            public TextDialogResult Show(string text, string caption)
            {
                // The form has no close box, and with no entries added it has no buttons to press
                // either.
                using (var form = new Form { Text = caption, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, ControlBox = false, ClientSize = new Size(300, 140) })
                {
                    var keys = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32 };
                    foreach (var menu in menus)
                    {
                        var action = menu.Value;
                        var button = new Button { Text = menu.Key };
                        button.Click += (sender, e) =>
                        {
                            action();
                            // An action that leaves DialogResult null keeps the dialog open for
                            // another choice.
                            if (DialogResult.HasValue)
                                form.Close();
                        };
                        keys.Controls.Add(button);
                    }
                    // The message is added before the caption and the button row so those dock
                    // first and it fills the rest.
                    form.Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, Padding = new Padding(4) });
                    form.Controls.Add(new Label { Text = caption, Dock = DockStyle.Top, Height = 24, BackColor = Color.Navy, ForeColor = Color.White, TextAlign = ContentAlignment.MiddleLeft });
                    form.Controls.Add(keys);
                    form.ShowDialog();
                }
                // A null result falls back to OK.
                return DialogResult ?? TextDialogResult.OK;
            }
        }
    }
}

/*
 * Text box that shows an italic prompt, gray by default, while empty and unfocused, and reports
 * empty Text while that prompt is displayed. The private UsePrompt flag switches font style and
 * color; the ForeColor override remembers the last non-prompt color so it can be restored. Key
 * presses clear the prompt before the first printable character lands, and key-up, losing focus or
 * reparenting bring the prompt back when the text is empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.RouteReading.Domain;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public class WaterMarkTextBox : TextBox
    {

        private Color normalColor;
        private Color promptColor;
        private string textPrompt;

        public WaterMarkTextBox()
        {
            textPrompt = Domain.Properties.Resources.Enter_Reading;
            promptColor = Color.Gray;
        }

        public Color PromptColor
        {
            get { return promptColor; }
            set
            {
                if (promptColor != value)
                {
                    promptColor = value;
                    if (UsePrompt) ForeColor = value;
                }
            }
        }
        public string TextPrompt
        {
            get { return textPrompt; }
            set
            {
                textPrompt = value;
                if (UsePrompt && !String.IsNullOrEmpty(textPrompt)) Text = value;
            }
        }
        private bool usePrompt;
        private bool UsePrompt
        {
            get { return usePrompt; }
            set
            {
                usePrompt = value;
                if (usePrompt)
                {
                    Font = new Font(Font.Name, Font.Size, FontStyle.Italic);
                    ForeColor = promptColor;
                }
                else
                {
                    Font = new Font(Font.Name, Font.Size, FontStyle.Regular);
                    ForeColor = normalColor;
                }
            }
        }

        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                // Only colors set outside prompt mode are stored as normalColor, so switching the
                // prompt off restores that color rather than promptColor.
                if (!UsePrompt) normalColor = value;
                base.ForeColor = value;
            }
        }

        public override string Text
        {
            get
            {
                // Callers and data bindings see an empty string instead of the prompt text.
                if (UsePrompt) return string.Empty;
                return base.Text;
            }
            set
            {
                if (UsePrompt && !String.IsNullOrEmpty(value) && value != TextPrompt)
                    UsePrompt = false;
                // Empty text on an unfocused box with a non-empty prompt turns prompt mode on and
                // re-enters this setter with the prompt; since UsePrompt is then true and the
                // value equals TextPrompt, the recursion ends at base.Text.
                if (String.IsNullOrEmpty(value) && !Focused && !String.IsNullOrEmpty(textPrompt))
                {
                    UsePrompt = true;
                    Text = TextPrompt;
                }
                else
                    base.Text = value;
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (IsDisposed) return;
            if (UsePrompt)
            {
                // Control characters such as backspace are swallowed while the prompt shows, so
                // they cannot edit the prompt text.
                e.Handled = Char.IsControl(e.KeyChar);
                if (!e.Handled)
                {
                    base.OnKeyPress(e);
                    if (!e.Handled)
                    {
                        // If no KeyPress subscriber handled the character, the prompt text is
                        // cleared so the typed character does not mix with it.
                        UsePrompt = false;
                        Text = String.Empty;
                    }
                }
            }
            else
                base.OnKeyPress(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (!UsePrompt && String.IsNullOrEmpty(Text))
            {
                UsePrompt = true;
                Text = TextPrompt;
                SelectionStart = TextPrompt.Length;
            }
        }
        protected override void OnLostFocus(EventArgs e)
        {
            if (TextLength == 0 || Text == TextPrompt)
            {
                UsePrompt = true;
                Text = TextPrompt;
            }
            base.OnLostFocus(e);
        }

        protected override void OnParentChanged(EventArgs e)
        {
            if (String.IsNullOrEmpty(Text))
            {
                UsePrompt = true;
                Text = TextPrompt;
            }
            base.OnParentChanged(e);
        }
    }
}

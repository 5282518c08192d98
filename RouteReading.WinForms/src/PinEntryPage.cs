/*
 * Takes the reader's PIN and lists the steps of the route's start. The PIN box is bound to the
 * model's PIN on every keystroke, and the steps list shows or hides with ShowProgress. Enter in
 * the box clicks the OK button, so EnterButtonPressesd fires for a tap or a key. Steps are drawn
 * by the nested StepRenderer, which expects each item to be a RenderedProgressStep. The Add
 * override sets focus on the PIN box once the base class has placed the page.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    /// <summary>
    /// The reader's PIN, typed and confirmed with Enter; under it the steps of the route's start
    /// (PinEntryPageModel.ShowProgress), each with its icon.
    /// </summary>
    public class PinEntryPage : BaseUserControl, IPinEntryPage
    {
        private readonly BindingSource bsDataContext = new BindingSource();
        private readonly Label lblPin = new Label { Dock = DockStyle.Top, Height = 24 };
        /// <summary>
        /// MaxLength limits only what the user types; text set through the binding is not cut to 7
        /// characters.
        /// </summary>
        private readonly TextBox txtPin = new TextBox { Dock = DockStyle.Top, MaxLength = 7, Font = new Font("Tahoma", 14F) };
        private readonly Button btnEnter = new Button { Dock = DockStyle.Top, Height = 32 };
        private readonly MenuListBox stepsList = new MenuListBox { Dock = DockStyle.Fill };

        public PinEntryPage()
        {
            bsDataContext.DataSource = typeof(CalvaVo.FieldSoftware.RouteReading.Model.PinEntryPageModel);
            lblPin.Text = Resources.PinEntry_Title;
            btnEnter.Text = Resources.Ok;
            stepsList.DefaultItemRenderer = new StepRenderer();
            txtPin.DataBindings.Add(new Binding("Text", bsDataContext, "PIN", true, DataSourceUpdateMode.OnPropertyChanged));
            // The list's visibility follows ShowProgress one-way, so the model decides when the
            // steps appear.
            stepsList.DataBindings.Add(new Binding("Visible", bsDataContext, "ShowProgress", true, DataSourceUpdateMode.Never));
            txtPin.KeyDown += (sender, e) =>
            {
                // PerformClick raises btnEnter.Click, so EnterButtonPressesd handlers run just as
                // for a tap.
                if (e.KeyCode == Keys.Enter)
                    btnEnter.PerformClick();
            };
            Controls.Add(stepsList);
            Controls.Add(btnEnter);
            Controls.Add(txtPin);
            Controls.Add(lblPin);
        }

        public object DataContext
        {
            set { InvokeIfRequired(() => bsDataContext.DataSource = value); }
        }

        public object SteppedProgressDataSource
        {
            set { InvokeIfRequired(() => stepsList.DataSource = value); }
        }

        /// <summary>
        /// Hides Control.Invalidate: only calls made through this type or its interface reach it,
        /// and it redraws the list's cached items rather than the whole control.
        /// </summary>
        public new void Invalidate()
        {
            stepsList.UpdateCachedRendering();
        }

        public event EventHandler EnterButtonPressesd
        {
            add { btnEnter.Click += value; }
            remove { btnEnter.Click -= value; }
        }

        /// <summary>
        /// Focus is set only after the base Add, so the box is already placed when it is asked to
        /// take focus.
        /// </summary>
        public override void Add(System.Collections.IList controls)
        {
            base.Add(controls);
            txtPin.Focus();
        }

        /// <summary>
        /// A step of the start: its icon, then its text.
        /// </summary>
        private class StepRenderer : IMenuItemRenderer
        {
            private readonly Font textFont = new Font("Tahoma", 10F, FontStyle.Regular);

            public int ComputeItemHeight(Graphics g, Size clientSize, object item)
            {
                // One text line plus three scaled units above and below. For example, if "A"
                // measures 16 high and g.Scale(6) returns 6, each row is 22 high.
                return (int)g.MeasureString("A", textFont).Height + g.Scale(6);
            }

            public void Render(Graphics graphics, Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet)
            {
                // A direct cast, so any item that is not a RenderedProgressStep throws here.
                var step = (RenderedProgressStep)item;
                // The icon is a square whose side equals the text height.
                var size = (int)graphics.MeasureString("A", textFont).Height;
                if (!string.IsNullOrEmpty(step.IconName))
                    graphics.DrawAlphaImage(components, step.IconName, graphics.Scale(3), verticalOffSet + graphics.Scale(3), size, size);
                // The text starts at the same x whether or not an icon was drawn, so all step
                // texts line up in one column.
                graphics.DrawString(step.Text, textFont, Brushes.Black, size + graphics.Scale(6), verticalOffSet + graphics.Scale(3));
            }
        }
    }
}

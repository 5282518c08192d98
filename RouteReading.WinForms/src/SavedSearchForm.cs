/*
 * Shows the saved searches in a modal dialog. Picking a row sets DialogResult to OK, and Close,
 * either the button or the method, sets Cancel, so Display returns true only for a pick. A hit
 * target laid over each row raises Delete with the row's index and leaves the dialog open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    /// <summary>
    /// The saved searches; a tap on a row picks it, a tap on its cross raises Delete with its
    /// index.
    /// </summary>
    public class SavedSearchForm : BaseForm, ISavedSearchForm
    {
        private readonly MenuListBox searchList = new MenuListBox { Dock = DockStyle.Fill };
        private readonly Button btnClose = new Button { Dock = DockStyle.Bottom, Height = 30 };
        /// <summary>
        /// Backing delegate for Delete, invoked by the hit-target callback.
        /// </summary>
        private EventHandler<EventArgs<int>> delete;

        public SavedSearchForm()
        {
            Text = Resources.Select_Search;
            ClientSize = new Size(320, 372);
            StartPosition = FormStartPosition.CenterScreen;
            btnClose.Text = Resources.Close;
            searchList.DefaultItemRenderer = new SavedSearchMenuRenderer();
            // The graphics object is used only to scale the target's size and place, and is
            // disposed at once.
            using (var g = CreateGraphics())
            {
                var size = g.Scale(20);
                // The square is placed from the form's width when it is built; it does not move if
                // the form is resized later. For example, with a width of 320 and Scale returning
                // its input, it covers x 275 to 295 and y 4 to 24.
                searchList.AddCustomHitTarget(new Rectangle(ClientSize.Width - g.Scale(25) - size, g.Scale(4), size, size), index =>
                {
                    if (delete != null)
                        delete(this, new EventArgs<int>(index));
                });
            }
            // Setting DialogResult while the form is shown modally closes it, which ends Display's
            // ShowDialog call.
            searchList.ItemSelected += (sender, e) => DialogResult = DialogResult.OK;
            btnClose.Click += (sender, e) => DialogResult = DialogResult.Cancel;
            Controls.Add(searchList);
            Controls.Add(btnClose);
        }

        public object DataContext
        {
            set { InvokeIfRequired(() => searchList.DataSource = value); }
        }

        public int SelectedItemIndex
        {
            get { return searchList.SelectedIndex; }
            set { searchList.SelectedIndex = value; }
        }

        public bool Display()
        {
            return ShowDialog() == DialogResult.OK;
        }

        public new void Close()
        {
            // Hides Form.Close: the form closes by setting Cancel, so Display returns false.
            InvokeIfRequired(() => DialogResult = DialogResult.Cancel);
        }

        public new void Invalidate()
        {
            // Hides Control.Invalidate and redraws the list's cached items, for example after a
            // deletion.
            searchList.UpdateCachedRendering();
        }

        public event EventHandler<EventArgs<int>> Delete { add { delete += value; } remove { delete -= value; } }
    }
}

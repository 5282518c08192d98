/*
 * Shows a service's display fields in a modal list. The caller sets DataContext as the list's data
 * source, and each entry is drawn by a DisplayFieldMenuRenderer. Display then blocks until the
 * Close button or the window closes the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    /// <summary>
    /// Every display field of the service, one row each.
    /// </summary>
    public class ViewDisplayFieldsForm : BaseForm, IViewDisplayFieldsForm
    {
        private readonly MenuListBox fieldList = new MenuListBox { Dock = DockStyle.Fill };
        private readonly Button btnClose = new Button { Dock = DockStyle.Bottom, Height = 30 };

        public ViewDisplayFieldsForm()
        {
            Text = Resources.Display_Fields_Options;
            ClientSize = new Size(320, 372);
            StartPosition = FormStartPosition.CenterScreen;
            btnClose.Text = Resources.Close;
            fieldList.DefaultItemRenderer = new DisplayFieldMenuRenderer();
            btnClose.Click += (sender, e) => Close();
            // The button is added after the list, so WinForms docks it first into the bottom strip
            // and the Fill list takes the rest; adding them in the other order would let the list
            // run under the button.
            Controls.Add(fieldList);
            Controls.Add(btnClose);
        }

        public object DataContext
        {
            set { InvokeIfRequired(() => fieldList.DataSource = value); }
        }

        public void Display()
        {
            ShowDialog();
        }
    }
}

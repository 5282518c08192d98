/*
 * Lets the user pick one of the given gas drive circles in a modal dialog run through the
 * synchronizer. The dialog also has a pressure-factor box and, only when a meter direction is
 * passed in, a direction drop-down. It returns a view model with the chosen circle, the parsed
 * factor and the direction. It returns null when the user cancels, selects no circle or types a
 * factor that does not parse. The circles are listed afresh on each Display call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Presenter;

namespace CalvaVo.FieldSoftware.Model
{
    /// <summary>
    /// Carries the dialog's result back to the caller of Display.
    /// </summary>
    public class GasDriveCircleSelectionDialogViewModel
    {
        public GasDriveCircle Selected { get; set; }
        public float PressureFactor { get; set; }
        public Orion.MeterDirection? MeterDirection { get; set; }
    }
}

namespace CalvaVo.FieldSoftware.Orion.Presenter
{
    /// <summary>
    /// Lets the user choose a gas endpoint's drive circle, its pressure factor and, when asked
    /// for, the meter's direction; null when the user cancels.
    /// </summary>
    public class GasDriveCircleSelectionDialogPresenter : BasePresenter
    {
        private readonly ISynchronizer synchronizer;
        private readonly IEnumerable<GasDriveCircle> circles;

        public GasDriveCircleSelectionDialogPresenter(View.IView synchronizer, IEnumerable<GasDriveCircle> circles)
        {
            this.synchronizer = synchronizer;
            this.circles = circles;
        }

        /// <summary>
        /// With no factor given the box shows 1. When editPressureFactor is false the box is
        /// disabled, but its text is still parsed into the result.
        /// </summary>
        public GasDriveCircleSelectionDialogViewModel Display(GasDriveCircle circle = null, float? pressureFactor = null, MeterDirection? meterDirection = null, bool editPressureFactor = true)
        {
            GasDriveCircleSelectionDialogViewModel result = null;
            synchronizer.Invoke(() =>
            {
                using (var form = new Form { Text = "Gas Drive Circle", Size = new Size(260, 300), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen })
                {
                    var values = circles.ToList();
                    var list = new ListBox { Dock = DockStyle.Fill, DisplayMember = "Description" };
                    list.Items.AddRange(values.Cast<object>().ToArray());
                    // FindIndex gives -1 when circle is null or no ID matches, so nothing is
                    // selected; OK then returns null unless the user picks a circle.
                    list.SelectedIndex = values.FindIndex(item => circle != null && item.ID == circle.ID);
                    var fields = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 72 };
                    // Formatting and parsing both use the current culture, so a factor such as 1.5
                    // shown as "1,5" under a comma culture reads back as 1.5.
                    var pressure = new TextBox { Text = (pressureFactor ?? 1f).ToString(CultureInfo.CurrentCulture), Enabled = editPressureFactor, Width = 60 };
                    var direction = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Visible = meterDirection.HasValue, Width = 120 };
                    // Names are added as strings and turned back into the enum by name when the
                    // result is built.
                    direction.Items.AddRange(Enum.GetNames(typeof(MeterDirection)).Distinct().Cast<object>().ToArray());
                    direction.SelectedItem = meterDirection.HasValue ? meterDirection.Value.ToString() : null;
                    var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                    var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                    fields.Controls.AddRange(new Control[] { new Label { Text = "Pressure", AutoSize = true }, pressure, direction, ok, cancel });
                    form.Controls.Add(list);
                    form.Controls.Add(fields);
                    form.AcceptButton = ok;
                    form.CancelButton = cancel;
                    float factor;
                    // For example, OK with "abc" as the pressure gives no result, and so does OK
                    // with no circle selected.
                    if (form.ShowDialog() == DialogResult.OK && list.SelectedIndex >= 0 && float.TryParse(pressure.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out factor))
                    {
                        // When no direction is selected, the passed-in direction is kept, which is
                        // null when the drop-down was hidden.
                        result = new GasDriveCircleSelectionDialogViewModel
                        {
                            Selected = values[list.SelectedIndex],
                            PressureFactor = factor,
                            MeterDirection = direction.SelectedItem == null ? meterDirection : (MeterDirection)Enum.Parse(typeof(MeterDirection), (string)direction.SelectedItem)
                        };
                    }
                }
            });
            // Stays null unless the OK branch built a result.
            return result;
        }
    }
}

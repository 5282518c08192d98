/*
 * Draws a dialog-style title bar with the battery at the right edge: an outline, a small nub, and
 * an inside filled to the handheld's charge, with the control's text in the space to its left. The
 * charge comes from the Linux power-supply folders and is read afresh on each paint, once for the
 * color and once for the fill width. The color thresholds are public and static, so other code can
 * use them without a control. Changing the text or the alignment invalidates the control, and the
 * style flags make resizing repaint too.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace CalvaVo.FieldSoftware.View
{
    /// <summary>
    /// A dialog's title bar: its text, and at the right the handheld's battery, filled to its
    /// charge in the battery's color.
    /// </summary>
    public class BatteryTitleBar : Control
    {
        private HorizontalAlignment textAlignment = HorizontalAlignment.Left;

        public BatteryTitleBar()
        {
            // Owner drawing, double buffered, with no separate background erase; ResizeRedraw
            // repaints on every resize because the battery is placed from the right edge.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = Color.MidnightBlue;
            ForeColor = Color.White;
            Size = new Size(240, 24);
        }

        public HorizontalAlignment TextAlignment
        {
            get { return textAlignment; }
            set
            {
                textAlignment = value;
                // Repaint so the text is drawn again at its new alignment.
                Invalidate();
            }
        }

        /// <summary>
        /// Green above half charge, orange above a fifth, red below.
        /// </summary>
        public static Color GetBatteryColorRepresentation()
        {
            var charge = BatteryCharge();
            // Boundaries fall to the lower color: exactly 0.5 is orange and exactly 0.2 is red.
            return charge > 0.5f ? Color.LimeGreen : charge > 0.2f ? Color.Orange : Color.Red;
        }

        /// <summary>
        /// The charge of the first battery the system lists (/sys/class/power_supply), 0 to 1;
        /// full when there is none.
        /// </summary>
        private static float BatteryCharge()
        {
            const string supplies = "/sys/class/power_supply";
            // With no power-supply folder, for example on a desktop, the bar shows a full battery.
            if (!Directory.Exists(supplies))
                return 1;
            // Folders are sorted by name so the same battery is chosen whatever order the
            // directory listing returns.
            foreach (var supply in Directory.GetDirectories(supplies).OrderBy(item => item))
            {
                var type = Path.Combine(supply, "type");
                var capacity = Path.Combine(supply, "capacity");
                int percent;
                // A supply counts only if its type file reads "Battery" and its capacity parses as
                // an integer; any other supply is skipped.
                if (File.Exists(type) && File.ReadAllText(type).Trim() == "Battery" && File.Exists(capacity)
                    && int.TryParse(File.ReadAllText(capacity).Trim(), out percent))
                    return Math.Max(0, Math.Min(100, percent)) / 100f;
            }
            return 1;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var graphics = e.Graphics;
            // Battery height is the client height less Scale(10), never below 4; if Scale returns
            // its argument, a 24-pixel bar gives 14, centered at top 5.
            var height = Math.Max(ClientSize.Height - graphics.Scale(10), 4);
            // At the default 240 width, unscaled, the battery spans x 214 to 234, and the nub is
            // drawn from its right edge over roughly the middle third of its height.
            var battery = new Rectangle(ClientSize.Width - graphics.Scale(26), (ClientSize.Height - height) / 2, graphics.Scale(20), height);
            using (var background = new SolidBrush(BackColor))
                graphics.FillRectangle(background, ClientRectangle);
            using (var pen = new Pen(ForeColor))
            {
                graphics.DrawRectangle(pen, battery);
                graphics.DrawRectangle(pen, battery.Right, battery.Top + height / 3, graphics.Scale(2), height / 3);
            }
            using (var fill = new SolidBrush(GetBatteryColorRepresentation()))
                graphics.FillRectangle(fill, battery.Left + 2, battery.Top + 2, (int)((battery.Width - 3) * BatteryCharge()), battery.Height - 3);

            var flags = textAlignment == HorizontalAlignment.Center ? TextFormatFlags.HorizontalCenter : textAlignment == HorizontalAlignment.Right ? TextFormatFlags.Right : TextFormatFlags.Left;
            // Text runs from Scale(4) to Scale(4) left of the battery and ends in an ellipsis
            // instead of running under it.
            var textArea = new Rectangle(graphics.Scale(4), 0, battery.Left - graphics.Scale(8), ClientSize.Height);
            TextRenderer.DrawText(graphics, Text, Font, textArea, ForeColor, flags | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}

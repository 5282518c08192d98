using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CalvaVo.FieldSoftware.View
{
    /// <summary>
    /// A button filled from StartColor at the top to EndColor (EndOffset pixels from the bottom),
    /// framed in BorderColor, or BorderColorSelected while it has the focus.
    /// </summary>
    public class GradientFilledButton : Button
    {
        public Color StartColor { get; set; }
        public Color EndColor { get; set; }
        public Color BorderColor { get; set; }
        public Color BorderColorSelected { get; set; }
        public byte EndOffset { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            var bounds = ClientRectangle;
            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;
            using (var brush = new LinearGradientBrush(new Rectangle(0, 0, bounds.Width, System.Math.Max(1, bounds.Height - EndOffset)), Enabled ? StartColor : Color.LightGray, Enabled ? EndColor : Color.Gray, LinearGradientMode.Vertical))
                e.Graphics.FillRectangle(brush, bounds);
            using (var pen = new Pen(Focused ? BorderColorSelected : BorderColor))
                e.Graphics.DrawRectangle(pen, 0, 0, bounds.Width - 1, bounds.Height - 1);
            TextRenderer.DrawText(e.Graphics, Text, Font, bounds, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }
    }
}

using System.Drawing.Drawing2D;

namespace System.Drawing
{
    public static class GraphicsExtensions
    {
        /// <summary>
        /// A length given for 96 dpi, in the graphics' pixels.
        /// </summary>
        public static int Scale(this Graphics graphics, int value)
        {
            return (int)Math.Round(value * graphics.DpiY / 96f);
        }

        /// <summary>
        /// Fills the rectangle as a selected key: the color, lighter towards the top.
        /// </summary>
        public static void DrawVistaStyleKey(this Graphics graphics, Rectangle bounds, Color color)
        {
            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;
            var light = Color.FromArgb((color.R + 255) / 2, (color.G + 255) / 2, (color.B + 255) / 2);
            using (var brush = new LinearGradientBrush(bounds, light, color, LinearGradientMode.Vertical))
                graphics.FillRectangle(brush, bounds);
        }
    }
}

/*
 * Draws each saved-search menu entry as bold item text with an icon near its right edge,
 * highlighting the selected entry. Render measures the row the same way ComputeItemHeight does, so
 * the highlight matches the height reported for that item.
 */
using System;
using CalvaVo.FieldSoftware.View;
using System.Drawing;
using CalvaVo.FieldSoftware.Collections;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public class SavedSearchMenuRenderer : IMenuItemRenderer
    {
        private int totalHeight;
        private Size clientSize;

        public Font TitleFont { get; set; }
        
        public SavedSearchMenuRenderer()
        {
            TitleFont = new Font("Tahoma", 18, FontStyle.Bold);
        }

        #region IMenuItemRenderer Members

        public int ComputeItemHeight(System.Drawing.Graphics g, System.Drawing.Size clientSize, object item)
        {
            // The client size is stored so that Render can make the same measurement call.
            this.clientSize = clientSize;
            // The row height is the measured text height plus a scaled 4-unit padding above and
            // below.
            return (int)g.MeasureString(item.ToString(), TitleFont).Height + (g.Scale(4) * 2);
        }

        public void Render(System.Drawing.Graphics graphics, Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet)
        {
            int height = ComputeItemHeight(graphics, clientSize, item);
            Brush foreBrush = null;

            if (isSelected)
            {
                graphics.DrawVistaStyleKey(new Rectangle(0, verticalOffSet, width, height), Color.FromArgb(20, 121, 200));
                // Each brush is looked up in the shared components cache under its own key, with
                // the lambda creating it for that key.
                foreBrush = components.Get("Selected", () => new SolidBrush(Color.White));
            }
            else
            {
                foreBrush = components.Get("Normal", () => new SolidBrush(Color.Black));
            }

            graphics.DrawString(item.ToString(), TitleFont, foreBrush, graphics.Scale(4), verticalOffSet + (graphics.Scale(4)));
            int iconSize = graphics.Scale(25);
            // The icon is inset one scaled 25-unit gap from the right edge. For example, at width
            // 240 with a scale of 1 it is drawn at x = 190.
            graphics.DrawAlphaImage(components, "ErrorCross.png", width - graphics.Scale(25) - iconSize, verticalOffSet + (graphics.Scale(4)), iconSize, iconSize);
        }

        #endregion
    }
}

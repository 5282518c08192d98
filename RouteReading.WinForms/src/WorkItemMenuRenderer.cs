/*
 * Draws the rows of a menu list for WorkItemViewModel items. ComputeItemHeight measures the fonts
 * on the given Graphics and keeps the row height, padding and icon size in fields. Render
 * recomputes those fields before drawing so its layout matches the measured height. A row has a
 * check icon at the left once the item is completed, title and status lines beside it, and a
 * progress bar along the bottom.
 */
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.View;
using System;
using System.Drawing;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    /// <summary>
    /// Draws one work item row: its title and status text, a green check once it is completed,
    /// and a progress bar under them while it shows progress.
    /// </summary>
    public class WorkItemMenuRenderer : IMenuItemRenderer
    {
        private Font titleFont;
        private Font statusFont;
        private int itemHeight;
        private int scalledPadding;
        private int scalledIconSize;
        private Size clientSize;

        public WorkItemMenuRenderer()
        {
            titleFont = new Font("Tahoma", 12, FontStyle.Bold);
            statusFont = new Font("Tahoma", 9, FontStyle.Regular);
        }

        #region Implementation of IMenuItemRenderer

        public int ComputeItemHeight(Graphics g, Size clientSize, object item)
        {
            this.clientSize = clientSize;
            scalledPadding = g.Scale(4);
            scalledIconSize = (int)g.MeasureString("A", titleFont).Height;
            // Row height is the title line, the status line, the bar, and three paddings (top,
            // between the lines, and under the bar); e.g. with a 20-pixel title line, a 14-pixel
            // status line, 6 for the bar and 4 for padding, the height is 20 + 14 + 6 + 12 = 52.
            itemHeight = scalledIconSize + (int)g.MeasureString("A", statusFont).Height + g.Scale(6) + (scalledPadding * 3);
            return itemHeight;
        }

        public void Render(Graphics graphics, Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet)
        {
            // Remeasures on this Graphics so every position below uses current values; the stored
            // clientSize is passed back because Render is not given one.
            ComputeItemHeight(graphics, clientSize, item);
            var workItem = item as WorkItemViewModel;

            var textBrush = components.Get("NormalText", () => { return new SolidBrush(Color.Black); });
            if (isSelected)
            {
                graphics.DrawVistaStyleKey(new Rectangle(0, verticalOffSet, width, itemHeight), Color.FromArgb(20, 121, 200));
                textBrush = components.Get("Selected", () => { return new SolidBrush(Color.White); });
            }

            if (workItem.IsCompleted)
            {
                graphics.DrawAlphaImage(components, "GreenCheck.png", scalledPadding, scalledPadding + verticalOffSet, scalledIconSize, scalledIconSize);
            }

            var textLeft = scalledIconSize + (scalledPadding * 2);
            graphics.DrawString(workItem.Title, titleFont, textBrush, textLeft, scalledPadding + verticalOffSet);
            graphics.DrawString(workItem.StatusText, statusFont, textBrush, textLeft, scalledPadding * 2 + scalledIconSize + verticalOffSet);

            if (workItem.ProgressVisible && workItem.MaxProgress > 0)
            {
                var bar = new Rectangle(textLeft, verticalOffSet + itemHeight - scalledPadding - graphics.Scale(6), width - textLeft - scalledPadding * 2, graphics.Scale(6));
                graphics.DrawRectangle(Pens.Gray, bar);
                // The fill width is scaled by Progress capped at MaxProgress, so progress past the
                // maximum draws a full bar; e.g. a bar 200 wide with Progress 3 and MaxProgress 4
                // fills 150. The MaxProgress > 0 check above keeps this division from being by
                // zero.
                graphics.FillRectangle(Brushes.Green, bar.X, bar.Y, bar.Width * Math.Min(workItem.Progress, workItem.MaxProgress) / workItem.MaxProgress, bar.Height);
            }
        }
        #endregion
    }
}

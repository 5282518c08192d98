using System;
using System.Drawing;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    /// <summary>
    /// Draws a status indicator row of StatusRetrievalPage: its title in bold (the indicator name
    /// when no title text exists), the start and stop times wrapped below, and a divider line.
    /// </summary>
    public class StatusRetrievalMenuRenderer : IMenuItemRenderer
    {
        private readonly Font titleFont = new Font("Tahoma", 10, FontStyle.Bold);
        private readonly Font descriptionFont = new Font("Tahoma", 8, FontStyle.Regular);
        private int padding;
        private int titleHeight;
        private int descriptionHeight;
        private int textWidth;

        /// <summary>
        /// Kept so Render, which receives no client size, measures the same way.
        /// </summary>
        private Size clientSize;

        public int ComputeItemHeight(Graphics g, Size clientSize, object item)
        {
            this.clientSize = clientSize;
            StatusRetrievalViewModel row = (StatusRetrievalViewModel)item;
            this.padding = g.Scale(3);
            // The text is wrapped to the width left of the scroll bar and the paddings.
            this.textWidth = Math.Max(1, clientSize.Width - g.Scale(25) - this.padding * 3);
            this.titleHeight = (int)Math.Ceiling(g.MeasureString(GetTitle(row), this.titleFont, this.textWidth).Height);
            this.descriptionHeight = (int)Math.Ceiling(g.MeasureString(row.DateTimeDescription ?? string.Empty, this.descriptionFont, this.textWidth).Height);
            return this.padding * 3 + this.titleHeight + this.descriptionHeight;
        }

        public void Render(Graphics g, Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet)
        {
            // The layout fields hold the last item measured, so this item is measured again.
            int height = this.ComputeItemHeight(g, this.clientSize, item);
            StatusRetrievalViewModel row = (StatusRetrievalViewModel)item;
            Brush textBrush = components.Get("TextBrush", () => new SolidBrush(Color.Black));

            if (isSelected)
            {
                g.DrawVistaStyleKey(new Rectangle(0, verticalOffSet, width, height), Color.FromArgb(20, 121, 200));
                textBrush = components.Get("SelectedBrush", () => new SolidBrush(Color.White));
            }

            g.DrawString(GetTitle(row), this.titleFont, textBrush,
                new RectangleF(this.padding * 2, verticalOffSet + this.padding, this.textWidth, this.titleHeight));
            g.DrawString(row.DateTimeDescription ?? string.Empty, this.descriptionFont, textBrush,
                new RectangleF(this.padding * 2, verticalOffSet + this.padding * 2 + this.titleHeight, this.textWidth, this.descriptionHeight));

            Pen divider = components.Get("DividerPen", () => new Pen(Color.Gray));
            g.DrawLine(divider, 5, verticalOffSet + height - 1, width - 1, verticalOffSet + height - 1);
        }

        private static string GetTitle(StatusRetrievalViewModel row)
        {
            return row.Title ?? row.IndicatorName;
        }
    }
}

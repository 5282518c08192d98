/*
 * Draws one search result for a list and also measures its height. ComputeItemHeight stores the
 * padding, icon size, item height and client size in fields. Render calls it again first with the
 * stored client size, so those fields match the item being drawn. Because that state is shared,
 * one instance should serve one list. Items must be ServiceSearchResultListViewModel; any other
 * item gives null from the as-cast and fails on the first member used.
 */
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.View;
using System;
using System.Drawing;
using System.Linq;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    /// <summary>
    /// Draws one search result: the service's icon and title, its status icons at the right, and
    /// its display fields under the title.
    /// </summary>
    public class SearchListItemMenuRenderer : IMenuItemRenderer
    {
        private Font titleFont;
        private Font fieldsFont;
        private int itemHeight;
        private int scalledPadding;
        private int scalledIconSize;
        /// <summary>
        /// Kept from the list's last ComputeItemHeight call because Render is not passed the client
        /// size; it is (0,0) until that first call.
        /// </summary>
        private Size clientSize;

        public SearchListItemMenuRenderer()
        {
            titleFont = new Font("Tahoma", 12, FontStyle.Bold);
            fieldsFont = new Font("Tahoma", 9, FontStyle.Regular);
        }

        #region Implementation of IMenuItemRenderer

        public int ComputeItemHeight(Graphics g, Size clientSize, object item)
        {
            this.clientSize = clientSize;
            var result = item as ServiceSearchResultListViewModel;
            scalledPadding = g.Scale(4);
            scalledIconSize = (int)g.MeasureString("A", titleFont).Height;
            // The fields wrap at the client width less padding on both sides, at least 1 so a very
            // narrow list never gives a zero or negative width.
            var fieldsHeight = (int)g.MeasureString(result.DisplayFields, fieldsFont, Math.Max(1, clientSize.Width - scalledPadding * 2)).Height;
            // Padding goes above the title, between title and fields, and below the fields. For
            // example, an icon of 19, fields of 30 and padding of 4 give 19+30+12 = 61.
            itemHeight = scalledIconSize + fieldsHeight + (scalledPadding * 3);
            return itemHeight;
        }

        public void Render(Graphics graphics, Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet)
        {
            // Recomputes with the stored client size, not the width argument, so the fields hold
            // this item's measurements before any drawing.
            ComputeItemHeight(graphics, clientSize, item);
            var result = item as ServiceSearchResultListViewModel;

            // Brushes are cached in components by key, so each is created once and then reused.
            var textBrush = components.Get("NormalText", () => { return new SolidBrush(Color.Black); });
            if (isSelected)
            {
                graphics.DrawVistaStyleKey(new Rectangle(0, verticalOffSet, width, itemHeight), Color.FromArgb(20, 121, 200));
                textBrush = components.Get("Selected", () => { return new SolidBrush(Color.White); });
            }

            var textLeft = scalledPadding;
            if (!string.IsNullOrEmpty(result.IconResourceName))
            {
                graphics.DrawAlphaImage(components, result.IconResourceName, scalledPadding, scalledPadding + verticalOffSet, scalledIconSize, scalledIconSize);
                textLeft += scalledIconSize + scalledPadding;
            }
            graphics.DrawString(result.ServiceTitle, titleFont, textBrush, textLeft, scalledPadding + verticalOffSet);

            // Status icons are drawn from the right edge leftward, so the list is reversed to keep
            // its last icon rightmost and the icons in their given order.
            var iconLeft = width - scalledPadding - scalledIconSize;
            foreach (var icon in result.StatusIcons.Reverse())
            {
                graphics.DrawAlphaImage(components, icon, iconLeft, scalledPadding + verticalOffSet, scalledIconSize, scalledIconSize);
                iconLeft -= scalledIconSize + scalledPadding;
            }

            // The fields box starts under the title row and is as tall as the item less the icon
            // and three paddings, which is exactly the measured fields height.
            graphics.DrawString(result.DisplayFields, fieldsFont, textBrush, new RectangleF(scalledPadding, scalledPadding * 2 + scalledIconSize + verticalOffSet, width - scalledPadding * 2, itemHeight - scalledIconSize - scalledPadding * 3));
        }
        #endregion
    }
}

/*
 * Draws an InformationMenuListEntry as one line of pieces laid out left to right: an optional
 * icon, the bold Text, the Value and a " - " Percent suffix. ComputeItemHeight sizes the row from
 * the Text's measured height alone and derives a square icon from that height. Render recomputes
 * it with the client size kept from the last call, then places each non-null piece after the
 * previous one. Row height therefore does not depend on Value, Percent or the icon.
 */
using System;
using System.Drawing;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Extensions;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.RouteReading.Extensions;

namespace CalvaVo.FieldSoftware.RouteReading.View {
    public class ProgressPageMenuRenderer : IMenuItemRenderer {
        private Font labelFont;
        private Font valueFont;

        private int itemHeight;
        private int scalledIconWidth;
        private int scalledIconHeight;

        private int scalledLabelWidth;
        private Size clientSize;

        private int scalledPadding;

        /// <summary>
        /// Replaces both the bold label font and the regular value font; the constructor sets 12
        /// points.
        /// </summary>
        public float FontSize {
            set{
               labelFont = new Font("Tahoma", value, FontStyle.Bold);
               valueFont = new Font("Tahoma", value, FontStyle.Regular);
            } 
        }

        public Size IconSize {
            get;
            set;
        }

        public ProgressPageMenuRenderer() {
            FontSize = 12f;
            IconSize = new Size(40, 40);
           
        }

        #region Implementation of IMenuItemRenderer

        public int ComputeItemHeight(Graphics g, Size clientSize, object item) {
            this.clientSize = clientSize;
            var viewModel = item as InformationMenuListEntry;

            scalledPadding = g.Scale(3);
                     
            SizeF labelMeasure = g.MeasureString(viewModel.Text, labelFont);
          
            scalledLabelWidth = (int)labelMeasure.Width;

            itemHeight = scalledPadding * 2 + (int)labelMeasure.Height;


            // The icon is square and one padding smaller than the text height. With text 19 high
            // and padding 3, the row is 25 and the icon is 25 - 9 = 16 on each side.
            scalledIconHeight = itemHeight - (scalledPadding * 3);
            scalledIconWidth = scalledIconHeight;

            return itemHeight;
        }

        public void Render(Graphics graphics, Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet) {
            ComputeItemHeight(graphics, clientSize, item);
            if (item is InformationMenuListEntry) {
                InformationMenuListEntry listEntry = item as InformationMenuListEntry;

                var brush = components.Get("NormalText", () => new SolidBrush(SystemColors.ControlLight.ComputeTextColor()));
                // This is the running x position. Each drawn piece advances it by its width plus
                // one padding, so absent pieces leave no gap.
                var nextElementsXPosition = scalledPadding;

                if (listEntry.Icon != null) {
                    graphics.DrawAlphaImage(components, listEntry.Icon, nextElementsXPosition, verticalOffSet + scalledPadding,  scalledIconWidth, scalledIconHeight);
                    nextElementsXPosition += scalledIconWidth + scalledPadding;
                }

                if (listEntry.Text != null) {
                    graphics.DrawString(listEntry.Text, labelFont, brush, nextElementsXPosition, scalledPadding + verticalOffSet);
                    // The advance uses scalledLabelWidth from the ComputeItemHeight call at the
                    // top of Render.
                    nextElementsXPosition += scalledLabelWidth + scalledPadding;
                }
                if (listEntry.Value != null) {
                    graphics.DrawString(listEntry.Value, valueFont, brush, nextElementsXPosition, scalledPadding + verticalOffSet);
                    // The value is measured here because ComputeItemHeight only measures Text.
                    SizeF valueSize = graphics.MeasureString(listEntry.Value, valueFont);
                    nextElementsXPosition += Convert.ToInt32(scalledPadding + valueSize.Width);
                }
                if (listEntry.Percent != null) {
                    // Percent is formatted with a " - " prefix and drawn last, so the x position
                    // does not advance afterwards.
                    graphics.DrawString(string.Format(" - {0}", listEntry.Percent), valueFont, brush, nextElementsXPosition, scalledPadding + verticalOffSet);
                }



            }
        }

        #endregion
    }
}

/*
 * Draws one row per Route: an optional status icon, then text built from Resources.Of_Completed
 * with the route name, completed count and total count. The height comes from measuring "A", so
 * every row is the same height whatever the route. Render recomputes the height first so padding
 * and icon size are current.
 */
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.View;
using System;
using System.Drawing;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public class SelectRouteMenuRenderer : IMenuItemRenderer
    {
        private Font textFont;
        private int itemHeight;
        private int scalledPadding;
        private int scalledIconWidth;
        private int scalledIconHeight;
        private Size clientSize;
        public SelectRouteMenuRenderer()
        {

            textFont = new Font("Tahoma", 14, FontStyle.Regular);

        }

        #region Implementation of IMenuItemRenderer

        /// <summary>
        /// The icon is a square as tall as the text. With text 23 high and g.Scale(5) = 5, the row
        /// is 23 + 10 = 33.
        /// </summary>
        public int ComputeItemHeight(Graphics g, Size clientSize, object item)
        {
            this.clientSize = clientSize;
            var textHeight = (int)g.MeasureString("A", textFont).Height;
            scalledPadding = g.Scale(5);
            scalledIconHeight = textHeight;
            scalledIconWidth = textHeight;
            
            itemHeight =  textHeight + (scalledPadding * 2);
            return itemHeight;

        }

        public void Render(Graphics graphics, Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet)
        {
            ComputeItemHeight(graphics, clientSize, item);
            // The item must be a Route, because its members are read without a check.
            var route = item as global::CalvaVo.FieldSoftware.RouteReading.Route;

            // Text is black by default, and white on the blue key when the row is selected.
            var textBrush = components.Get("NormalText", () => { return new SolidBrush(Color.Black); });

            if (isSelected)
            {
                graphics.DrawVistaStyleKey(new Rectangle(0, verticalOffSet, width, itemHeight), Color.FromArgb(20, 121, 200));
                textBrush = components.Get("Selected", () => { return new SolidBrush(Color.White); });
            }

            
            // When all services are complete, the green icon wins even if the route is also marked
            // complete. Otherwise the blue icon shows when the route is marked complete. In every
            // other case the name stays empty.
            var iconFile = string.Empty;

            if(route.CompelteServices == route.TotalServices)
            {
                iconFile = "GreenCheck.png";
            }
            else if(route.MarkedAsComplete == true)
            {
                iconFile = "BlueCheck.png";
            }

            graphics.DrawAlphaImage(components, iconFile, scalledPadding, scalledPadding + verticalOffSet, scalledIconWidth, scalledIconHeight);
            
            // The text always starts after the icon width plus two paddings, whether or not an
            // icon was chosen, so the columns line up.
            graphics.DrawString(string.Format(Resources.Of_Completed, route.Name.ToString(), route.CompelteServices.ToString(), route.TotalServices.ToString()) , textFont, textBrush, scalledIconWidth + (scalledPadding * 2), scalledPadding + verticalOffSet);

           
        }
        #endregion
    }
}

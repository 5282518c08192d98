/*
 * Draws one MenuListBox row for a TextEntryDirectionPageViewModel, with the service type
 * description at the left and the trimmed entry direction text near the right edge.
 * ComputeItemHeight measures the strings and stores padding, widths and height in fields, and
 * Render reads those fields. Render therefore calls ComputeItemHeight first for the item it is
 * drawing. Brushes are taken from the shared components cache by key, so they are created once per
 * key and reused.
 */
using System;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware;
using System.Drawing;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public class EntryDirectionMenuRenderer : IMenuItemRenderer
    {
        /// <summary>
        /// These measurement fields are written by ComputeItemHeight and hold values for the last
        /// item measured.
        /// </summary>
        private int itemHeight;
        private int scalledServiceTypeHeight;
        private int scalledServiceTypeWidth;
        private int scalledPadding;
        private Size clientSize;
        public EntryDirectionMenuRenderer()
        {
            ServiceTypeIdFont = new Font("Tahoma", 12, FontStyle.Bold);
            ServiceTypeFont = new Font("Tahoma", 12, FontStyle.Bold);
            DirctionTextFont = new Font("Tahoma", 9, FontStyle.Regular);
            
        }

        private int DirectionTextWidth;

        public Font ServiceTypeIdFont { get; set; }
        public Font ServiceTypeFont { get; set; }

        public Font DirctionTextFont { get; set; }

        #region Implementation of IMenuItemRenderer

        /// <summary>
        /// Row height is three paddings plus the description's height in ServiceTypeIdFont. For
        /// example, if g.Scale(3) gives 3 and the text measures 19 high, the row is 9 + 19 = 28.
        /// </summary>
        public int ComputeItemHeight(Graphics g, Size clientSize, object item)
        {
            this.clientSize = clientSize;
            // The item must be a TextEntryDirectionPageViewModel, because the following lines
            // dereference work.
            var work = item as TextEntryDirectionPageViewModel;
            
            scalledPadding = g.Scale(3);
            scalledServiceTypeWidth = (int)g.MeasureString(work.ServiceTypeDescription, ServiceTypeIdFont).Width;
            scalledServiceTypeHeight = (int)g.MeasureString(work.ServiceTypeDescription, ServiceTypeIdFont).Height;
            DirectionTextWidth = (int)g.MeasureString(work.EntryDirectionText.Trim(), DirctionTextFont).Width;
            var meterNoHiegth = (int)g.MeasureString(work.ServiceTypeDescription, ServiceTypeFont).Height;

            return itemHeight = (scalledPadding * 3) + scalledServiceTypeHeight;
        }

        public void Render(Graphics graphics, Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet)
        {
            // Remeasuring here makes the cached fields match this item. The clientSize passed is
            // the one stored by the previous call.
            ComputeItemHeight(graphics, clientSize, item);

            var work = item as TextEntryDirectionPageViewModel;

            Brush textBrush = null;

            // The highlight needs both isSelected and Selectable, but the direction brush below
            // checks isSelected alone.
            if (isSelected && work.Selectable)
            {
               graphics.DrawVistaStyleKey(new Rectangle(0, verticalOffSet, width, itemHeight), Color.FromArgb(20, 121, 200));
                textBrush = components.Get("Selected", () => { return new SolidBrush(Color.White); });
            }
            else
            {
                
                textBrush = components.Get("Normal", () => { return new SolidBrush(SystemColors.ControlLight.ComputeTextColor()); });
            }

            graphics.DrawString(work.ServiceTypeDescription, ServiceTypeFont, textBrush, scalledPadding, scalledPadding + verticalOffSet);
            // The text ends padding plus Scale(35) short of the right edge. With width 240,
            // padding 3, text width 60 and Scale(35) = 35, x is 240 - 3 - 60 - 35 = 142.
            graphics.DrawString(work.EntryDirectionText.Trim(), DirctionTextFont, isSelected ? components.Get("SelectedBrush", () => { return new SolidBrush(Color.White); }) : components.Get("ValueBrush", () => { return new SolidBrush(Color.Blue); }), width - scalledPadding - DirectionTextWidth - graphics.Scale(35), verticalOffSet + scalledPadding);

        }
        #endregion
    }

}

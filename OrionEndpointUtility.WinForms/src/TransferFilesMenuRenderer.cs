/*
 * Draws one list entry for an extracted profile: a serial number title, a bracketed type label
 * near the right edge and a time range that wraps below the title. ComputeItemHeight measures the
 * entry and stores the heights and client size in fields, and Render re-runs it with the stored
 * client size before drawing, so a height call must come first.
 */
using System;
using System.Drawing;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public class TransferFilesMenuRenderer : IMenuItemRenderer
    {
        /// <summary>
        /// These hold the values from the latest ComputeItemHeight call, which Render reads when
        /// placing the title and time range.
        /// </summary>
        private int descriptionHeightScalled;
        private int titleHeightScalled;
        private int totalHeight;
        private Size clientSize;

        public TransferFilesMenuRenderer()
        {                            
            TimeRangeFont = new Font("Tahoma", 9f);
            SerialNumberFont = new Font("Tahoma", 12f);
            TypeFont = new Font("Tahoma", 9f);
            Padding = 5;
        }

        public Font TimeRangeFont { get; set; }
        public int Padding { get; set; }       
        public Font SerialNumberFont { get; set; }
        public Font TypeFont { get; set; }

        public virtual int ComputeItemHeight(Graphics g, Size clientSize, object item)
        {
            this.clientSize = clientSize;
            // The item must be an ExtractedProfileViewModel; any other object gives null here and
            // the next measuring call throws.
            ExtractedProfileViewModel profile = item as ExtractedProfileViewModel;
            
            int paddingScaled = g.Scale(Padding);
            titleHeightScalled = (int)g.MeasureString(profile.SerialNumber, SerialNumberFont).Height;

            var size = g.MeasureString(profile.TimeRange, TimeRangeFont);
            // The line count is the measured width divided by the usable width and rounded up,
            // times one line height; for example, a 300-wide string in 200 of usable width takes 2
            // lines.
            descriptionHeightScalled =
                (int)(Math.Ceiling(size.Width / 
                (clientSize.Width - (g.Scale(25) + paddingScaled * 4))) * size.Height);

            // For example, a scaled padding of 5, a title of 19 and a time range of 28 give 12.5 +
            // 19 + 28 = 59.5, which truncates to 59.
            return totalHeight = (int)(paddingScaled * 2.5 + titleHeightScalled + descriptionHeightScalled);
        }

        public virtual void Render(Graphics g, Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet)            
        {
            // Re-measuring refreshes the shared heights for this item, since another item may have
            // been measured since.
            ComputeItemHeight(g, clientSize, item);
            ExtractedProfileViewModel profile = item as ExtractedProfileViewModel;
            var brush = components.Get<SolidBrush, IDisposable>("TitleBrush", () => new SolidBrush(Color.Black));
            var descriptionBrush = components.Get<SolidBrush, IDisposable>("DescriptionBrush", () => new SolidBrush(Color.Gray));
            
            string typeText = string.Format("({0})", profile.Type);
            var typeSize = g.MeasureString(typeText, TypeFont);

            var paddingScaled = g.Scale(Padding);

            if (profile.IsArchive)
            {
                g.DrawVistaStyleKey(new Rectangle(0, verticalOffSet, width, totalHeight), Color.FromArgb(234, 234, 234));
            }
            
            // The selection highlight is drawn after the archive shading so it covers it, and
            // white text then replaces both brushes.
            if (isSelected) 
            {
                g.DrawVistaStyleKey(new Rectangle(0, verticalOffSet, width, totalHeight), 
                    Color.FromArgb(20, 121, 200));

                descriptionBrush = brush = components.Get<SolidBrush, IDisposable>("SelectedBrush", () => new SolidBrush(Color.White));
            }
                                                
            g.DrawString(profile.SerialNumber, SerialNumberFont, brush, paddingScaled * 2, verticalOffSet + paddingScaled);

            Rectangle expanderRectangle = new Rectangle(width - g.Scale(35) - paddingScaled, verticalOffSet + paddingScaled * 2 + 3, 
                g.Scale(8), g.Scale(20));

            // The label is right-aligned just left of the expander area by subtracting its own
            // measured width.
            RectangleF typeRectangle = new RectangleF(width - g.Scale(35) - paddingScaled * 2 - expanderRectangle.Width - typeSize.Width, 
                verticalOffSet + paddingScaled + 2, typeSize.Width, typeSize.Height);

            g.DrawString(typeText, TypeFont, descriptionBrush, typeRectangle);

            RectangleF timeRangeRectangle = new RectangleF(paddingScaled * 2, 
                (float)(verticalOffSet + paddingScaled * 1.5 + titleHeightScalled), width - paddingScaled * 4 - g.Scale(25), descriptionHeightScalled);

            g.DrawString(profile.TimeRange, TimeRangeFont, descriptionBrush, timeRangeRectangle);                        
        }
    }
}

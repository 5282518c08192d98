/*
 * Draws one row of a transmitter list: a bold title taken from the item's ToString, then a detail
 * line to its right, either a count for list models or the hours the transmitter has not been
 * heard. ComputeItemHeight stores the row height in a field that Render reuses for the selection
 * highlight, so heights must be computed before rows are rendered.
 */
using System;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.View;
using System.Drawing;
using CalvaVo.FieldSoftware.Orion;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer
{
	public class RepeaterReadRenderer : IMenuItemRenderer
	{
		public RepeaterReadRenderer()
		{
			TitleFont = new Font("Tahoma", 9, FontStyle.Bold);
			DetailsFont = new Font("Tahoma", 7.5f, FontStyle.Regular);
		}

		public Font TitleFont { get; set; }

		public Font DetailsFont { get; set; }

		int itemHeight;

		public int ComputeItemHeight(Graphics measuringGraphics, Size clientSize, object item)
		{
			return itemHeight = measuringGraphics.Scale(32);
		}

		public void Render(Graphics graphics, Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet)
		{
			Brush brush;
			if (isSelected)
			{
				graphics.DrawVistaStyleKey(new Rectangle(0, verticalOffSet, width, itemHeight), Color.FromArgb(20, 121, 200));
				brush = new SolidBrush(Color.White);
			}
			else
			{
				brush = new SolidBrush(Color.Black);
			}

			// The item must be this model type; any other object leaves transmitter null and the
			// ToString call below throws.
			var transmitter = item as OrionSerialRepeaterTransmitterInfoDataModel;

			var title = transmitter.ToString();

			// Draw Title
			graphics.DrawString(title, TitleFont,
				brush, graphics.Scale(4), verticalOffSet + graphics.Scale(4));

			// List models show their Count at Scale(250); other transmitters show Timeout at
			// Scale(150).
			var listItem = transmitter as OrionSerialRepeaterTransmitterListDataModel;
			if (listItem != null)
			{
				var count = listItem.Count;
				graphics.DrawString(string.Format("Count: {0}", count), DetailsFont,
					brush, graphics.Scale(250), verticalOffSet + graphics.Scale(4));
			}
			else
			{
				graphics.DrawString(string.Format("Not heard: {0} hours", transmitter.Timeout), DetailsFont,
					brush, graphics.Scale(150), verticalOffSet + graphics.Scale(4));
			}

			SizeF titleSize = graphics.MeasureString(title, TitleFont);
			graphics.Scale(4);
		}
	}
}

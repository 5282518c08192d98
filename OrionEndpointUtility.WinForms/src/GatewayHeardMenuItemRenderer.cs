/*
 * Draws a menu item for a GatewayHeardViewModel as a full-width band in the model's colour, with
 * the model's text drawn over it in a contrasting colour.
 */
using System;
using System.Drawing;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View {
	public class GatewayHeardMenuItemRenderer : IMenuItemRenderer {
		public GatewayHeardMenuItemRenderer() {
			// One font is made per renderer and reused for every measure and draw call.
			this.font = new Font("Tahoma", 9, FontStyle.Regular);
		}

		#region IMenuItemRenderer Implementation
		/// <summary>
		/// The height is the measured text height plus the scaled padding above and below it; for
		/// example, a padding of 5 and a text height of 14.6 give 10 + 14 = 24, because the cast
		/// drops the fraction.
		/// </summary>
		public int ComputeItemHeight(Graphics g, Size clientSize, object item) {
			GatewayHeardViewModel viewModel = item as GatewayHeardViewModel;
			return g.Scale(5) * 2 + (int)g.MeasureString(viewModel.Text, font).Height;
		}
		
		public void Render(Graphics g, Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet) {
			GatewayHeardViewModel viewModel = item as GatewayHeardViewModel;
			int placementOffset = g.Scale(5);
			// This is worked out the same way as in ComputeItemHeight, so the filled band matches
			// the height the menu reserved for the item.
			int height = placementOffset * 2 + (int)g.MeasureString(viewModel.Text, font).Height;

			using (SolidBrush brush = new SolidBrush(viewModel.Color))
				g.FillRectangle(brush, new Rectangle(0, verticalOffSet, width, height));

			// The text brush is cached under a key that includes its colour, so each contrast
			// colour gets its own brush.
			Color textColor = viewModel.Color.ComputeTextColor();
			g.DrawString(viewModel.Text, font, components.Get("TextBrush" + textColor.ToArgb(), () => new SolidBrush(textColor)),
				placementOffset, placementOffset + verticalOffSet);
		}
		#endregion

		#region Private Instance Fields
		private Font font;
		#endregion
	}
}

using System;
using System.Drawing;
using CalvaVo.FieldSoftware.Collections;

namespace CalvaVo.FieldSoftware.View
{
    /// <summary>
    /// Draws the rows of an owner-drawn list: the height of an item, then the item at its offset.
    /// </summary>
    public interface IMenuItemRenderer
    {
        int ComputeItemHeight(Graphics measuringGraphics, Size clientSize, object item);
        void Render(Graphics graphics, Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet);
    }
}

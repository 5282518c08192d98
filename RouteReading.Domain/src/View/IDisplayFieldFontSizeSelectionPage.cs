/*
 * Child view contract for choosing the display field font size. ChangeFont carries an int, and
 * SelectedIndex can be read or set.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface IDisplayFieldFontSizeSelectionPage : IChildView, IDisposable, IView, ISynchronizer
    {
        object DataContext { set; }

        int SelectedIndex { get; set; }

        event EventHandler<EventArgs<int>> ChangeFont;
    }
}

/*
 * Child view contract for an account page. The presenter pushes state through mostly write-only
 * properties, such as the data context, display field source, font size and icons, and calls
 * FocusReadingEntry. The page raises events for navigation and for opening sub-views.
 */
using System;
using System.Collections.Generic;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface IAccountPage : IChildView, IDisposable, IView, ISynchronizer
    {
        string IsRead { get; set; }

        bool ReverseDirectionalIndicatorVisible { set; }

        string SetTextEntryDirection { set; }

        void SetIcons(IEnumerable<string> left, IEnumerable<string> right);

        object DataContext { set; }

        object DisplayFieldDataSource { set; }

        float DisplayFieldFontSize { set; }

        bool ProcessingManualException { get; set; }

        void FocusReadingEntry();

        /// <summary>
        /// All events carry plain EventArgs, so handlers read state such as IsRead or
        /// ProcessingManualException from the page itself.
        /// </summary>
        event EventHandler ManualReadEntered;

        event EventHandler Next;

        event EventHandler Previous;

        event EventHandler ViewAllDisplayFields;

        event EventHandler ViewException;

        event EventHandler ViewCodes;

        event EventHandler ViewWorkItems;

        event EventHandler ViewStatusIndicators;
    }
}

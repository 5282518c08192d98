/*
 * Contract for the profile transfer page. The ItemSelected and ItemDeselected events carry an int,
 * matching the int entries read back from SelectedFiles. The presenter keeps the selected count
 * text, the archive toggle text and the select-all enabling in sync with the page.
 */
using CalvaVo.FieldSoftware.View;
using System;
using System.Collections.Generic;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public interface ITransferProfilesPage : IChildView, IView, ISynchronizer, IDisposable
    {
        object DataContext { set; }
        bool EnableSelectAll { get; set; }
        event EventHandler<EventArgs<int>> ItemDeselected;
        event EventHandler<EventArgs<int>> ItemSelected;
        string NumberOfSelectedItem { get; set; }
        event EventHandler ShowArchived;
        string ShowArchiveText { get; set; }
        event EventHandler SelectAll;
        IList<int> SelectedFiles { get; }
        void Invalidate();
    }
}

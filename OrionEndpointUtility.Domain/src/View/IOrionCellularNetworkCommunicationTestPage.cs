/*
 * Contract for the cellular network test page: the presenter sets DataContext and writes or clears
 * the output text line by line.
 */
using CalvaVo.FieldSoftware.View;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public interface IOrionCellularNetworkCommunicationTestPage : IChildView, IView, ISynchronizer, IDisposable
    {
        object DataContext { set; }
        void ClearText();
        void WriteLine(string text);
    }
}

/*
 * Contract for a GPS input dialog: the presenter sets DataContext, calls Display and Close, and
 * listens for LockIn and Program.
 */
using CalvaVo.FieldSoftware.View;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    
    public interface IGpsInputDialog : IView, ISynchronizer, IDisposable
    {
        object DataContext { set; }
        event EventHandler LockIn;
        event EventHandler Program;

        void Close();
        void Display();
    }
}

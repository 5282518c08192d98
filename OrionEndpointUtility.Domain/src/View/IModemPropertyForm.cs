/*
 * Contract for a modem properties form: the presenter sets Title, DataContext and SaveEnabled,
 * calls Display, and handles Save.
 */
using CalvaVo.FieldSoftware.View;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public interface IModemPropertyForm : IView, ISynchronizer, IDisposable
    {
        bool SaveEnabled { set; }
        object DataContext { set; }
        string Title { set; }
        void Display();
        event EventHandler Save;
    }
}

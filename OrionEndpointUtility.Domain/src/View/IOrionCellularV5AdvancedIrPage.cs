/*
 * Contract for the cellular V5 advanced IR dialog: shown with Display, bound through DataContext,
 * and raising SetDate and SetRegister.
 */
using CalvaVo.FieldSoftware.View;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public interface IOrionCellularV5AdvancedIrPage : IView, ISynchronizer, IDisposable
    {
        object DataContext { set; }
        void Display();
        event EventHandler SetDate;
        event EventHandler SetRegister;
    }
}

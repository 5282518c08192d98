/*
 * Contract for the cellular startup page, whose state is pushed only through DataContext.
 */
using CalvaVo.FieldSoftware.View;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public interface IOrionCellularStartupPage : IChildView, IView, ISynchronizer, IDisposable
    {
        object DataContext { set; }

    }
}

/*
 * Contract for the third enhanced network installer page, whose state is pushed only through
 * DataContext.
 */
using CalvaVo.FieldSoftware.View;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public interface IOrionMeEnhancedNetworkInstallerThridPage : IChildView, IView, ISynchronizer, IDisposable
    {
        object DataContext { set; }

    }
}

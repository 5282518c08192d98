/*
 * Contract for the first installer page, whose state is pushed only through DataContext.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public interface IOrionMeInstallerFirstPage : IChildView, IView, ISynchronizer, IDisposable
    {
        object DataContext { set; }

    }
}

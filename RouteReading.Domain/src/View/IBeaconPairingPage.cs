/*
 * Child view contract for a beacon pairing page; it exposes only a write-only data context.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface IBeaconPairingPage : IChildView, IDisposable, IView, ISynchronizer
    {
        object DataContext { set; }

    }
}

/*
 * Contract for the splash page: bound through DataContext, raising license, trademark, language
 * selection and PinAccept events.
 */
using CalvaVo.FieldSoftware.View;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public interface ISplashPage : IChildView, IView, ISynchronizer, IDisposable
    {
        object DataContext { set; }
        event EventHandler ViewLicense;
        event EventHandler ViewTrademarks;
        event EventHandler SelectLanguage;
        event EventHandler PinAccept;
    }
}

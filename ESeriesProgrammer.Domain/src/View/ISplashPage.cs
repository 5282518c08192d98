/*
 * Splash page contract: events for license, trademarks, language selection and PIN acceptance,
 * plus a write-only data context.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer.View
{
	public interface ISplashPage : IChildView, ISynchronizer
	{
		event EventHandler ViewLicense;

		event EventHandler ViewTrademarks;

		event EventHandler SelectLanguage;

		event EventHandler PinAccept;

		object DataContext { set; }
	}
}

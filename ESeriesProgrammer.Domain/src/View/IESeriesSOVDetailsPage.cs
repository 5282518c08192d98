/*
 * Details page contract: a write-only data context, an actions flag, and separate events for the
 * open, partial and close buttons.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer.View
{
	public interface IESeriesSOVDetailsPage : IChildView, ISynchronizer
	{
		object DataContext { set; }

		bool ActionsEnabled { set; }

		event EventHandler ButtonOpen;

		event EventHandler ButtonPartial;

		event EventHandler ButtonClose;
	}
}

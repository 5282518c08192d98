/*
 * RF detection page contract: a Start event and a write-only data context.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer.View
{
	public interface IESeriesOrionRFDetectionPage : IChildView, ISynchronizer
	{
		event EventHandler Start;

		object DataContext { set; }
	}
}

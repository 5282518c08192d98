/*
 * Page contract: the presenter handles Read, sets ButtonText, and uses the page as synchronizer.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.ESeriesProgrammer.View
{
	public interface IESeriesOrionIRDetectionPage : IChildView, ISynchronizer
	{
		event EventHandler Read;

		bool ActionsEnabled { set; }

		string ButtonText { set; }

		void FocusRead();
	}
}

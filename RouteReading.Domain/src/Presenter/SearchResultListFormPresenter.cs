/*
 * Shows service search results in a list form, at most 100 of them, and turns a picked row into a
 * ChangeDisplayedService message. Display stores the shown items in Results and builds the view's
 * rows from them in the same order, so OnItemSelected can use the row index. Closing the form and
 * picking a row both dispose the presenter, which unhooks the view's events, then hides and
 * disposes the view.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.RouteReading.Messages;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.View;
using CalvaVo.FieldSoftware.View;
using ChangeDisplayedService = CalvaVo.FieldSoftware.RouteReading.Messages.ChangeDisplayedService;

#endregion

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
	public class SearchResultListFormPresenter :
		BaseSearchResultsPresenter,
		ISearchResultsDisplay
	{
		//State
		ISearchResultListForm _view;
		IMediator _mediator;
		ITextDialogDisplayer _textDialogDisplayer;


		//Constructors
		public SearchResultListFormPresenter(ISearchResultListForm view, IMediator mediator, ITextDialogDisplayer textDialogDisplayer, IContainer container)
			: base(view,container)
		{
			this._view = view;
			this._mediator = mediator;
			_textDialogDisplayer = textDialogDisplayer;
			_view.Close			+= OnClose;
			_view.ItemSelected	+= OnItemSelected;
		}


		//Event handlers
		void OnClose(object sender, System.EventArgs e)
		{
			Dispose();
		}
		void OnItemSelected(object sender, CalvaVo.FieldSoftware.EventArgs<int> e)
		{
			// e.Value is a row index into Results; it matches because the data source is built
			// from Results in order.
			int id = Results[e.Value].Id;
			_mediator.Publish<ChangeDisplayedService>(new ChangeDisplayedService(id));
			Dispose();
		}


		//Implementations of ISearchResultsDisplay
		public void Display(IList<ServiceSearchResult> list)
		{
			// A long list is still shown, not refused: with 250 results the dialog reports 250 and
			// the form lists the first 100.
			if (list.Count > 100)
			{
				_textDialogDisplayer.ShowOn(_view, 
					string.Format(Resources.List_Display_Overlimit_Message, list.Count), 
					Resources.List_Display_Overlimit_Caption, 
					TextDialogButtons.OK
				);
			}
			//We can only display a certain number of items in the form before we start having performance problems.
			//Limiting the number of items displayed is better than simply refusing to display the list at all.
			Results = list.Take(100).ToList();


			// The caption count is the cut-down count, so it never exceeds 100.
			_view.Title = string.Format(Resources.Search_Results_List_Caption, Results.Count);
			// Blank display fields are dropped before joining with ", ", a null StatusIndicators
			// gives no icons, and only complete services get the check icon.
			_view.DataSource = Results.Select(item => new ServiceSearchResultListViewModel()
			{
				DisplayFields		= item.DisplayFields.Where(df => !string.IsNullOrEmpty(df)).DelimitStrings(", "),
				ServiceTitle		= item.ServiceTitle,
				StatusIcons = (item.StatusIndicators == null) ? Enumerable.Empty<string>() : item.StatusIndicators.GetIconNames(),
				IconResourceName	= item.IsComplete ? "GreenCheck.png" : string.Empty
			}).ToList();
			_view.Display();
		}


		//Overrides of BasePresenter
		protected override string ViewName
		{
			get { return "List"; }
		}
		protected override void DisposeManaged()
		{
			if(null != _view)
			{
				_view.Close			-= OnClose;
				_view.ItemSelected	-= OnItemSelected;
				_view.Hide();
				_view.Dispose();
				_view = null;
			}
		}
	}
}

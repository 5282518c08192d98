/*
 * Shows service search results in a grid. Display stores the list as the base Results, gets column
 * labels from the "DisplayFieldLabel" lookup together with the saved column widths, copies five
 * display fields of each result into a DataTable and shows the view. Closing the view and
 * selecting a row both save the current column widths to settings and dispose the presenter.
 * Selecting a row also publishes ChangeDisplayedService with that result's Id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.RouteReading.Messages;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.View;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public class SearchResultGridFormPresenter : BaseSearchResultsPresenter, ISearchResultsDisplay
    {
        private ISearchResultsGridForm view;
        private IMediator mediator;
        private IRouteReadingDataService dataService;
        private RouteReadingSettings settings;

        public SearchResultGridFormPresenter(ISearchResultsGridForm view, IMediator mediator, IRouteReadingDataService dataService, RouteReadingSettings settings, IContainer container)
            : base(view, container)
        {
            this.view = view;
            this.mediator = mediator;
            this.dataService = dataService;
            this.settings = settings;

            this.view.Close += this.OnClose;
            this.view.SelectedService += this.OnSelectService;            
        }

        private void OnClose(object sender, EventArgs e)
        {
            this.settings.SearchGridDisplayWidths = this.view.GetColumnWidths();
            this.settings.Save();
            this.Dispose();
        }

        private void OnSelectService(object sender, EventArgs<int> e)
        {
            // e.Value is a row index into Results. Rows are added in list order, so row 0 maps to
            // the first result.
            int selectedId = this.Results[e.Value].Id;

            // The message is published before the view is disposed below.
            this.mediator.Publish<ChangeDisplayedService>(new ChangeDisplayedService(selectedId));
            this.settings.SearchGridDisplayWidths = this.view.GetColumnWidths();
            this.settings.Save();
            this.Dispose();
        }

        protected override string ViewName
        {
            get
            {
                return "Grid";
            }            
        }

        public void Display(IList<ServiceSearchResult> list)
        {
            this.Results = list;

            this.view.SetDisplayFieldLabels(this.dataService.GetLookup("DisplayFieldLabel").Select(item => item.Value), this.settings.SearchGridDisplayWidths);

            // The five column names match the order of the five values that each Rows.Add below
            // passes by position.
            DataTable gridSource = new DataTable();

            gridSource.Columns.Add("DisplayField1");
            gridSource.Columns.Add("DisplayField2");
            gridSource.Columns.Add("DisplayField3");
            gridSource.Columns.Add("DisplayField4");
            gridSource.Columns.Add("DisplayField5");

            foreach (var item in list)
            {
                gridSource.Rows.Add(item.DisplayField1, item.DisplayField2, item.DisplayField3, item.DisplayField4, item.DisplayField5);
            }

            this.view.DataContext = gridSource;
            // The caption gets the result count. With 12 results, 12 is inserted into the format.
            this.view.Title = string.Format(
                 Resources.Search_Results_Grid_Caption,
                 list.Count);

            this.view.Display();
        }

        /// <summary>
        /// Both event paths have already disposed the presenter, so the null check keeps a later
        /// disposal from touching the view again.
        /// </summary>
        protected override void DisposeManaged()
        {
            if (this.view != null)
            {
                this.view.Close -= this.OnClose;
                this.view.SelectedService -= this.OnSelectService;

                this.view.Hide();
                this.view.Dispose();
                this.view = null;
            }

            if (this.dataService != null)
            {
                // Clearing the reference releases the data service for the rest of this
                // presenter's life.
                this.dataService = null;
            }
        }
    }
}

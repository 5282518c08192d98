/*
 * Shows search results one at a time in a paged form, with previous and next navigation. The
 * constructor reads the five field labels from the DisplayFieldLabel lookup into a view model.
 * Display then stores the results, starts at the first one, fills the model's values and shows the
 * view. Choosing a result publishes ChangeDisplayedService with its id through the mediator.
 * Choosing a result or closing the form disposes the presenter, which unhooks the events and hides
 * and disposes the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVo.FieldSoftware.Decorator;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.RouteReading.Messages;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.View;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.View.Widget;
using CalvaVo.FieldSoftware.View.Xml;
using CalvaVo.FieldSoftware.Xml;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public class SearchResultPagedFormPresenter : BaseSearchResultsPresenter, ISearchResultsDisplay
    {
        private ISearchResultsPagedForm            view;
        private IMediator                          mediator;
        private ServiceSearchResultPagedViewModel  model;

        /// <summary>
        /// Index into Results of the result on screen; Display resets it to zero.
        /// </summary>
        private int currentItem;

        public SearchResultPagedFormPresenter(ISearchResultsPagedForm view, IMediator mediator, IRouteReadingDataService dataService, IContainer container)
            : base(view, container)
        {
            this.view = view;
            this.mediator = mediator;

            model = new ServiceSearchResultPagedViewModel();

            this.view.Close += OnClose;
            this.view.SelectedService += OnSelectService;
            this.view.Next += OnNext;
            this.view.Previous += OnPrevious;

            this.view.ChangeCulture(Resources.Culture);

            // A route with fewer than five labels leaves the last ones blank.
            List<string> labels = dataService.GetLookup("DisplayFieldLabel").Select(item => item.Value).Concat(new string[5]).ToList();
            // Labels after the fifth are ignored, and padding with five nulls means indexes 0 to 4
            // always exist.
            model.DisplayField1 = labels[0];
            model.DisplayField2 = labels[1];
            model.DisplayField3 = labels[2];
            model.DisplayField4 = labels[3];
            model.DisplayField5 = labels[4];
        }

        private void OnClose(object sender, System.EventArgs e)
        {
            Dispose();
        }

        void OnPrevious(object sender, System.EventArgs e)
        {
            if (currentItem > 0)
            {
                currentItem--;
                UpdateDisplay();
            }
        }

        void OnNext(object sender, System.EventArgs e)
        {
            if (currentItem < Results.Count - 1)
            {
                currentItem++;
                UpdateDisplay();
            }
        }

        private void OnSelectService(object sender, System.EventArgs e)
        {
            // Relies on Display having run with at least one result, since it indexes Results at
            // currentItem.
            var id = Results[currentItem].Id;
            mediator.Publish(new ChangeDisplayedService(id));
            Dispose();
        }

        /// <summary>
        /// The list must not be empty: UpdateDisplay reads Results[0] straight away.
        /// </summary>
        public void Display(IList<ServiceSearchResult> list)
        {
            // Results must be assigned before UpdateDisplay, which reads every value from it.
            Results = list;
            view.DataContext = model;

            currentItem = 0;
            UpdateDisplay();

            view.Display();
        }

        private void UpdateDisplay()
        {
            model.DisplayFieldValue1 = Results[currentItem].DisplayField1;
            model.DisplayFieldValue2 = Results[currentItem].DisplayField2;
            model.DisplayFieldValue3 = Results[currentItem].DisplayField3;
            model.DisplayFieldValue4 = Results[currentItem].DisplayField4;
            model.DisplayFieldValue5 = Results[currentItem].DisplayField5;

            model.PreviousEnabled = (currentItem != 0);
            // For three results at index 2, Previous is enabled, Next is disabled and the title
            // reads "3", the localized "of", then "3"; with a single result both buttons are
            // disabled.
            model.NextEnabled = (currentItem < Results.Count - 1) && (Results.Count > 1);
            model.TitleText = string.Format("{0} {1} {2}", currentItem + 1, Resources.of, Results.Count);
            view.Title = model.TitleText;
        }

        /// <summary>
        /// Name of this view returned to the base class.
        /// </summary>
        protected override string ViewName
		{
            get { return "Paged"; }
        }


        /// <summary>
        /// Unsubscribes the handlers added in the constructor before hiding and disposing the view;
        /// the null check makes repeated disposal do nothing.
        /// </summary>
        protected override void DisposeManaged()
        {
            if (view != null)
            {
                view.Close -= OnClose;
                view.Next -= OnNext;
                view.Previous -= OnPrevious;
                view.SelectedService -= OnSelectService;

                view.Hide();
                view.Dispose();
                view = null;
            }
        }
    }
}

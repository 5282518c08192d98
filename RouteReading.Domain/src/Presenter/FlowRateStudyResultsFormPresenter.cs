namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    using System;
    using CalvaVo.FieldSoftware.Presenter;
    using CalvaVo.FieldSoftware.RouteReading.Model;
    using CalvaVo.FieldSoftware.RouteReading.View;
    using CalvaVo.FieldSoftware.View;

    /// <summary>
    /// Presenter for <see cref="IFlowRateStudyResultsForm"/>
    /// </summary>
    public class FlowRateStudyResultsFormPresenter : BasePresenter, IWorkItemResultDisplay, IDisposable
    {
        /// <summary>
        /// The view instance associated with this presenter
        /// </summary>
        private IFlowRateStudyResultsForm view;

        /// <summary>
        /// The view model for this form
        /// </summary>
        private FlowRateStudyResultsViewModel model;

        /// <summary>
        /// Initializes a new instance of the <see cref="FlowRateStudyResultsFormPresenter"/> class.
        /// </summary>
        /// <param name="view">The view instance associated with this presenter</param>
        public FlowRateStudyResultsFormPresenter(IFlowRateStudyResultsForm view)
        {
            this.view = view;
        }

        /// <summary>
        /// Displays the view bound to this presenter
        /// </summary>
        /// <param name="service">The service to display</param>
        public void Display(IWorkItemsForm view, Service service, WorkItemViewModel viewmodel)
        {
            // The view and view model arguments are not used; only the service's flow rate results
            // are shown.
            this.model = new FlowRateStudyResultsViewModel(service.FlowRateResults);
            this.model.Title = Domain.Properties.Resources.Flow_Rate_Study_Results;
            // The synchronizer is set before the DataContext is bound, so property changes raised
            // during binding are routed through the view.
            this.model.Synchronizer = this.view;
            this.view.DataContext = this.model;
            this.view.Display();
        }

        /// <summary>
        /// Handles disposing the managed objects
        /// </summary>
        protected override void DisposeManaged()
        {
            // The null check makes a repeated dispose do nothing.
            if (this.view != null)
            {
                this.view.SafeDispose();
                this.view = null;
            }
        }
    }
}

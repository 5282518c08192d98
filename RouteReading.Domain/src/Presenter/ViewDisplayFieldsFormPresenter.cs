/*
 * Shows every display field of a service. The constructor keeps the settings, the data service and
 * the gas drive and test circles. Each Display builds a DisplayFieldTransformer from them, binds
 * the result of GetAll for the given service as the view's data context and shows the view.
 */
using System.Collections.Generic;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.View;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    using GasDriveCircle = CalvaVo.FieldSoftware.Model.GasDriveCircle;
    using TestCircle = CalvaVo.FieldSoftware.Model.TestCircle;

    public class ViewDisplayFieldsFormPresenter : BasePresenter
    {
        private IViewDisplayFieldsForm view;
        private RouteReadingSettings settings;
        private IRouteReadingDataService dataService;
        private IEnumerable<GasDriveCircle> driveCircles;
        private IEnumerable<TestCircle> testCircles;

        public ViewDisplayFieldsFormPresenter(IViewDisplayFieldsForm view, RouteReadingSettings settings, IRouteReadingDataService dataService, IEnumerable<GasDriveCircle> driveCircles, IEnumerable<TestCircle> testCircles)
        {
            this.view = view;
            this.settings = settings;
            this.dataService = dataService;
            this.driveCircles = driveCircles;
            this.testCircles = testCircles;
        }

        public void Display(Service service)
        {
            // A new transformer is built on each call, so no transformer state carries over
            // between services.
            DisplayFieldTransformer transformer = new DisplayFieldTransformer(this.settings, this.dataService, this.driveCircles, this.testCircles);            
            this.view.DataContext = transformer.GetAll(service);            
            this.view.Display();
        }

        protected override void DisposeManaged()
        {
            // The null check makes repeated disposal harmless.
            if (this.view != null)
            {
                this.view.SafeDispose();
                this.view = null;
            }            
        }
    }
}

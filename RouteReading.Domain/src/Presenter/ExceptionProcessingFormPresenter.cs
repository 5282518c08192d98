/*
 * Drives a form for entering an exception reading on one service. The constructor sets culture and
 * font size, registers a key-up handler and the view's AcceptPrevious, SelectTroubleCode and OK
 * events, and builds a DisplayFieldTransformer from the settings and circle lists. Display must
 * run before any handler that touches the model. Display creates the view model, loads maintenance
 * codes keyed by id, pre-selects the service's maintenance code, binds the model and shows the
 * view. DisposeManaged detaches the same three event handlers before disposing the view.
 */
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.View;
using CalvaVo.FieldSoftware.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public partial class ExceptionProcessingFormPresenter : BasePresenter
    {
        private IExceptionProcessingForm view;
        private IIdentity identity;
        private IMediator mediator;
        private ITextDialogDisplayer textDialogDisplayer;
        private ISelectionDialogDisplayer selectionDialogDisplayer;
        private IRouteReadingDataService dataService;
        private RouteReadingSettings settings;
        private DisplayFieldTransformer displayFieldTransformer;
        /// <summary>
        /// Rebuilt on every Display call from the "MaintenanceCode" lookup. It is null until the
        /// first call.
        /// </summary>
        private IDictionary<int, LookupItem> maintenanceCodes;

        /// <summary>
        /// Created in Display, so OnAcceptPrevious and OnSelectTroubleCode require Display to have
        /// run.
        /// </summary>
        private ExceptionProcessingFormViewModel model;
        private string previouslyEnteredReading;

        public ExceptionProcessingFormPresenter(IExceptionProcessingForm view, IIdentity identity, IMediator mediator, ITextDialogDisplayer textDialogDisplayer, ISelectionDialogDisplayer selectionDialogDisplayer, IRouteReadingDataService dataService, RouteReadingSettings settings, IEnumerable<GasDriveCircle> gasDriveCircles, IEnumerable<TestCircle> testCircles)
        {
            this.view = view;
            this.identity = identity;
            this.mediator = mediator;
            this.textDialogDisplayer = textDialogDisplayer;
            this.selectionDialogDisplayer = selectionDialogDisplayer;
            this.dataService = dataService;
            this.settings = settings;

            view.ChangeCulture(Resources.Culture);
            // Key-up on any of the three listed characters clears the reading.
            view.AddKeyHandler(KeyHandlerType.KeyUpOnly, OnClearReading, 'u', 'Ð', 'Ë');
            view.DisplayFieldFontSize = settings.DisplayFieldFontSize;

            displayFieldTransformer = new DisplayFieldTransformer(settings, dataService, gasDriveCircles, testCircles);
            
            // OK starts disabled. In this class only accepting the previous reading enables it.
            this.view.OkEnabled = false;

            view.AcceptPrevious += OnAcceptPrevious;
            view.SelectTroubleCode += OnSelectTroubleCode;
            view.OK += OnOK;
        }

        public void Display(Service service)
        {
            model = new ExceptionProcessingFormViewModel(service);
            model.ThresholdPreviousVisible = settings.ShowPreviousRead;

            // ToDictionary throws ArgumentException if the lookup holds two items with the same
            // Id.
            maintenanceCodes = dataService.GetLookup("MaintenanceCode").ToDictionary((item) => item.Id);
            // Select a pre-selected trouble code off the service if found.
            var selectedCode = service.Codes.FirstOrDefault((item) => item.Type == MessageCodeType.Maintenance);
            if (selectedCode != null)
            {
                // Only the first maintenance code on the service is used. The indexer throws
                // KeyNotFoundException if that code's Id is missing from the lookup.
                model.TroubleCode = maintenanceCodes[selectedCode.Id];
            }

            model.Synchronizer = view;
            view.DataContext = model;
            // Display fields are computed from the model's service after the model is bound.
            view.DisplayFieldDataSource = displayFieldTransformer.Transform(model.CurrentService);
            view.Display();
        }

        void OnAcceptPrevious(object sender, EventArgs e)
        {
            view.OkEnabled = true;
            // The previous reading becomes the read value and the field is locked, so the user
            // can't edit what was accepted.
            model.Read = model.PreviousReading;
            model.IsReadingReadOnly = true;
            model.PreviousReadingAccepted = true;
        }

        void OnSelectTroubleCode(object sender, EventArgs e)
        {
            var codes = new List<LookupItem>();
            // A blank item with Id -1 is listed first so the user can clear the code. Choosing it
            // sets TroubleCode to null.
            codes.Add(new LookupItem { Id = -1, Value = string.Empty });
            codes.AddRange(maintenanceCodes.Values);

            var result = selectionDialogDisplayer.Select(view, Resources.Select_Trouble_Code, codes, model.TroubleCode);
            // A null result leaves the current code unchanged.
            if (result != null)
            {
                model.TroubleCode = result.Id == -1 ? null : result;
            }
        }

        protected override void DisposeManaged()
        {
            // Guarded so disposal does nothing to a null view.
            if (view != null)
            {
                view.AcceptPrevious -= OnAcceptPrevious;
                view.SelectTroubleCode -= OnSelectTroubleCode;
                view.OK -= OnOK;
                view.SafeDispose();
            }
        }
    }
}

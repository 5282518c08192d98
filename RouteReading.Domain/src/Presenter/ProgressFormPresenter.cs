namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using CalvaVo.FieldSoftware.Orion;
   using CalvaVo.FieldSoftware.Presenter;
   using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
   using CalvaVo.FieldSoftware.RouteReading.Messages;
   using CalvaVo.FieldSoftware.RouteReading.Model;
   using CalvaVo.FieldSoftware.RouteReading.View;
   using CalvaVo.FieldSoftware.Shell.Messages;
   using CalvaVo.FieldSoftware.View;
   using CalvaVo.FieldSoftware.IocContainer;
   
   /// <summary>
   ///   Implements the presenter for the progress tracking form.
   /// </summary>
   public class ProgressFormPresenter : BasePresenter
   {
      /// <summary>
      ///   Specifies the view being implemented by the presenter.
      /// </summary>
      private IProgressForm view;

      /// <summary>
      ///   Specifies the abstraction for the display of the <see cref="ITextDialogDisplayer"/>.
      /// </summary>
      private ITextDialogDisplayer textDialogDisplayer;

      /// <summary>
      ///   Specifies the factory that creates new instances of <see cref="IRouteReadingDataService"/>.
      /// </summary>
      private IRouteReadingDataServiceFactory dataServiceFactory;

      /// <summary>
      ///   Specifies the data service utilized by the view.
      /// </summary>
      private IRouteReadingDataService dataService;

      /// <summary>
      ///   Specifies the search view model used to configure the service search.
      /// </summary>
      private SearchCriteriaFormViewModel searchViewModel;

      /// <summary>
      ///   Specifies the mediator instance utilized for global communication.
      /// </summary>
      private IMediator mediator;

      /// <summary>
      ///   Specifies the container used to resolve service instances.
      /// </summary>
      private IContainer container;

      /// <summary>
      ///   Specifies the route settings to be utilized.
      /// </summary>
      private RouteReadingSettings settings;

      /// <summary>
      ///   Specifies the index of the row where shortcut "details" are located.
      /// </summary>
      private int detailsEntryIndex;

      /// <summary>
      ///   Specifies the model utilized by the view.
      /// </summary>
      private ProgressFormViewModel model;

      #region Constructor

      /// <summary>
      ///   The main constructor.
      /// </summary>
      /// <param name="view">
      ///   Specifies the view.
      /// </param>
      /// <param name="textDialogDisplayer">
      ///   Specifies the object responsible for displaying text dialogs.
      /// </param>
      /// <param name="dataServiceFactory">
      ///   Specifies the factory utilized to create service instances.
      /// </param>
      /// <param name="searchViewModel">
      ///   Specifies the model utilized when performing searches.
      /// </param>
      /// <param name="mediator">
      ///   Specifies the mediator instance utilized for global communication.
      /// </param>
      /// <param name="container">
      ///   Specifies the container used to resolve service instances.
      /// </param>
      /// <param name="settings">
      ///   Specifies the route reading settings
      /// </param>
      public ProgressFormPresenter(
         IProgressForm view, 
         ITextDialogDisplayer textDialogDisplayer, 
         IRouteReadingDataServiceFactory dataServiceFactory, 
         SearchCriteriaFormViewModel searchViewModel, 
         IMediator mediator,
         IContainer container, 
         RouteReadingSettings settings)
      {
         this.view = view;
         this.textDialogDisplayer = textDialogDisplayer;
         this.dataServiceFactory = dataServiceFactory;
         this.searchViewModel = searchViewModel;
         this.mediator = mediator;
         this.container = container;
         this.settings = settings;
         // Reset to -1 by every route selection, before any toggle can be received.
         this.detailsEntryIndex = 0;

         this.mediator.Subscribe<ChangeDisplayedService>(OnChangeDisplayedService);

         this.view.RouteSelected += OnSelectRoute;
         this.view.DetailsToggle += OnDetailsToggle;
         this.view.ViewServices += OnViewServices;
      }

      #endregion

      #region Methods    

      /// <summary>
      ///   Applis the specified exception search to the <see cref="searchViewModel"/> and then
      ///   uses the <see cref="view"/> to display the results of the search.
      /// </summary>
      /// <param name="indicator">
      ///   Specifies the exception being searched for.
      /// </param>
      /// <param name="text">
      ///   Specifies the text description of the exception being searched.
      /// </param>
      private void ApplyExceptionSearch(StatusIndicator indicator, string text)
      {
         // The criterion preselects the requested indicator and text, while the option list lets
         // the user change the exception type afterwards. int.MaxValue is the "any" option. The
         // combined tamper flags use the same value that the Tampers summary row passes in, so
         // that option matches it.
         searchViewModel.Criteria.Add(
            new SearchCriteriaViewModel()
            {
               SelectionVisible = true,
               TextVisible = false,
               SearchBy = "Exception",
               SearchByValue = null,
               Selection = text,
               SelectionLabel = "Value",
               SelectionValue = indicator,
               SelectionOptions = new List<SelectionOption>()
               {
                  new SelectionOption(Resources.Any, int.MaxValue),
                  new SelectionOption(Resources.Any_Tamper, StatusIndicator.MagneticTamper | StatusIndicator.EndpointTamper),
                  new SelectionOption(Resources.Cover_Removal, StatusIndicator.CoverRemoval),
                  new SelectionOption(Resources.Encoder_Error, StatusIndicator.AEE),
                  new SelectionOption(Resources.Endpoint_Low_Battery, StatusIndicator.EndpointEndOfLife),
                  new SelectionOption(Resources.Endpoint_Programmed, StatusIndicator.EndpointProgrammingError),
                  new SelectionOption(Resources.Endpoint_Tamper, StatusIndicator.EndpointTamper),
                  new SelectionOption(Resources.E_Series_Empty_Pipe, StatusIndicator.SensorEmptyPipe),
                  new SelectionOption(Resources.E_Series_Low_Temperature, StatusIndicator.LowTemperature),
                  new SelectionOption(Resources.E_Series_Sensor_Error, StatusIndicator.SensorError),
                  new SelectionOption(Resources.HRE_LCD_Low_Battery, StatusIndicator.RLY),
                  new SelectionOption(Resources.HRE_LCD_Programmed, StatusIndicator.PiggyBackError),
                  new SelectionOption(Resources.HRE_LCD_Removal, StatusIndicator.InvalidMeterMagnet),
                  new SelectionOption(Resources.HRE_LCD_Temperature, StatusIndicator.BackCover),
                  new SelectionOption(Resources.Leak, StatusIndicator.Leak),
                  new SelectionOption(Resources.No_Usage, StatusIndicator.NoFlow),
                  new SelectionOption(Resources.Reverse_Flow, StatusIndicator.ReverseFlow)
               }
            });                       
      } 

      /// <summary>
      ///   Creates an entry in the model.
      /// </summary>
      /// <param name="icon">
      ///   Specifies the icon displayed for the entry.
      /// </param>
      /// <param name="text">
      ///   Specfies the text describing the entry.
      /// </param>
      /// <param name="value">
      ///   Specifies the value for the entry.
      /// </param>
      private void CreateEntry(string icon, string text, int value)
      {
         this.model.Fields.Add(
            new InformationMenuListEntry()
            {
               Icon = icon,
               Text = text,
               Value = value.ToString()
            });
      }

      /// <summary>
      ///   Creates an entry in the model.
      /// </summary>
      /// <param name="icon">
      ///   Specifies the icon displayed for the entry.
      /// </param>
      /// <param name="text">
      ///   Specfies the text describing the entry.
      /// </param>
      /// <param name="total">
      ///   Specifies the total the marked items percentage is based upon.
      /// </param>
      /// <param name="marked">
      ///   Specifies the number of marked items.
      /// </param>
      private void CreateEntry(string icon, string text, int total, int marked)
      {
         // The total is cast to float so the division is not integer division, which would give 0
         // for any partial count. For example, 3 of 12 gives 0.25, which the "P0" format shows as
         // 25 % using culture-specific layout.
         this.model.Fields.Add(
            new InformationMenuListEntry()
            {
               Icon = icon,
               Text = text,
               Value = marked.ToString(), 
               Percent = (marked / (float)total).ToString("P0")
            });
      }

      /// <summary>
      ///   Creates an entry in the model.
      /// </summary>
      /// <param name="icon">
      ///   Specifies the icon displayed for the entry.
      /// </param>
      /// <param name="text">
      ///   Specfies the text describing the entry.
      /// </param>
      /// <param name="total">
      ///   Specifies the total the marked items percentage is based upon.
      /// </param>
      /// <param name="marked">
      ///   Specifies the number of marked items.
      /// </param>
      /// <param name="search">
      ///   Specifies the search action to apply, if any.
      /// </param>
      private void CreateEntry(string icon, string text, int total, int marked, Action search)
      {
         this.model.Fields.Add(
            new InformationMenuListEntry()
            {
               Icon = icon,
               Text = text,
               Value = marked.ToString(),
               Percent = (marked / (float)total).ToString("P0"),
               ApplySearch = search
            });
      }

      /// <summary>
      ///   Creates an entry if the specified item is not zero.
      /// </summary>
      /// <param name="icon">
      ///   Specifies the icon to use for the entry.
      /// </param>
      /// <param name="text">
      ///   Specifies the text for the entry.
      /// </param>
      /// <param name="total">
      ///   Specifies the total.
      /// </param>
      /// <param name="count">
      ///   Specifies the count of exceptions.
      /// </param>
      private void CreateEntryIfNotZero(string icon, string text, int total, int count)
      {
         CreateEntryIfNotZero(icon, text, total, count, null);
      }

      /// <summary>
      ///   Creates an entry if the specified item is not zero.
      /// </summary>
      /// <param name="icon">
      ///   Specifies the icon to use for the entry.
      /// </param>
      /// <param name="text">
      ///   Specifies the text for the entry.
      /// </param>
      /// <param name="total">
      ///   Specifies the total.
      /// </param>
      /// <param name="count">
      ///   Specifies the count of exceptions.
      /// </param>
      /// <param name="searchAction">
      ///   Specifies the associated search action, if any.
      /// </param>
      private void CreateEntryIfNotZero(string icon, string text, int total, int count, Action searchAction)
      {
         // Zero counts are skipped, so the detail list only contains exception types that actually
         // occurred. This is why detail rows can't be found by a fixed index and are instead
         // addressed relative to the separator.
         if (count != 0)
         {
            this.model.Fields.Add(
               new InformationMenuListEntry()
               {
                  Icon = icon,
                  Text = text,
                  Value = count.ToString(),
                  Percent = (count / (float)total).ToString("P0"), 
                  ApplySearch = searchAction
               });
         }
      }
      
      /// <summary>
      ///   Creates a seperator.
      /// </summary>
      /// <param name="icon">
      ///   Specifies the icon for the separator.
      /// </param>
      private void CreateSeperator(string icon)
      {
         this.model.Fields.Add(
            new InformationMenuListEntry()
            {
               Icon = icon,
               Text = Resources.Details
            });

         // The separator's position is remembered because OnDetailsToggle uses it both to
         // recognise the toggle row and as the point after which detail rows are inserted or
         // removed. The separator must therefore always be the last summary row added before any
         // details.
         this.detailsEntryIndex = this.model.Fields.Count - 1;
      }

      /// <summary>
      ///   Displays the progress form.
      /// </summary>
      public void Display()
      {
         // The form is only built and shown when the default database file exists; otherwise this
         // method does nothing.
         var file = dataServiceFactory.DefaultDatabaseLocation();
         if (file.Exists)
         {
            this.dataService = this.dataServiceFactory.CreateDataService(file.FullName);
            this.model = new ProgressFormViewModel();
            this.model.AllRoutes = this.dataService.GetRoutes();
            // Every menu item except the first is the route prefix followed by the route name.
            // OnSelectRoute depends on this prefix to tell routes apart from the "all routes" item
            // inserted at position 0.
            var routeMenu = (from item in this.model.AllRoutes select Resources.Route + item.Name).ToList();
            routeMenu.Insert(0, Resources.All_Routes);
            this.view.SetRouteMenu(routeMenu);
            this.model.Synchronizer = view;
            this.view.DataContext = model;

            // The fields are filled before the data source is bound and the view is shown. This
            // call also sets detailsEntryIndex.
            this.OnSelectRoute(null, null);                                    

            this.view.DisplayFieldDataSource = model.Fields;
            this.view.Display();
         }
      }

      /// <summary>
      ///   Determines if the currently selected route has any details.
      /// </summary>
      /// <returns>
      ///   Returns <b>True</b> if the currently selected route has details, <b>False</b> otherwise.
      /// </returns>
      private bool HasDetails()
      {
         // With no selected route, the check sums every route, so any non-zero exception count
         // anywhere makes the details separator appear.
         if (this.model.SelectedRoute == null)
         {
            return (this.model.AllRoutes.Sum(item => item.CoverRemovals) != 0) ||
               (this.model.AllRoutes.Sum(item => item.EndpointTampers) != 0) ||
               (this.model.AllRoutes.Sum(item => item.EndpointLowBatterys) != 0) ||
               (this.model.AllRoutes.Sum(item => item.EncoderRemovals) != 0) ||
               (this.model.AllRoutes.Sum(item => item.EncoderTemperatures) != 0) ||
               (this.model.AllRoutes.Sum(item => item.EseriesLowTemps) != 0) ||
               (this.model.AllRoutes.Sum(item => item.EncoderEndOfLifes) != 0) ||
               (this.model.AllRoutes.Sum(item => item.NoUsages) != 0) ||
               (this.model.AllRoutes.Sum(item => item.ReverseFlows) != 0) ||
               (this.model.AllRoutes.Sum(item => item.Leaks) != 0) ||
               (this.model.AllRoutes.Sum(item => item.EncoderProgramAlarms) != 0) ||
               (this.model.AllRoutes.Sum(item => item.EndpointProgrammeds) != 0) ||
               (this.model.AllRoutes.Sum(item => item.MagneticTampers) != 0) ||
               (this.model.AllRoutes.Sum(item => item.EseriesSensorErrors) != 0) ||
               (this.model.AllRoutes.Sum(item => item.EseriesEmptyPipes) != 0);
         }
         else
         {
            return (this.model.SelectedRoute.CoverRemovals != 0) ||
               (this.model.SelectedRoute.EndpointTampers != 0) ||
               (this.model.SelectedRoute.EndpointLowBatterys != 0) ||
               (this.model.SelectedRoute.EncoderRemovals != 0) ||
               (this.model.SelectedRoute.EncoderTemperatures != 0) ||
               (this.model.SelectedRoute.EseriesLowTemps != 0) ||
               (this.model.SelectedRoute.EncoderEndOfLifes != 0) ||
               (this.model.SelectedRoute.NoUsages != 0) ||
               (this.model.SelectedRoute.ReverseFlows != 0) ||
               (this.model.SelectedRoute.Leaks != 0) ||
               (this.model.SelectedRoute.EncoderProgramAlarms != 0) ||
               (this.model.SelectedRoute.EndpointProgrammeds != 0) ||
               (this.model.SelectedRoute.MagneticTampers != 0) ||
               (this.model.SelectedRoute.EseriesSensorErrors != 0) ||
               (this.model.SelectedRoute.EseriesEmptyPipes != 0);
         }
      }

      /// <summary>
      ///   Handles to the change view message.
      /// </summary>
      /// <param name="msg">
      ///   Specifies the message received raised.
      /// </param>
      private void OnChangeDisplayedService(ChangeDisplayedService msg)
      {
         // The start service is only recorded and the read page only opened for services that have
         // not yet been serviced. The form closes in both cases.
         if (!msg.Serviced)
         {
            // The third argument reports whether the key already exists, so an existing
            // StartServiceId entry is treated differently from a new one.
            this.dataService.AddMetaData("StartServiceId", msg.ServiceId.ToString(), this.dataService.GetMetaData().ContainsKey("StartServiceId"));
            this.mediator.Publish(new ChangePage("Read Route"));
         }
         
         this.view.Close();
      }

      /// <summary>
      ///   Handles to the details toggle request.
      /// </summary>
      /// <param name="sender">
      ///   Specifies the object sending the request.
      /// </param>
      /// <param name="e">
      ///   Specifies the event arguments.
      /// </param>
      private void OnDetailsToggle(object sender, EventArgs<int> e)
      {
         // Toggle requests for any row other than the details separator are ignored. A value of -1
         // means there is no separator, because OnSelectRoute resets it on every rebuild and
         // CreateSeperator is only called when HasDetails is true.
         if ((this.detailsEntryIndex == -1) || (e.Value != this.detailsEntryIndex))
         {
            return;
         }

         // Collapsing moves the list back to the top before removing rows, so the view is not left
         // positioned on a row that is about to disappear.
         if (this.model.IsExpanded)
         {
            this.model.IsExpanded = false;
            this.view.MoveTo(0);            
            // Rows are removed from the end down to just after the separator. Iterating backwards
            // keeps the remaining indices valid; the summary rows and the separator itself always
            // survive.
            for (int index = this.model.Fields.Count - 1; index > this.detailsEntryIndex; index--)
            {
               this.model.Fields.RemoveAt(index);
            }
         }
         else
         {
            this.model.IsExpanded = true;
            this.PopulateDetails();
            // After expanding, the list scrolls to the separator so the newly added detail rows
            // are shown beneath it.
            this.view.MoveTo(this.detailsEntryIndex);
         }
      }

      /// <summary>
      ///   Handles the select route request.
      /// </summary>
      /// <param name="sender">
      ///   Specifies the object sending the request.
      /// </param>
      /// <param name="e">
      ///   Specifies the event arguments for the request.
      /// </param>
      private void OnSelectRoute(object sender, EventArgs<string> e)
      {
         this.model.Fields.Clear();
         // The index is reset before rebuilding so that a stale index from a previous route can
         // never match a row in the new list. It stays at -1 unless a separator is added below.
         this.detailsEntryIndex = -1;

         // A null event is the initial call from Display and is treated the same as choosing the
         // "all routes" menu item.
         if ((e == null) || string.Equals(e.Value, Resources.All_Routes))
         {
            this.model.SelectedRoute = null;
            this.model.Title = Resources.All_Route_Progress;
            // In the all-routes view the percentage base is the data service's service count, not
            // a sum over routes. Completed comes from the route totals, so Remaining equals the
            // service count minus that sum. For example, 200 services with 150 completed gives a
            // Remaining value of 50, shown as 25 %.
            var serviceCount = this.dataService.GetServiceCount();
            var completed = this.model.AllRoutes.Sum(item => item.CompelteServices);
            this.CreateEntry(null, Resources.Total_Services, serviceCount);
            // Only the all-routes view attaches search actions to its summary rows. Selecting
            // Remaining here searches for unread services; the per-route rows below have no
            // action, so picking them does nothing.
            this.CreateEntry(null, Resources.Remaining, serviceCount, serviceCount - completed, () => searchViewModel.Criteria.Add(new SearchCriteriaViewModel() { SearchBy = "Unread", SelectionVisible = false, TextVisible = false, SearchByValue = null, SelectionValue = null, Text = string.Empty }));            
            this.CreateEntry(null, Resources.Completed, serviceCount, completed);

            this.CreateEntry("EndpointTamper.png", Resources.Tampers, serviceCount, this.model.AllRoutes.Sum(item => item.TotalTampers), () => this.ApplyExceptionSearch(StatusIndicator.MagneticTamper | StatusIndicator.EndpointTamper, "Any Tamper"));
            this.CreateEntry("EncoderError.png", Resources.Encoder_Errors, serviceCount, this.model.AllRoutes.Sum(item => item.EncoderErrors), () => this.ApplyExceptionSearch(StatusIndicator.AEE, "Encoder Error"));

            if (this.HasDetails())
            {
               this.CreateSeperator(null);
            }
                        
            // The expanded state is kept across route changes. When the list is rebuilt while
            // expanded, the detail rows are added again straight after the separator.
            if (this.model.IsExpanded)
            {
               this.PopulateDetails();
            }
         }
         else if (e.Value.StartsWith(Resources.Route))
         {
            // The route name is recovered by removing the prefix that Display added when it built
            // the menu. FirstOrDefault returns null when no route name matches, and the next line
            // reads from the result.
            var name = e.Value.Replace(Resources.Route, string.Empty);
            this.model.SelectedRoute = this.model.AllRoutes.FirstOrDefault(item => string.Equals(item.Name, name));            
            // Per-route percentages use the route's own TotalServices as their base. A route with
            // zero services divides by a float zero, which gives NaN rather than throwing, and
            // that NaN is then formatted as the percent text.
            var total = this.model.SelectedRoute.TotalServices;
            this.model.Title = string.Format(Resources.Route_Progress, this.model.SelectedRoute.Name);
            this.CreateEntry(null, Resources.Total_Accounts, total);
            this.CreateEntry(null, Resources.Remaining, total, total - this.model.SelectedRoute.CompelteServices);
            this.CreateEntry(null, Resources.Completed, total, this.model.SelectedRoute.CompelteServices);
            this.CreateEntry("EndpointTamper.png", Resources.Tampers, total, this.model.SelectedRoute.TotalTampers);
            this.CreateEntry("EncoderError.png", Resources.Encoder_Errors, total, this.model.SelectedRoute.EncoderErrors);                        
            
            if (this.HasDetails())
            {
               this.CreateSeperator(null);
            }
            
            if (this.model.IsExpanded)
            {
               this.PopulateDetails();
            }
         }
      }

      /// <summary>
      ///   Handles the view services request.
      /// </summary>
      /// <param name="sender">
      ///   Specifies the object sending the message.
      /// </param>
      /// <param name="e">
      ///   Specifies the event arguments for the request.
      /// </param>
      private void OnViewServices(object sender, EventArgs<int> e)
      {
         // -1 means no row is selected, so there is nothing to search for.
         if (e.Value == -1)
         {
            return;
         }

         var entry = this.model.Fields[e.Value];
         if (entry.ApplySearch != null)
         {
            // Old criteria are cleared first because each entry's action only adds criteria.
            // Without this, searches from earlier selections would pile up.
            this.searchViewModel.Criteria.Clear();
            entry.ApplySearch();

            var results = this.searchViewModel.Search(this.dataService, this.settings, this.textDialogDisplayer, this.view);
            // A null result means no results are to be displayed. Otherwise the display is
            // resolved by the view model's SelectedDisplay name.
            if (results != null)
            {
               this.container.GetInstance<ISearchResultsDisplay>(this.searchViewModel.SelectedDisplay).Display(results);
            }
         }
      }

      /// <summary>
      ///   Populates the details.
      /// </summary>
      private void PopulateDetails()
      {
         // The rows are appended in this fixed order in both branches, and each uses the same
         // indicator and label as the matching option in ApplyExceptionSearch. They must be added
         // only after the separator, because collapsing removes everything that follows it.
         if (this.model.SelectedRoute == null)
         {
            int dataServiceCount = this.dataService.GetServiceCount();
            this.CreateEntryIfNotZero("CoverRemoval.png", Resources.Cover_Removal, dataServiceCount, this.model.AllRoutes.Sum(item => item.CoverRemovals), () => this.ApplyExceptionSearch(StatusIndicator.CoverRemoval, "Cover Removal"));
            this.CreateEntryIfNotZero("EndpointTamper.png", Resources.Endpoint_Tamper, dataServiceCount, this.model.AllRoutes.Sum(item => item.EndpointTampers), () => this.ApplyExceptionSearch(StatusIndicator.EndpointTamper, "Endpoint Tamper"));
            this.CreateEntryIfNotZero("EndpointLowBattery.png", Resources.Endpoint_Low_Battery, dataServiceCount, this.model.AllRoutes.Sum(item => item.EndpointLowBatterys), () => this.ApplyExceptionSearch(StatusIndicator.EndpointEndOfLife, "Endpoint Low Battery"));
            this.CreateEntryIfNotZero("EncoderRemoval.png", Resources.HRE_LCD_Removal, dataServiceCount, this.model.AllRoutes.Sum(item => item.EncoderRemovals), () => this.ApplyExceptionSearch(StatusIndicator.InvalidMeterMagnet, "HR-E LCD Removal"));
            this.CreateEntryIfNotZero("EncoderTemperature.png", Resources.HRE_LCD_Temperature, dataServiceCount, this.model.AllRoutes.Sum(item => item.EncoderTemperatures), () => this.ApplyExceptionSearch(StatusIndicator.BackCover, "HR-E LCD Temperature"));
            this.CreateEntryIfNotZero("EncoderLowTemperature.png", Resources.E_Series_Low_Temperature, dataServiceCount, this.model.AllRoutes.Sum(item => item.EseriesLowTemps), () => this.ApplyExceptionSearch(StatusIndicator.LowTemperature, "E-Series Low Temperature"));
            this.CreateEntryIfNotZero("EncoderLowBattery.png", Resources.HRE_LCD_Low_Battery, dataServiceCount, this.model.AllRoutes.Sum(item => item.EncoderEndOfLifes), () => this.ApplyExceptionSearch(StatusIndicator.RLY, "HR-E LCD Low Battery"));
            this.CreateEntryIfNotZero("NoUsage.png", Resources.No_Usage, dataServiceCount, this.model.AllRoutes.Sum(item => item.NoUsages), () => this.ApplyExceptionSearch(StatusIndicator.NoFlow, "No Usage"));
            this.CreateEntryIfNotZero("ReverseFlow.png", Resources.Reverse_Flow, dataServiceCount, this.model.AllRoutes.Sum(item => item.ReverseFlows), () => this.ApplyExceptionSearch(StatusIndicator.ReverseFlow, "Reverse Flow"));
            this.CreateEntryIfNotZero("Leak.png", Resources.Leak, dataServiceCount, this.model.AllRoutes.Sum(item => item.Leaks), () => this.ApplyExceptionSearch(StatusIndicator.Leak, "Leak"));
            this.CreateEntryIfNotZero("EncoderProgrammed.png", Resources.HRE_LCD_Programmed, dataServiceCount, this.model.AllRoutes.Sum(item => item.EncoderProgramAlarms), () => this.ApplyExceptionSearch(StatusIndicator.PiggyBackError, "HR-E LCD Programmed"));
            this.CreateEntryIfNotZero("EndpointProgrammed.png", Resources.Endpoint_Programmed, dataServiceCount, this.model.AllRoutes.Sum(item => item.EndpointProgrammeds), () => this.ApplyExceptionSearch(StatusIndicator.EndpointProgrammingError, "Endpoint Programmed"));
            this.CreateEntryIfNotZero("MagneticTamper.png", Resources.Mag_Tamper, dataServiceCount, this.model.AllRoutes.Sum(item => item.MagneticTampers), () => this.ApplyExceptionSearch(StatusIndicator.MagneticTamper, "Magnetic Tamper"));
            this.CreateEntryIfNotZero("SensorError.png", Resources.E_Series_Sensor_Error, dataServiceCount, this.model.AllRoutes.Sum(item => item.EseriesSensorErrors), () => this.ApplyExceptionSearch(StatusIndicator.SensorError, "E-Series Sensor Error"));
            this.CreateEntryIfNotZero("EncoderEmptyPipe.png", Resources.E_Series_Empty_Pipe, dataServiceCount, this.model.AllRoutes.Sum(item => item.EseriesEmptyPipes), () => this.ApplyExceptionSearch(StatusIndicator.SensorEmptyPipe, "E-Series Empty Pipe"));
         }
         else
         {
            var total = this.model.SelectedRoute.TotalServices;            
            this.CreateEntryIfNotZero("CoverRemoval.png", Resources.Cover_Removal, total, this.model.SelectedRoute.CoverRemovals, () => this.ApplyExceptionSearch(StatusIndicator.CoverRemoval, "Cover Removal"));
            this.CreateEntryIfNotZero("EndpointTamper.png", Resources.Endpoint_Tamper, total, this.model.SelectedRoute.EndpointTampers, () => this.ApplyExceptionSearch(StatusIndicator.EndpointTamper, "Endpoint Tamper"));
            this.CreateEntryIfNotZero("EndpointLowBattery.png", Resources.Endpoint_Low_Battery, total, this.model.SelectedRoute.EndpointLowBatterys, () => this.ApplyExceptionSearch(StatusIndicator.EndpointEndOfLife, "Endpoint Low Battery"));
            this.CreateEntryIfNotZero("EncoderRemoval.png", Resources.HRE_LCD_Removal, total, this.model.SelectedRoute.EncoderRemovals, () => this.ApplyExceptionSearch(StatusIndicator.InvalidMeterMagnet, "HR-E LCD Removal"));
            this.CreateEntryIfNotZero("EncoderTemperature.png", Resources.HRE_LCD_Temperature, total, this.model.SelectedRoute.EncoderTemperatures, () => this.ApplyExceptionSearch(StatusIndicator.BackCover, "HR-E LCD Temperature"));
            this.CreateEntryIfNotZero("EncoderLowTemperature.png", Resources.E_Series_Low_Temperature, total, this.model.SelectedRoute.EseriesLowTemps, () => this.ApplyExceptionSearch(StatusIndicator.LowTemperature, "E-Series Low Temperature"));
            this.CreateEntryIfNotZero("EncoderLowBattery.png", Resources.HRE_LCD_Low_Battery, total, this.model.SelectedRoute.EncoderEndOfLifes, () => this.ApplyExceptionSearch(StatusIndicator.RLY, "HR-E LCD Low Battery"));
            this.CreateEntryIfNotZero("NoUsage.png", Resources.No_Usage, total, this.model.SelectedRoute.NoUsages, () => this.ApplyExceptionSearch(StatusIndicator.NoFlow, "No Usage"));
            this.CreateEntryIfNotZero("ReverseFlow.png", Resources.Reverse_Flow, total, this.model.SelectedRoute.ReverseFlows, () => this.ApplyExceptionSearch(StatusIndicator.ReverseFlow, "Reverse Flow"));
            this.CreateEntryIfNotZero("Leak.png", Resources.Leak, total, this.model.SelectedRoute.Leaks, () => this.ApplyExceptionSearch(StatusIndicator.Leak, "Leak"));
            this.CreateEntryIfNotZero("EncoderProgrammed.png", Resources.HRE_LCD_Programmed, total, this.model.SelectedRoute.EncoderProgramAlarms, () => this.ApplyExceptionSearch(StatusIndicator.PiggyBackError, "HR-E LCD Programmed"));
            this.CreateEntryIfNotZero("EndpointProgrammed.png", Resources.Endpoint_Programmed, total, this.model.SelectedRoute.EndpointProgrammeds, () => this.ApplyExceptionSearch(StatusIndicator.EndpointProgrammingError, "Endpoint Programmed"));
            this.CreateEntryIfNotZero("MagneticTamper.png", Resources.Mag_Tamper, total, this.model.SelectedRoute.MagneticTampers, () => this.ApplyExceptionSearch(StatusIndicator.MagneticTamper, "Magnetic Tamper"));
            this.CreateEntryIfNotZero("SensorError.png", Resources.E_Series_Sensor_Error, total, this.model.SelectedRoute.EseriesSensorErrors, () => this.ApplyExceptionSearch(StatusIndicator.SensorError, "E-Series Sensor Error"));
            this.CreateEntryIfNotZero("EncoderEmptyPipe.png", Resources.E_Series_Empty_Pipe, total, this.model.SelectedRoute.EseriesEmptyPipes, () => this.ApplyExceptionSearch(StatusIndicator.SensorEmptyPipe, "E-Series Empty Pipe"));
         }
      }            

      /// <summary>
      ///   Disposes the managed resources associated with this instance.
      /// </summary>
      protected override void DisposeManaged()
      {
         // The model's synchronizer is swapped for the null instance before the model is released,
         // so that later model notifications no longer go through the view.
         if (this.model != null)
         {
            this.model.Synchronizer = NullSynchronizer.Instance;
            this.model = null;
         }

         if (this.mediator != null)
         {
            // Unsubscribing stops mediator messages from reaching this presenter after it has been
            // disposed, since the handler uses the view and data service.
            this.mediator.Unsubscribe<ChangeDisplayedService>(this.OnChangeDisplayedService);
            this.mediator = null;
         }

         if (this.view != null)
         {
            this.view.RouteSelected -= OnSelectRoute;
            this.view.DetailsToggle -= OnDetailsToggle;            
            this.view.SafeDispose();
            this.view = null;
         }
      }

      #endregion
   }
}

/*
 * Shows one row per service type with its reading entry direction and lets the user switch it
 * between "Left To Right" and "Right To Left" in a selection dialog. Attach builds the rows from
 * the ServiceType lookup of the default database, or from three fixed service types when no data
 * service is returned. A ChangeDirection event from the view updates the row, stores the
 * untranslated direction key in settings under the service type id, saves, and redraws. The row
 * list is only built in Attach, so Attach has to run before the view raises ChangeDirection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.View;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.View;
using LookupItem=CalvaVo.FieldSoftware.RouteReading.LookupItem;
namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    using Properties = CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
    public class TextEntryDirectionPagePresenter : BasePresenter, IPagePresenter
    {
        private ITextEntryDirectionPage view;
        private ISelectionDialogDisplayer selectionDialogDisplayer;
        private IRouteReadingDataServiceFactory dataServiceFactory;

        private RouteReadingSettings settings;
        private IMenuHost host;

        /// <summary>
        /// Rows bound to the view; the index carried by ChangeDirection points into this list.
        /// </summary>
        private List<TextEntryDirectionPageViewModel> serviceTypeList;

        public TextEntryDirectionPagePresenter(ITextEntryDirectionPage view, ISelectionDialogDisplayer selectionDialogDisplayer,
                                               IRouteReadingDataServiceFactory dataServiceFactory, 
                                               RouteReadingSettings settings)
        {
            this.view = view;
            this.dataServiceFactory = dataServiceFactory;
            this.selectionDialogDisplayer = selectionDialogDisplayer;
            this.settings = settings;

            this.view.ChangeCulture(Properties.Resources.Culture);

            this.view.ChangeDirection += OnChangeDirection;
        }

        /// <summary>
        /// e.Value is the row index. The current direction is preselected by matching its key. When
        /// the dialog returns null, as on a cancel, neither the row nor the settings change.
        /// </summary>
        public void OnChangeDirection(object sender, EventArgs<int> e)
        {
            var viewModel = serviceTypeList[e.Value];
            var listData = new List<FieldItem<string>>();
            // Value is the fixed key kept in settings; DisplayName is the localized text, or the
            // key itself when no resource is found.
            listData.Add(new FieldItem<string>("Right To Left", GetResourceString("Right To Left")));
            listData.Add(new FieldItem<string>("Left To Right",GetResourceString("Left To Right")));
            var selectedItem = selectionDialogDisplayer.Select(view, Properties.Resources.Select_Entry_Direction, listData.ToList(), listData.FirstOrDefault(item => item.Value == viewModel.EntryDirection));

            if (selectedItem != null)
            {
                serviceTypeList[e.Value].EntryDirection = selectedItem.Value;
                serviceTypeList[e.Value].EntryDirectionText = selectedItem.DisplayName;
                // viewModel is the same object as serviceTypeList[e.Value], so this stores the key
                // just chosen, for example "Right To Left" for service type 2.
                settings.TextEntryDirections[viewModel.ServiceTypeId] = viewModel.EntryDirection;
                settings.Save();

                view.Invalidate();
            }
        }

        /// <summary>
        /// Looks up the key after SanitizeResourceKey in the current resource culture, and returns
        /// the raw key when the lookup gives null or empty text.
        /// </summary>
        private string GetResourceString(string key)
        {
            var value = Properties.Resources.ResourceManager.GetString(key.SanitizeResourceKey(), Properties.Resources.Culture);
            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }

            return key;
        }

        public void Attach(IMenuHost host)
        {
            this.host = host;

            IRouteReadingDataService dataService = this.dataServiceFactory.CreateDataService(this.dataServiceFactory.DefaultDatabaseLocation().FullName);
            if (dataService == null)
            {
                // Without a data service the page still fills with three placeholder service
                // types, ids 1 to 3, each set to Left To Right and not read from settings.
                this.view.DataContext = serviceTypeList = new List<TextEntryDirectionPageViewModel>()
                                                          {
                                                              new TextEntryDirectionPageViewModel() { EntryDirection = "Left To Right", EntryDirectionText = GetResourceString("Left To Right"), ServiceTypeDescription = Properties.Resources.Service_1, ServiceTypeId = 1},
                                                              new TextEntryDirectionPageViewModel() { EntryDirection = "Left To Right", EntryDirectionText = GetResourceString("Left To Right"), ServiceTypeDescription = Properties.Resources.Service_2, ServiceTypeId = 2},
                                                              new TextEntryDirectionPageViewModel() { EntryDirection = "Left To Right", EntryDirectionText = GetResourceString("Left To Right"), ServiceTypeDescription = Properties.Resources.Service_3, ServiceTypeId = 3}
                                                          };
            }
            else
            {
                // A missing stored direction (null) becomes "Left To Right", both for the key and
                // for its localized text.
                this.view.DataContext = serviceTypeList = dataService.GetLookup("ServiceType")
                                                               .Select(item => new TextEntryDirectionPageViewModel() { EntryDirection = settings.TextEntryDirections[item.Id] ?? "Left To Right", EntryDirectionText = GetResourceString(settings.TextEntryDirections[item.Id] ?? "Left To Right"), ServiceTypeDescription = item.Value, ServiceTypeId = item.Id }).ToList();
            }

            // The menu entries are plain captions; no handlers for them are attached here.
            host.AddMenu("Comment Display Options")
                .AddMenu("Display Field Options")
                .AddMenuSeperator()
                .AddMenu("Exit");

            host.LeftEnabled = true;
            host.LeftText = Properties.Resources.Menu;

            host.RightEnabled = true;
            host.RightText = Properties.Resources.Back;

            host.Title = Properties.Resources.Reading_Entry_Direction;

            host.Attach(this.view);
        }

        /// <summary>
        /// Unhooks ChangeDirection before the view is disposed so the handler cannot run
        /// afterwards, and clears the menus added in Attach.
        /// </summary>
        protected override void DisposeManaged()
        {
            if (view != null)
            {
                view.ChangeDirection -= OnChangeDirection;
                view.SafeDispose();
                view = null;
            }

            if (host != null)
            {
                host.ClearMenus();
                host = null;
            }
        }
    }
}

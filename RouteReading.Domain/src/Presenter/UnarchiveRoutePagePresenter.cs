/*
 * Lists archived routes and restores the one the user picks. At construction, each .zip in the
 * archive location that has a matching .meta file becomes a menu entry, and its file name is kept
 * under the entry's position. Picking an entry, or pressing the left soft key with one
 * highlighted, first asks for confirmation when a route database already exists, then unarchives,
 * saves the settings and publishes a BackPage message. Dispose drops the mediator subscription and
 * the view handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Model;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.Shell.View;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.RouteReading.TransferStrategy;
using CalvaVo.FieldSoftware.RouteReading.Model;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    using Properties = CalvaVo.FieldSoftware.RouteReading.Domain.Properties;

    public class UnarchiveRoutePagePresenter : BasePresenter, IPagePresenter
    {
        private IMenuSelectionPage view;
        private IMenuHost host;

        private IMediator mediator;

        private IRouteReadingDataServiceFactory routeReadingDataServiceFactory;
        private ITextDialogDisplayer textDialogDisplayer;

        private ArchiveManager archiveManager;
        private RouteReadingSettings rrSettings;

        /// <summary>
        /// Maps menu position to zip file name. Keys run 0, 1, 2 in the order entries were added to
        /// the menu, so they match the view's indexes.
        /// </summary>
        private Dictionary<int, string> fileNames;

        public UnarchiveRoutePagePresenter(IMenuSelectionPage view, IMediator mediator, IRouteReadingDataServiceFactory routeReadingDataServiceFactory,
                                           ITextDialogDisplayer textDialogDisplayer, ArchiveManager archiveManager,
                                           RouteReadingSettings rrSettings)
        {
            this.view = view;
            this.mediator = mediator;
            this.routeReadingDataServiceFactory = routeReadingDataServiceFactory;
            this.textDialogDisplayer = textDialogDisplayer;

            this.archiveManager = archiveManager;
            this.rrSettings = rrSettings;

            LoadSelections();

            view.ItemSelected += OnItemSelected;

            this.mediator.Subscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
        }

        private void OnLeftSoftKeyPressed(LeftSoftKeyPressed msg)
        {
            var itemIndex = view.SelectedMenuIndex;
            // -1 means no row is highlighted; the index is checked before the confirmation dialog
            // is shown.
            if (itemIndex != -1 && VerifyDatabaseDeletion())
            {
                LoadArchive(fileNames[itemIndex]);
            }
        }

        private bool VerifyDatabaseDeletion()
        {
            // No prompt appears when no database exists at the default location; otherwise only a
            // Yes answer lets the load go ahead.
            return !routeReadingDataServiceFactory.DefaultDatabaseLocation().Exists || textDialogDisplayer.ShowOn(view, string.Format(Properties.Resources.Are_you_sure_Want_to_Delete_Current_Route, new object[0]), Properties.Resources.Clear_Route_, TextDialogButtons.AffirmativeNegative) == TextDialogResult.Yes;
        }

        private void LoadArchive(string fileName)
        {
            archiveManager.Unarchive(fileName);
            rrSettings.Save();

            // Settings are saved after the unarchive and before BackPage is published with a count
            // of 2.
            this.mediator.Publish(new BackPage(2));
        }

        private void LoadSelections()
        {
            fileNames = new Dictionary<int, string>();

            var items = new List<DetailedMenuModel>();

            foreach (var file in archiveManager.ArchiveLocation.GetFiles("*.zip"))
            {
                // routes.zip maps to routes.meta in the same folder; Replace changes every ".zip"
                // in the name, not only the extension.
                var metaFileName = Path.Combine(file.Directory.FullName, file.Name.Replace(".zip", ".meta"));
                if (File.Exists(metaFileName))
                {
                    using (var sr = new StreamReader(metaFileName))
                    {
                        // The meta file's first line becomes the title, and lines two and three
                        // form a two-line detail. The entry and its file name are added together
                        // so menu positions and dictionary keys stay aligned; a zip without a meta
                        // file is left out of both.
                        items.Add(new DetailedMenuModel(null, sr.ReadLine(), sr.ReadLine() + Environment.NewLine + sr.ReadLine()));
                        fileNames.Add(fileNames.Count, file.Name);
                    }
                }
            }

            view.MenuDataSource = items;
        }

        private void OnItemSelected(object sender, EventArgs<int> e)
        {
            if (VerifyDatabaseDeletion())
            {
                // Unlike the soft-key path, the confirmation here runs before the index is
                // checked.
                if (fileNames.ContainsKey(e.Value))
                {
                    LoadArchive(fileNames[e.Value]);
                }
            }
        }

        public void Attach(IMenuHost host)
        {
            this.host = host;

            host.LeftText = Properties.Resources.Ok;

            host.RightText = Properties.Resources.Cancel;

            host.Title = Properties.Resources.Select_Archived_Route;

            host.Attach(view);
        }

        protected override void DisposeManaged()
        {
            if (mediator != null)
            {
                mediator.Unsubscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
                mediator = null;
            }

            if (view != null)
            {
                view.ItemSelected -= OnItemSelected;
                view.Remove();
                view.SafeDispose();
                view = null;
            }

            if (host != null)
            {
                // Leaves the host's left key enabled when this page is disposed.
                host.LeftEnabled = true;
                host = null;
            }
        }
    }
}

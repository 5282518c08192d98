/*
 * Lists profile files found under Documents\CalvaVo\Profiles, and optionally its Archive
 * subfolder, then transfers the selected files to a memory stick. Attach must run first, because
 * it stores the menu host that every selection handler enables or disables. Selections are kept by
 * the view as indexes into fileViewModels, so the list order must not change while files are
 * selected. A left soft key message, routed through the mediator, copies each chosen file to the
 * stick and moves non-archived originals into Archive. After that, the list is rebuilt from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.OrionEndpointUtility.View;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.Shell.View;
using CalvaVo.FieldSoftware.View;


namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter
{
    /// <summary>
    /// Presents the profile files in Documents\CalvaVo\Profiles, optionally with its Archive
    /// subfolder, and copies the selected ones to the memory stick's CONNECT\Profiles folder.
    /// </summary>
    public class TransferProfilesPagePresenter : BasePresenter, IPagePresenter
    {
        private ITransferProfilesPage view;
        private IMediator mediator;
        private ITextDialogDisplayer textDialogDisplayer;
        private IMenuHost host;
        /// <summary>
        /// Backs the view's list. It is bound once in Attach, and later reloads clear and refill
        /// this same instance instead of assigning a new one.
        /// </summary>
        private List<ExtractedProfileViewModel> fileViewModels;
        public TransferProfilesPagePresenter(ITransferProfilesPage view,
            IMediator mediator,
            ITextDialogDisplayer textDialogDisplayer)
        {
            this.view = view;
            this.mediator = mediator;
            this.textDialogDisplayer = textDialogDisplayer;
            fileViewModels = new List<ExtractedProfileViewModel>();
            view.ChangeCulture(Resources.Culture);
            view.ShowArchived += OnShowArchived;
            view.SelectAll += OnSelectAll;
            view.ItemSelected += OnItemSelected;
            view.ItemDeselected += OnItemDeselected;

            mediator.Subscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
        }

        /// <summary>
        /// Appends one entry per file in the directory and clears nothing, so callers decide
        /// whether to reset the list first. A missing directory adds nothing.
        /// </summary>
        private void GetProfileFileDetails(DirectoryInfo directory, bool isArchive)
        {
            if (!directory.Exists)
            {
                return;
            }

            foreach (var fileInfo in directory.GetFiles())
            {
                var parser = new ProfileCSVParser(fileInfo);
                // Shows the logging window as "start - stop", using the parser's two timestamps.
                var dateRange = string.Format("{0} - {1}", parser.LoggingStartDateTime, parser.LoggingStopDateTime);
                // The technology text is used as a resource key. If the lookup returns null or
                // empty, the raw parser text is shown instead.
                var technologyDesc = Resources.ResourceManager.GetString(parser.TechnologyDesc.SanitizeResourceKey(), Resources.Culture);

                this.fileViewModels.Add(new ExtractedProfileViewModel(fileInfo,
                    "S/N:" + parser.SerialNumber,
                    dateRange,
                    string.IsNullOrEmpty(technologyDesc) ? parser.TechnologyDesc : technologyDesc,
                    isArchive));
            }
        }

        public void OnItemDeselected(object sender, EventArgs<int> e)
        {
            // Select All stays enabled unless every entry is selected. For example, with 4 files
            // and 3 selected it stays enabled.
            view.EnableSelectAll = view.SelectedFiles.Count == this.fileViewModels.Count ? false : true;
            // Transfer is enabled only while at least one file is selected.
            this.host.LeftEnabled = view.SelectedFiles.Count > 0;
            view.NumberOfSelectedItem = String.Format("{0} of {1}", view.SelectedFiles.Count.ToString(),
                this.fileViewModels.Count.ToString());
            view.Invalidate();
        }

        private void OnItemSelected(object sender, EventArgs<int> e)
        {
            view.EnableSelectAll = view.SelectedFiles.Count == this.fileViewModels.Count ? false : true;
            view.NumberOfSelectedItem = String.Format("{0} of {1}", view.SelectedFiles.Count.ToString(),
                this.fileViewModels.Count.ToString());
            this.host.LeftEnabled = view.SelectedFiles.Count > 0;
        }

        public void OnSelectAll(object sender, EventArgs e)
        {
            view.SelectedFiles.Clear();
            // Selects indexes 0 through Count-1. For 3 files the selection becomes {0,1,2} and the
            // label reads "3 of 3".
            for (int i = 0; i < this.fileViewModels.Count; i++)
            {
                view.SelectedFiles.Add(i);
                view.EnableSelectAll = false;
            }

            view.NumberOfSelectedItem = String.Format("{0} of {1}", view.SelectedFiles.Count.ToString(),
                this.fileViewModels.Count.ToString());

            // With an empty list, Transfer stays in whatever state it had.
            if (this.fileViewModels.Count > 0)
            {
                this.host.LeftEnabled = true;
            }
        }

        public void OnShowArchived(object sender, EventArgs e)
        {
            // The button text itself serves as the toggle state. While it reads Show_Archived,
            // archived files are appended after the current entries. Otherwise the list is cleared
            // and only the main Profiles folder is reloaded.
            if (view.ShowArchiveText == Resources.Show_Archived)
            {
                var archiveDirectory = DirectoryInfoExtensions.EnsureDirectoryLocation(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "CalvaVo", "Profiles", "Archive");
                GetProfileFileDetails(archiveDirectory, true);
                view.ShowArchiveText = Resources.Un_Archived;
            }
            else
            {
                view.ShowArchiveText = Resources.Show_Archived;
                // The selection is cleared together with the list, because stored indexes would
                // otherwise point past or into the wrong entries.
                view.SelectedFiles.Clear();
                host.LeftEnabled = false;
                this.fileViewModels.Clear();
               
                var profilesDirectory = DirectoryInfoExtensions.EnsureDirectoryLocation(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "CalvaVo", "Profiles");
                GetProfileFileDetails(profilesDirectory, false);
            }

            view.NumberOfSelectedItem = String.Format("{0} of {1}", view.SelectedFiles.Count.ToString(),
                this.fileViewModels.Count.ToString());

            view.EnableSelectAll = this.fileViewModels.Count > 0;
            view.Invalidate();
        }
        void OnLeftSoftKeyPressed(LeftSoftKeyPressed msg)
        {
            //If we get this message it means menu left was pressed
            var selectedProfiles = view.SelectedFiles.Select(item => this.fileViewModels[item]).ToList();

            var memoryStick = new DirectoryInfo("/Hard Disk");
            // If the stick folder is missing, the user is told and nothing is copied or moved.
            if (!memoryStick.Exists)
            {
                //No Memory Stick
                this.textDialogDisplayer.ShowOn(this.view,
                    Resources.Insert_a_memory_stick_to_transfer_the_selected_profiles,
                    Resources.No_Memory_Stick_Detected, TextDialogButtons.OK);
                return;
            }
            var stickProfilesDirectory = DirectoryInfoExtensions.EnsureDirectoryLocation("Hard Disk", "CONNECT", "Profiles");

            var archiveDirectory =
                DirectoryInfoExtensions.EnsureDirectoryLocation(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "CalvaVo", "Profiles", "Archive");

            foreach (var fileViewModel in selectedProfiles)
            {
                FileInfo fileInfo = fileViewModel.FileInfo;
                FileInfo destinationFile = new FileInfo(Path.Combine(stickProfilesDirectory.FullName, fileInfo.Name));
                FileInfo archivedFile = new FileInfo(Path.Combine(archiveDirectory.FullName, fileInfo.Name));

                // A file already on the stick is replaced only if the user answers Yes. Answering
                // No skips that file entirely, including the move to Archive.
                if (!destinationFile.Exists ||
                    this.textDialogDisplayer.ShowOn(this.view, fileInfo.Name + " " + Resources.Already_exists,
                        Resources.Replace_Existing, TextDialogButtons.YesNo) ==
                    TextDialogResult.Yes)
                {
                    // The existing copy is deleted first, because this CopyTo overload does not
                    // overwrite and would throw on an existing file.
                    if (destinationFile.Exists)
                    {
                        destinationFile.Delete();
                    }
                    fileInfo.CopyTo(destinationFile.FullName);

                    // Only files from the main Profiles folder are moved into Archive. Files that
                    // were already archived are copied and left in place.
                    if (!fileViewModel.IsArchive)
                    {
                        // An older archived file of the same name is deleted first, because MoveTo
                        // throws when the target exists.
                        if (archivedFile.Exists)
                        {
                            archivedFile.Delete();
                        }

                        fileInfo.MoveTo(archivedFile.FullName);
                    }
                }
            }

            // Moved files no longer match their stored FileInfo paths, so the list and the
            // selection are rebuilt from disk.
            ResetDataSource();
        }

        private void ResetDataSource()
        {
            view.SelectedFiles.Clear();
            host.LeftEnabled = false;
            view.EnableSelectAll = true;
            this.fileViewModels.Clear();

            var profilesDirectory = DirectoryInfoExtensions.EnsureDirectoryLocation(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "CalvaVo", "Profiles");
            GetProfileFileDetails(profilesDirectory, false);

            // Archived entries are reloaded only while the toggle shows that they are being
            // displayed.
            if (view.ShowArchiveText == Resources.Un_Archived)
            {
                var archiveDirectory =
                    DirectoryInfoExtensions.EnsureDirectoryLocation(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "CalvaVo", "Profiles", "Archive");
                GetProfileFileDetails(archiveDirectory, true);
            }

            view.NumberOfSelectedItem = string.Format(Resources._of_, view.SelectedFiles.Count, fileViewModels.Count);
            view.Invalidate();
        }

        #region IPagePresenter Members
        public void Attach(IMenuHost host)
        {
            // Must run before any selection or toggle handler, since those handlers dereference
            // host.
            this.host = host;
            host.LeftText = Resources.Transfer;
            host.LeftEnabled = false;
            host.RightText = Resources.Back;
            host.Title = Resources.Transfer_Profiles;
            view.ShowArchiveText = Resources.Show_Archived;

            // The first load always lists only the main Profiles folder, which matches the
            // Show_Archived toggle text set above.
            var directory = DirectoryInfoExtensions.EnsureDirectoryLocation(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "CalvaVo", "Profiles");
            GetProfileFileDetails(directory, false);
            view.EnableSelectAll = this.fileViewModels.Count > 0;
            view.DataContext = this.fileViewModels;
            view.NumberOfSelectedItem = string.Format("{0} of {1}", view.SelectedFiles.Count.ToString(),
                this.fileViewModels.Count.ToString());
            host.Attach(view);
        }

        protected override void DisposeManaged()
        {
            if (host != null)
            {
                // Clears the host's menus before the reference is dropped.
                host.ClearMenus();
                host = null;
            }
            if (view != null)
            {
                view.SelectAll -= OnSelectAll;
                view.ShowArchived -= OnShowArchived;
                view.ItemSelected -= OnItemSelected;
                view.ItemDeselected -= OnItemDeselected;
                view.Remove();
                view.SafeDispose();
                view = null;
            }
            if (mediator != null)
            {
                // Unsubscribing stops later left soft key messages from reaching this disposed
                // presenter.
                mediator.Unsubscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
                mediator = null;
            }
        }
        #endregion
    }
}

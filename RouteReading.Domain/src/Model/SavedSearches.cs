/*
 * Keeps the list of saved searches and persists it as SavedSearches.xml under the user's
 * application data folder, inside company and product-title subfolders. LoadFromFile returns an
 * empty collection when nothing is loaded. Save reports failures in a dialog instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CalvaVo.FieldSoftware;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    public class SavedSearches
    {
        public SavedSearches()
        {
            Searches = new List<SavedSearch>();
        }

        public List<SavedSearch> Searches { get; set; }

        public static FileInfo GetSaveLocation()
        {
            return FileInfoExtensions.EnsureFileLocation(new string[] { Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AssemblyExtensions.GetCompany(), AssemblyExtensions.GetTitle(), "SavedSearches.xml" });
        }

        public static SavedSearches LoadFromFile()
        {
            var target = GetSaveLocation().LoadFrom<SavedSearches>();

            return target ?? new SavedSearches();
        }

        /// <summary>
        /// Returns true only when the XML write finishes. Any exception is caught and shown, with
        /// its message and stack trace, in a dialog on the given synchronizer, and the method then
        /// returns false.
        /// </summary>
        public bool Save(ISynchronizer synchronizer)
        {
            bool saved = false;
            try
            {
                this.SaveXml(GetSaveLocation());

                saved = true;
            }
            catch (Exception ex)
            {
                IocContainer.Container.Instance.GetInstance<ITextDialogDisplayer>().ShowOn(synchronizer
                    , String.Format(Resources.An_unexpected_error_was_encountered_saving_the_your_search, Environment.NewLine, ex.Message, ex.StackTrace)
                    , Resources.Unexpected_Error_Encountered, TextDialogButtons.Close);
            }

            return saved;
        }
    }
}

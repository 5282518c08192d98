/*
 * Moves route files between the handheld and an FTP server, one way chosen by whether a database
 * exists, or both ways in order in the combined subclass. Unload writes the database out to a
 * local FTP/Unload staging folder, creates the remote folder chain and uploads each file. Load
 * downloads every file of the remote Load folder into FTP/Load, runs the load strategy those files
 * call for, and only then deletes them from the server. Folder builds each remote address from the
 * settings on every call, and Request gives every FTP call the same credentials and transfer mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.Properties;
using FrameworkSettings = CalvaVo.FieldSoftware.Model.Settings;

namespace CalvaVo.FieldSoftware.RouteReading.TransferStrategy
{
    /// <summary>
    /// Load or unload through an FTP server: the server is the setting "FTP.Address"
    /// (ftp://host[:port]/folder/), with "FTP.UserName" and "FTP.Password"; under it, the handheld's
    /// own folder (its device name, when set) holds Load/ and Unload/. With a database on the
    /// handheld this unloads (the files the database's unload strategy writes, sent to Unload/),
    /// otherwise it loads (the files of Load/, fetched and loaded by the strategy their names call
    /// for, then deleted from the server).
    /// </summary>
    public class FtpTransferStrategy : ILoadStrategy, IUnloadStrategy
    {
        protected readonly IRouteReadingDataServiceFactory routeReadingDataServiceFactory;
        protected readonly RouteReadingSettings settings;
        private readonly FrameworkSettings rawSettings;
        private readonly FileBasedTransferStrategyIdentifier identifier;
        private readonly DirectoryInfo staging;

        public FtpTransferStrategy(IRouteReadingDataServiceFactory routeReadingDataServiceFactory, RouteReadingSettings settings, FrameworkSettings rawSettings, FileBasedTransferStrategyIdentifier identifier)
        {
            this.routeReadingDataServiceFactory = routeReadingDataServiceFactory;
            this.settings = settings;
            this.rawSettings = rawSettings;
            this.identifier = identifier;
            staging = new DirectoryInfo(Path.Combine(routeReadingDataServiceFactory.DefaultDatabaseLocation().DirectoryName, "FTP"));
        }

        protected bool HasDatabase
        {
            // This is read anew on each access, so it reflects a database created or deleted by an
            // earlier step.
            get { return routeReadingDataServiceFactory.DefaultDatabaseLocation().Exists; }
        }

        private Uri Folder(string name)
        {
            var address = rawSettings["FTP.Address"] ?? string.Empty;
            if (!address.EndsWith("/"))
                address += "/";
            if (!string.IsNullOrEmpty(settings.DeviceName))
                address += Uri.EscapeDataString(settings.DeviceName) + "/";
            return new Uri(address + name + "/");
        }

        private FtpWebRequest Request(Uri uri, string method)
        {
            var request = (FtpWebRequest)WebRequest.Create(uri);
            request.Method = method;
            // Without a user name, the login is anonymous with an empty password.
            request.Credentials = new NetworkCredential(rawSettings["FTP.UserName"] ?? "anonymous", rawSettings["FTP.Password"] ?? string.Empty);
            request.UsePassive = true;
            // Binary mode keeps file bytes unchanged. With KeepAlive off, each request uses its
            // own connection.
            request.UseBinary = true;
            request.KeepAlive = false;
            return request;
        }

        /// <summary>
        /// Returns bare file names. When the server answers 550 (file unavailable), the result is
        /// an empty list, so a handheld with no remote Load folder yet gets no files instead of an
        /// error.
        /// </summary>
        private IList<string> List(Uri folder)
        {
            try
            {
                using (var response = Request(folder, WebRequestMethods.Ftp.ListDirectory).GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    var names = new List<string>();
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Trim().Length > 0)
                            names.Add(Path.GetFileName(line.Trim()));
                    }
                    return names;
                }
            }
            catch (WebException ex)
            {
                var response = ex.Response as FtpWebResponse;
                if (response != null && response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                    return new List<string>();
                throw;
            }
        }

        private void EnsureFolder(Uri folder)
        {
            // The path is built from the host down, one level per request: "/routes", then
            // "/routes/HH%207", then "/routes/HH%207/Unload".
            var path = folder.GetLeftPart(UriPartial.Authority);
            foreach (var segment in folder.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                path += "/" + segment;
                try
                {
                    // Any WebException is taken as an existing folder. If a level really could not
                    // be made, the upload that follows fails and reports it.
                    Request(new Uri(path + "/"), WebRequestMethods.Ftp.MakeDirectory).GetResponse().Close();
                }
                catch (WebException)
                {
                    // The folder is there already.
                }
            }
        }

        private static void Clear(DirectoryInfo directory)
        {
            if (directory.Exists)
                directory.GetFiles().ForEach(item => item.Delete());
            directory.Create();
        }

        public virtual void CleanUp()
        {
        }

        public virtual void Execute(IProgressReporter reporter, IList<Error> errorAggregator)
        {
            // The direction is chosen at call time: a database on the handheld means there are
            // readings to send.
            if (HasDatabase)
                Unload(reporter, errorAggregator);
            else
                Load(reporter, errorAggregator);
        }

        protected void Unload(IProgressReporter reporter, IList<Error> errorAggregator)
        {
            var output = new DirectoryInfo(Path.Combine(staging.FullName, "Unload"));
            Clear(output);
            // The unload runs before any connection is made, so its files are written locally even
            // when the server cannot be reached.
            identifier.DetermineUnloadStrategy(output)().Execute(reporter, errorAggregator);
            reporter.ProgressText = Resources.Waiting_for_unload_files_to_transfer;
            var folder = Folder("Unload");
            try
            {
                EnsureFolder(folder);
                foreach (var file in output.GetFiles())
                {
                    var request = Request(new Uri(folder, file.Name), WebRequestMethods.Ftp.UploadFile);
                    using (var stream = request.GetRequestStream())
                    using (var source = file.OpenRead())
                        StreamExtensions.CopyTo(source, stream);
                    // Getting the response after the request stream is closed completes each
                    // upload.
                    request.GetResponse().Close();
                }
            }
            catch (WebException ex)
            {
                throw new ApplicationException(Resources.Error_occured_during_connection + " " + ex.Message, ex);
            }
            // This is reached only when every upload succeeded; otherwise the staged files stay
            // until the next Clear. The database itself is not removed here.
            Clear(output);
        }

        protected void Load(IProgressReporter reporter, IList<Error> errorAggregator)
        {
            var input = new DirectoryInfo(Path.Combine(staging.FullName, "Load"));
            Clear(input);
            reporter.ProgressText = Resources.Waiting_for_load_files_to_transfer;
            var folder = Folder("Load");
            IList<string> names;
            try
            {
                // Every file is downloaded before any is loaded, and the names are kept for the
                // deletes below.
                names = List(folder);
                foreach (var name in names)
                {
                    using (var response = Request(new Uri(folder, name), WebRequestMethods.Ftp.DownloadFile).GetResponse())
                    using (var stream = response.GetResponseStream())
                    using (var target = File.Create(Path.Combine(input.FullName, name)))
                        stream.CopyTo(target);
                }
            }
            catch (WebException ex)
            {
                throw new ApplicationException(Resources.Error_occured_during_connection + " " + ex.Message, ex);
            }

            var create = identifier.DetermineLoadStrategy(input);
            // A null factory means the identifier recognized no route in the downloaded files.
            if (create == null)
                throw new ApplicationException(Resources.No_route_files_detected);
            create().Execute(reporter, errorAggregator);
            // Server files are deleted only after the load returns without throwing, so a failed
            // load leaves them for another try. These requests are outside the WebException
            // wrapping above.
            foreach (var name in names)
                Request(new Uri(folder, name), WebRequestMethods.Ftp.DeleteFile).GetResponse().Close();
        }

        public virtual TransferSummary GetSummary()
        {
            var summary = new TransferSummary { StrategyName = "FTP" };
            // Availability checks only that an address is set; no connection is tried.
            summary.IsAvailable = !string.IsNullOrEmpty(rawSettings["FTP.Address"]);
            summary.Text = HasDatabase ? Resources.FTP_Unload : Resources.FTP_Load;
            summary.IconName = HasDatabase ? "Unload_FTP.png" : "Load_FTP.png";
            return summary;
        }
    }

    /// <summary>
    /// FTP in one go: unloads the database there is, then loads what the server holds.
    /// </summary>
    public class CombinedFtpTransferStrategy : FtpTransferStrategy
    {
        public CombinedFtpTransferStrategy(IRouteReadingDataServiceFactory routeReadingDataServiceFactory, RouteReadingSettings settings, FrameworkSettings rawSettings, FileBasedTransferStrategyIdentifier identifier)
            : base(routeReadingDataServiceFactory, settings, rawSettings, identifier)
        {
        }

        public override void Execute(IProgressReporter reporter, IList<Error> errorAggregator)
        {
            // Unload comes first, so the readings leave before the database is deleted. A failed
            // unload stops both the delete and the load, and the load runs whether or not there
            // was a database.
            if (HasDatabase)
            {
                Unload(reporter, errorAggregator);
                if (!settings.PartialLoadUnload)
                    routeReadingDataServiceFactory.Delete(routeReadingDataServiceFactory.DefaultDatabaseLocation().FullName);
            }
            Load(reporter, errorAggregator);
        }

        public override TransferSummary GetSummary()
        {
            var summary = base.GetSummary();
            summary.Text = Resources.FTP_Combined_Load_Unload;
            summary.IconName = "Combined_FTP.png";
            return summary;
        }
    }
}

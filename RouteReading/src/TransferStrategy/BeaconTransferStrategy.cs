/*
 * Synchronizes the handheld with the BEACON web service in one pass, and reports the service's
 * status without blocking the caller. Execute stages files in a BEACON folder beside the database.
 * The existing database is unloaded and archived into Unload, and each file there is posted. The
 * route the service returns is then written to Load and handed to the load strategy the file
 * identifier picks. Send makes every HTTP call and signs it from the settings as they are at call
 * time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.Properties;
using Newtonsoft.Json.Linq;
using FrameworkSettings = CalvaVo.FieldSoftware.Model.Settings;

namespace CalvaVo.FieldSoftware.RouteReading.TransferStrategy
{
    /// <summary>
    /// Data synchronization with the BEACON service at the setting "BEACON.Url", the handheld
    /// paired with it (BEACON.AccessKey, BEACON.SecretKey). Each request carries the access key,
    /// the time and a signature: HMAC-SHA256 with the secret key over "METHOD\npath\ntime", in
    /// base 64 (headers X-Access-Key, X-Timestamp, X-Signature). The service answers JSON:
    ///   GET  v1/Status  {"loadAvailable": bool}
    ///   POST v1/Unload  {"fileName": name, "content": base 64}, one request a file
    ///   GET  v1/Load    {"files": [{"fileName": name, "content": base 64}]}
    /// A sync unloads the database there is (and archives it), then loads the route the service
    /// holds for the handheld.
    /// </summary>
    public class BeaconTransferStrategy : ILoadStrategy, IUnloadStrategy
    {
        private readonly IRouteReadingDataServiceFactory routeReadingDataServiceFactory;
        private readonly RouteReadingSettings settings;
        private readonly FrameworkSettings rawSettings;
        private readonly FileBasedTransferStrategyIdentifier identifier;
        private readonly ArchiveManager archiveManager;
        private readonly DirectoryInfo staging;

        /// <summary>
        /// The staging folder is fixed from the database location at construction, while Execute
        /// reads the database location again on each call.
        /// </summary>
        public BeaconTransferStrategy(IRouteReadingDataServiceFactory routeReadingDataServiceFactory, RouteReadingSettings settings, FrameworkSettings rawSettings, FileBasedTransferStrategyIdentifier identifier, ArchiveManager archiveManager)
        {
            this.routeReadingDataServiceFactory = routeReadingDataServiceFactory;
            this.settings = settings;
            this.rawSettings = rawSettings;
            this.identifier = identifier;
            this.archiveManager = archiveManager;
            staging = new DirectoryInfo(Path.Combine(routeReadingDataServiceFactory.DefaultDatabaseLocation().DirectoryName, "BEACON"));
        }

        private string Send(string method, string path, JObject body)
        {
            // Trailing slashes are trimmed, so a Url ending in "api/" joined with "v1/Load" gives
            // "api/v1/Load" with one slash. A missing setting gives an empty base.
            var baseUrl = (rawSettings["BEACON.Url"] ?? string.Empty).TrimEnd('/');
            var request = (HttpWebRequest)WebRequest.Create(baseUrl + "/" + path);
            request.Method = method;
            request.ContentType = "application/json";
            // The time is UTC to the second in invariant culture, so the signed text and the
            // X-Timestamp header carry the same characters whatever the handheld's culture.
            var time = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(rawSettings["BEACON.SecretKey"] ?? string.Empty)))
            {
                // The signed text puts a slash before the path. For GET and "v1/Status" it is
                // "GET", a newline, "/v1/Status", a newline, then the time.
                var signature = hmac.ComputeHash(Encoding.UTF8.GetBytes(method + "\n/" + path + "\n" + time));
                request.Headers["X-Access-Key"] = rawSettings["BEACON.AccessKey"] ?? string.Empty;
                request.Headers["X-Timestamp"] = time;
                request.Headers["X-Signature"] = Convert.ToBase64String(signature);
            }
            if (body != null)
            {
                var data = Encoding.UTF8.GetBytes(body.ToString());
                // The length is set before the request stream is opened. GET calls pass a null
                // body and open no stream.
                request.ContentLength = data.Length;
                using (var stream = request.GetRequestStream())
                    stream.Write(data, 0, data.Length);
            }
            // A non-success status surfaces as a WebException from GetResponse, which Execute
            // rewraps. The body comes back as one string for the caller to parse.
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Deletes only the files, leaving subfolders, and makes sure the folder exists, so each
        /// pass works only with the files it writes itself.
        /// </summary>
        private static void Clear(DirectoryInfo directory)
        {
            if (directory.Exists)
                directory.GetFiles().ForEach(item => item.Delete());
            directory.Create();
            // Exists was read before the folder was made; the unload reads it again.
            directory.Refresh();
        }

        public void CleanUp()
        {
        }

        public void Execute(IProgressReporter reporter, IList<Error> errorAggregator)
        {
            reporter.ProgressText = Resources.Synchronizing_Data;
            reporter.Style = ProgressStyle.Marquee;
            try
            {
                var database = routeReadingDataServiceFactory.DefaultDatabaseLocation();
                if (database.Exists)
                {
                    var output = new DirectoryInfo(Path.Combine(staging.FullName, "Unload"));
                    Clear(output);
                    // The archiving wrapper runs the chosen unload and then archives, so the
                    // archive exists before anything is sent.
                    new ArchivingUnloadStrategy(identifier.DetermineUnloadStrategy(output)(), archiveManager).Execute(reporter, errorAggregator);
                    reporter.ProgressText = Resources.Waiting_for_unload_files_to_transfer;
                    foreach (var file in output.GetFiles())
                        Send("POST", "v1/Unload", new JObject { { "fileName", file.Name }, { "content", Convert.ToBase64String(File.ReadAllBytes(file.FullName)) } });
                    // This is reached only after every post succeeds, so a failed upload leaves
                    // both the database and the staged files in place. The database is kept when
                    // PartialLoadUnload is set.
                    Clear(output);
                    if (!settings.PartialLoadUnload)
                        routeReadingDataServiceFactory.Delete(database.FullName);
                }

                reporter.ProgressText = Resources.Waiting_for_load_files_to_transfer;
                // The load runs even when there was no database to unload. A reply with no files,
                // or an empty list, ends the sync without error.
                var files = JObject.Parse(Send("GET", "v1/Load", null))["files"] as JArray;
                if (files == null || files.Count == 0)
                    return;
                var input = new DirectoryInfo(Path.Combine(staging.FullName, "Load"));
                Clear(input);
                foreach (var file in files)
                    File.WriteAllBytes(Path.Combine(input.FullName, Path.GetFileName(file["fileName"].Value<string>())), Convert.FromBase64String(file["content"].Value<string>()));
                var create = identifier.DetermineLoadStrategy(input);
                if (create == null)
                    throw new ApplicationException(Resources.Error_loading);
                create().Execute(reporter, errorAggregator);
            }
            catch (WebException ex)
            {
                // Only a WebException is rewrapped with the no-internet text. JSON and load
                // failures propagate as thrown.
                throw new ApplicationException(Resources.No_internet_access + " " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Answers at once that the status is being determined; the service's answer follows
        /// through Updated.
        /// </summary>
        public TransferSummary GetSummary()
        {
            var summary = new TransferSummary { StrategyName = "BEACON", IconName = "Combined_FTP.png", Text = Resources.Determining_Status };
            // The status call runs on a thread-pool thread and updates the same summary object
            // that is returned below.
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    var loadAvailable = JObject.Parse(Send("GET", "v1/Status", null))["loadAvailable"].Value<bool>();
                    summary.IsAvailable = true;
                    // Synchronization is required when the service holds a load or a local
                    // database is waiting to be unloaded.
                    summary.Text = loadAvailable || routeReadingDataServiceFactory.DefaultDatabaseLocation().Exists ? Resources.Synchronization_required : Resources.Database_is_up_to_date;
                }
                catch (Exception)
                {
                    summary.IsAvailable = false;
                    summary.Text = Resources.No_internet_access;
                }
                // Updated is copied to a local first, so a handler removed between the check and
                // the call cannot make it null.
                var updated = summary.Updated;
                if (updated != null)
                    updated();
            });
            return summary;
        }
    }
}

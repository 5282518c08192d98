/*
 * Runs RouteReading's memory-stick load and unload strategies end to end against the route
 * database that the module's container builds, then checks what they leave in the database, the
 * settings, the metadata and the Unload folder. The constructor gives each test a new temporary
 * working directory and an empty /Hard Disk/, and Dispose releases the database and removes both.
 * Insert copies a sample set from Data/ into the Load folder, next to an ID file that marks the
 * stick as this handheld's or another's. Run executes a strategy with a silent Reporter and
 * returns the errors it collected. Text dialogs go to Dialogs, which answers from a queue the test
 * fills, so a question the test did not expect fails on the empty queue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Xml.Linq;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.RouteReading;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.Native;
using CalvaVo.FieldSoftware.RouteReading.TransferStrategy;
using CalvaVo.FieldSoftware.Shell;
using CalvaVo.FieldSoftware.SoundPlayer;
using CalvaVo.FieldSoftware.View;
using IContainer = CalvaVo.FieldSoftware.IocContainer.IContainer;
using Xunit;

namespace CalvaVo.FieldSoftware.Tests
{
    /// <summary>
    /// RouteReading's data synchronization by memory stick (the folder /Hard Disk/), through the
    /// strategies the Data Synchronization page runs, on the route database (SQL CE stand-in on
    /// SQLite). The sample files of each format are in Data/.
    /// </summary>
    public class RouteReadingTests : IDisposable
    {
        /// <summary>
        /// Root of the memory stick; Insert, the constructor and Dispose all work under this
        /// absolute path.
        /// </summary>
        private static readonly string Stick = "/Hard Disk/";
        /// <summary>
        /// A new DirectoryInfo on each use, so a test never holds one made before the constructor
        /// deleted Stick.
        /// </summary>
        private static DirectoryInfo LoadFolder { get { return new DirectoryInfo("/Hard Disk/Load/"); } }
        private static readonly string UnloadFolder = "/Hard Disk/Unload/";
        /// <summary>
        /// Unique per test instance, because xUnit creates a new instance for each test; Dispose
        /// deletes it.
        /// </summary>
        private readonly string work = Path.Combine(Path.GetTempPath(), "rr-tests-" + Guid.NewGuid().ToString("N"));
        private readonly Dialogs dialogs = new Dialogs();
        private readonly IContainer container;
        private readonly IRouteReadingDataServiceFactory factory;
        private readonly RouteReadingSettings settings;

        /// <summary>
        /// Each test starts with no stick folder left over from an earlier test and with its own
        /// container, so settings and the database are not shared between tests.
        /// </summary>
        public RouteReadingTests()
        {
            Directory.CreateDirectory(work);
            // Any code that finds its configuration through XDG_CONFIG_HOME looks under this
            // test's own directory.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(work, "config"));
            // Relative paths used by the program's code resolve inside the test's directory.
            Environment.CurrentDirectory = work;
            if (Directory.Exists(Stick))
                Directory.Delete(Stick, true);
            container = new ModuleApplication("RouteReadingTests").BuildContainer(new[] { typeof(RouteReadingConfiguration).Assembly });
            // Must come before any strategy is created, so that every text dialog the module shows
            // reaches Dialogs and its queued answers.
            container.Inject<ITextDialogDisplayer>(dialogs);
            factory = container.GetInstance<IRouteReadingDataServiceFactory>();
            settings = container.GetInstance<RouteReadingSettings>();
        }

        public void Dispose()
        {
            // The database at the default location is released first, and only then are the stick
            // and the work directory deleted.
            factory.ReleaseDataService(factory.DefaultDatabaseLocation().FullName);
            if (Directory.Exists(Stick))
                Directory.Delete(Stick, true);
            Directory.Delete(work, true);
        }

        /// <summary>
        /// Records each dialog's caption in order and returns the next queued result; an empty
        /// queue makes Dequeue throw InvalidOperationException, which fails the test.
        /// </summary>
        private class Dialogs : ITextDialogDisplayer
        {
            public readonly Queue<TextDialogResult> Answers = new Queue<TextDialogResult>();
            public readonly List<string> Shown = new List<string>();

            public TextDialogResult Show(string text, string caption) { return Show(text, caption, TextDialogButtons.OK); }
            public TextDialogResult ShowOn(ISynchronizer owner, string text, string caption) { return Show(text, caption); }
            public TextDialogResult ShowOn(ISynchronizer owner, string text, string caption, TextDialogButtons buttons) { return Show(text, caption, buttons); }

            /// <summary>
            /// Every overload ends here, so Shown lists the captions of all text dialogs, whichever
            /// overload was called.
            /// </summary>
            public TextDialogResult Show(string text, string caption, TextDialogButtons buttons)
            {
                Shown.Add(caption);
                return Answers.Dequeue();
            }
        }

        /// <summary>
        /// A memory stick that is this handheld's (or another's), the sample files in its Load folder.
        /// </summary>
        private void Insert(string sample, bool own = true)
        {
            // Creating the folders again is harmless, so Insert can run a second time in the same
            // test.
            LoadFolder.Create();
            Directory.CreateDirectory(UnloadFolder);
            // The empty ID file is named by this device's ID, or by a fixed other ID when own is
            // false; ForeignStick_AsksBeforeLoading shows that the other ID makes the stick
            // foreign.
            File.WriteAllText(Path.Combine(Stick, (own ? NativeMethods.GetDeviceID() : "0123456789AB") + ".ID"), string.Empty);
            // CopyTo without overwrite throws on a name already in the folder, so a second Insert
            // relies on the earlier load having emptied Load.
            foreach (var file in new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", sample)).GetFiles())
                file.CopyTo(Path.Combine(LoadFolder.FullName, file.Name));
        }

        /// <summary>
        /// The strategy appends to the list it is given; an empty result means the run reported no
        /// errors.
        /// </summary>
        private static List<Error> Run(ITransferStrategy strategy)
        {
            var errors = new List<Error>();
            strategy.Execute(new Reporter(), errors);
            return errors;
        }

        private List<Error> Load(string sample)
        {
            Insert(sample);
            // Each call builds a new load strategy on the Load folder it just filled.
            return Run(new MemoryStickLoadStrategy(container, LoadFolder));
        }

        private List<Error> Unload()
        {
            // Unload writes into the Unload folder that Insert created.
            return Run(container.GetInstance<MemoryStickUnloadStrategy>());
        }

        private IRouteReadingDataService Database
        {
            // Each read asks the factory for the data service at the default location, so it
            // reflects whatever is there at that moment, including after a delete or an unarchive.
            get { return factory.CreateDataService(factory.DefaultDatabaseLocation().FullName); }
        }

        /// <summary>
        /// Single throws unless exactly one service has the account. The same value goes into
        /// Reading and CapturedReading, with a fixed capture time and the logger "12345", as if the
        /// reader had entered it.
        /// </summary>
        private void Read(string account, string reading, AmrTechnologyType technology = AmrTechnologyType.Manual)
        {
            var service = Database.GetServices().Single(item => item.AccountId == account);
            Database.ExecuteUpdate("Service", service.Id, new KeyValuePair<string, object>("Reading", reading), new KeyValuePair<string, object>("CapturedReading", reading),
                new KeyValuePair<string, object>("CapturedReadTechnology", technology), new KeyValuePair<string, object>("ReadingCapturedOn", new DateTime(2024, 5, 2, 9, 30, 0)),
                new KeyValuePair<string, object>("LoggedBy", "12345"));
        }

        private static XElement Account(XDocument unload, string id)
        {
            // Matches either unload layout: an AccountRecord element with an AccountID child, or
            // an account element with an accountId attribute. Single throws when no element or
            // more than one matches.
            return unload.Descendants().Single(item => (item.Name.LocalName == "AccountRecord" && (string)item.Element("AccountID") == id) || (item.Name.LocalName == "account" && (string)item.Attribute("accountId") == id));
        }

        [Fact]
        public void XmlVersion1_LoadsRoutesAndSettings_ReadingIsUnloadedArchivedAndUnarchived()
        {
            Insert("XmlV1");
            var load = new MemoryStickLoadStrategy(container, LoadFolder);
            // The summary counts the services before anything is loaded.
            Assert.Equal("Services: 3", load.GetSummary().Text);
            Assert.Empty(Run(load));

            // A successful load empties the Load folder.
            Assert.Empty(LoadFolder.GetFiles());
            Assert.Equal(new[] { "R100", "R200" }, Database.GetRoutes().Select(item => item.Name));
            var services = Database.GetServices().ToList();
            Assert.Equal(new[] { "1001", "1002", "2001" }, services.Select(item => item.AccountId));
            // The services form a chain 1→2→3; the last service has no next one.
            Assert.Equal(new int?[] { 2, 3, null }, services.Select(item => item.NextServiceId));
            var first = services[0];
            Assert.Equal("80010001", first.NormalizedAmrSerialNumber);
            Assert.Equal(AmrTechnologyType.OrionMe, first.ExpectedReadTechnology);
            Assert.Equal(new[] { "Name=A. Smith", "Address=1 Elm St" }, first.DispayFields.Select(item => item.Name + "=" + item.Value));
            Assert.Equal(1, first.Codes.Single(item => item.Type == MessageCodeType.Alert).Id);
            Assert.IsType<ExtendedStatusWorkItem>(first.WorkItems.Single());
            Assert.Equal(new DateTime(2024, 4, 1), ((PeriodWrokItem)services[2].WorkItems.Single()).CaptureWindowStart);
            Assert.Equal("Gate code 1234", first.ExtendedCommentToReader);
            Assert.Equal(new[] { "Meter buried", "Locked gate" }, Database.GetLookup("InformationCode").Select(item => item.Value));
            var meta = Database.GetMetaData();
            Assert.Equal("XmlVersion1", meta["UnloadStrategy"]);
            // The technologies are stored as the integer value of the flag combination, written as
            // text.
            Assert.Equal(((int)(AmrTechnologyType.OrionMe | AmrTechnologyType.Touch)).ToString(), meta["AmrTechnologies"]);
            Assert.Equal("1234", settings.Password);
            Assert.Equal(ManualEntryExceptionProcessing.RequiresRetryEntry, settings.ManualEntryExceptionProcessing);

            // A probe reading of the touch account, as the account page captures it.
            var probe = new VersaProbePacket { SerialNumber = "0080010002", Reading = "4321", ReadingDateTime = new DateTime(2024, 5, 2, 10, 0, 0) };
            // The probe's serial is trimmed of its leading zeros, "0080010002" to "80010002", to
            // match the normalized serial stored on load.
            Assert.True(new CapturedVersaProbePacket(probe, new GenericIdentity("12345"), new ResourceSoundPlayer()).UpdateService(Database.FindService(AmrTechnologyType.Touch, probe.SerialNumber.TrimStart('0')), Database));
            Assert.Equal(1, Database.GetRoutes().First().CompelteServices);
            Assert.Empty(Unload());

            var unload = XDocument.Load(Path.Combine(UnloadFolder, "RecUnload.xml"));
            var record = Account(unload, "1002");
            Assert.Equal("4321", (string)record.Element("CurrentRead"));
            Assert.Equal("12345", (string)record.Element("ReaderID"));
            // An account with no reading is still unloaded, with an empty CurrentRead.
            Assert.Equal("", (string)Account(unload, "1001").Element("CurrentRead"));

            var archives = container.GetInstance<ArchiveManager>();
            Assert.True(archives.HasArchives);
            // With the database deleted, the reading at the end can only come from the single zip
            // archive the unload made.
            factory.Delete(factory.DefaultDatabaseLocation().FullName);
            archives.Unarchive(archives.ArchiveLocation.GetFiles("*.zip").Single().Name);
            Assert.Equal("4321", Database.GetServices().Single(item => item.AccountId == "1002").Reading);
        }

        [Fact]
        public void XmlVersion3_LoadsRoutesAndSettings_ReadingIsUnloaded()
        {
            Assert.Empty(Load("XmlV3"));

            Assert.Equal(new[] { "1:R300", "2:R400" }, Database.GetRoutes().Select(item => item.Id + ":" + item.Name));
            var service = Database.GetServices().First();
            Assert.Equal("RC-1", service.ReadCenterIdentifier);
            Assert.Equal(1500, service.RawReadingHighLimit);
            Assert.Equal("Name=C. Jones", service.DispayFields.Select(item => item.Name + "=" + item.Value).Single());
            // The work items come back in file order, not sorted by Id.
            Assert.Equal(new[] { 28, 21, 24 }, service.WorkItems.Select(item => item.Id));
            Assert.Equal("RCA-0001", Database.GetMetaData()["RCAFileIdentifier"]);
            Assert.Equal("4321", settings.Password);
            Assert.True(settings.AdvanceOnHighLow);

            Read("3002", "52");
            Assert.Empty(Unload());

            var account = Account(XDocument.Load(Path.Combine(UnloadFolder, "RecUnload.xml")), "3002");
            // readMethod comes from the technology Read stores, Manual by default.
            Assert.Equal("Manual", (string)account.Attribute("readMethod"));
            Assert.Equal("52", (string)account.Descendants().Single(item => item.Name.LocalName == "read").Attribute("value"));
        }

        [Fact]
        public void XmlLoads_WrittenWithoutWhitespace_KeepEverySettingAndAccountElement()
        {
            Insert("XmlV1");
            var setConfig = Path.Combine(LoadFolder.FullName, "SetConfig.xml");
            // Saving with DisableFormatting removes the whitespace between elements; the load must
            // still read every setting.
            XDocument.Load(setConfig).Save(setConfig, SaveOptions.DisableFormatting);
            Assert.Empty(Run(new MemoryStickLoadStrategy(container, LoadFolder)));
            Assert.True(settings.HighLowInclusive);

            // The database is deleted so the second load starts with none.
            factory.Delete(factory.DefaultDatabaseLocation().FullName);
            Insert("XmlV3");
            var rcaLoad = Path.Combine(LoadFolder.FullName, "RcaLoad01.xml");
            XDocument.Load(rcaLoad).Save(rcaLoad, SaveOptions.DisableFormatting);
            Assert.Empty(Run(new MemoryStickLoadStrategy(container, LoadFolder)));
            Assert.True(settings.AdvanceOnHighLow);
            // The work items that follow the first account's comment.
            Assert.Equal(new[] { 28, 21, 24 }, Database.GetServices().First().WorkItems.Select(item => item.Id));
        }

        [Fact]
        public void Udc_LoadsCodesCommentsAndSettings_ReadingIsUnloadedAfterTheLoadedHeader()
        {
            Insert("Udc");
            var load = new MemoryStickLoadStrategy(container, LoadFolder);
            Assert.Equal("Services: 3", load.GetSummary().Text);
            // The first 364 bytes are taken before the load runs, to compare with the start of the
            // unloaded file.
            var header = File.ReadAllBytes(Path.Combine(LoadFolder.FullName, "udc.dat")).Take(364).ToArray();
            Assert.Empty(Run(load));

            Assert.Equal(new[] { "U10", "U20" }, Database.GetRoutes().Select(item => item.Name));
            var service = Database.GetServices().First();
            Assert.Equal("U1001", service.AccountId);
            Assert.Equal("Gate code 1234", service.ExtendedCommentToReader);
            Assert.Equal("Name=B. Brown", service.DispayFields.First().Name + "=" + service.DispayFields.First().Value);
            Assert.Equal(900, service.RawReadingHighLimit);
            Assert.Equal("Leaking meter", Database.GetLookup("MaintenanceCode").Single().Value);
            Assert.Equal("5678", settings.Password);

            Read("U1001", "465");
            // A reader's comment on a service whose service type is not set.
            Database.ExecuteUpdate("Service", Database.GetServices().Last().Id, new KeyValuePair<string, object>("ServiceTypeId", null),
                new KeyValuePair<string, object>("ExtendedCommentFromReader", "Dog in yard"), new KeyValuePair<string, object>("ExtendedCommentFromReaderDateTime", new DateTime(2024, 5, 2)));
            Assert.Empty(Unload());

            var unload = File.ReadAllBytes(Path.Combine(UnloadFolder, "udc.dat"));
            // 364 + 3 × 440 = 1684 bytes for the three services.
            Assert.Equal(header, unload.Take(364));
            Assert.Equal(364 + 3 * 440, unload.Length);
            // The double at 364 + 402, inside the first record, must equal the 465 given to U1001.
            Assert.Equal(465, BitConverter.ToDouble(unload, 364 + 402));
            Assert.True(new[] { "comment.txt", "RASETUP.TXT", "trcode.txt", "rdcode.txt", "cmtcode.txt" }.All(name => File.Exists(Path.Combine(UnloadFolder, name))));
            // comment.txt is read as UTF-16, which is what Encoding.Unicode decodes.
            Assert.Contains("Dog in yard", File.ReadAllText(Path.Combine(UnloadFolder, "comment.txt"), System.Text.Encoding.Unicode));
        }

        /// <summary>
        /// A file of numbered routes with split route names ("12.." in the header): each route is
        /// named by the record's sequence and its number, and unloaded as that number.
        /// </summary>
        [Fact]
        public void Udc_SplitNumericRouteNames_AreUnloadedAsTheNumberLoaded()
        {
            Insert("Udc");
            var file = Path.Combine(LoadFolder.FullName, "udc.dat");
            var loaded = File.ReadAllBytes(file);
            // The header is rebuilt at the same size: 2 zero bytes, then bytes 2–321, then "12..
            // " (10 UTF-16 characters, 20 bytes), then bytes 342–363, which is 364 bytes in all.
            var udc = new List<byte>(new byte[] { 0, 0 }.Concat(loaded.Skip(2).Take(320)).Concat(System.Text.Encoding.Unicode.GetBytes("12..      ")).Concat(loaded.Skip(342).Take(22)));
            // Each record: sequence "0012", its 8-character route name replaced by the number 7.
            for (var record = 364; record < loaded.Length; record += 442)
                udc.AddRange(System.Text.Encoding.Unicode.GetBytes("0012").Concat(loaded.Skip(record + 8).Take(282)).Concat(BitConverter.GetBytes((ushort)7)).Concat(loaded.Skip(record + 306).Take(136)));
            // Each rebuilt record has 8 + 282 + 2 + 136 = 428 bytes: the 16 bytes at offset 290
            // become a 2-byte 7, and everything after them moves up by 14.
            File.WriteAllBytes(file, udc.ToArray());
            Assert.Empty(Run(new MemoryStickLoadStrategy(container, LoadFolder)));
            // Every record now carries sequence "0012" and number 7, so all of them fall into one
            // route named "00120007".
            Assert.Equal("00120007", Database.GetRoutes().Single().Name);

            Assert.Empty(Unload());
            // The unloaded record holds the number 7 at the offset where the load file had it.
            Assert.Equal(7, BitConverter.ToUInt16(File.ReadAllBytes(Path.Combine(UnloadFolder, "udc.dat")), 364 + 290));
        }

        [Fact]
        public void Database_IsLoadedFromAnSdfFileAndUnloadedAsOne()
        {
            Assert.Empty(Load("XmlV1"));
            // The database is written as a file into the Load folder and then deleted, so the
            // second load can only come from that file.
            new DirectDatabaseUnloadStrategy(factory, dialogs, LoadFolder).Execute(new Reporter(), new List<Error>());
            factory.Delete(factory.DefaultDatabaseLocation().FullName);

            var load = new MemoryStickLoadStrategy(container, LoadFolder);
            Assert.Equal("Memory Stick(SDF v4)", load.GetSummary().StrategyName);
            Assert.Empty(Run(load));
            Assert.Equal(3, Database.GetServiceCount());
            // A database loaded this way is later unloaded by the direct-database strategy.
            Assert.Equal("DirectDatabase", Database.GetMetaData()["UnloadStrategy"]);

            Assert.Empty(Unload());
            Assert.True(File.Exists(Path.Combine(UnloadFolder, "Current.sdf")));
        }

        [Fact]
        public void PartialUnload_WritesCompletedServices_ArchivesThemAndRelinksTheRest()
        {
            // With partial unload on, only completed services are written out.
            settings.PartialLoadUnload = true;
            Assert.Empty(Load("XmlV1"));
            Read("1002", "310");
            Assert.Empty(Unload());

            var unload = XDocument.Load(Path.Combine(UnloadFolder, "RecUnload.xml"));
            Assert.Equal(new[] { "1002" }, unload.Descendants("AccountID").Select(item => (string)item));
            var services = Database.GetServices().ToList();
            // Only service 2, the one read, is archived.
            Assert.Equal(new bool?[] { null, true, null }, services.Select(item => item.IsArchived));
            // The chain is relinked around the archived service: 1→3, and 3's previous is 1, while
            // 2 no longer points anywhere.
            Assert.Equal(3, services[0].NextServiceId);
            Assert.Equal(1, services[2].PreviousServiceId);
            Assert.Null(services[1].NextServiceId);
            Assert.Equal("3", Database.GetMetaData()["LastServiceId"]);
            Assert.Equal(1, Database.GetRoutes().First().ArchiveServices);
            // The first route's one unfinished service is the first of the chain.
            Assert.Equal(1, Database.GetRoutes().First().LastService);
        }

        /// <summary>
        /// An earlier unload's history file is not replaced without the overwrite question, and one
        /// the user would not overwrite stays through the clean-up the page runs after the refusal.
        /// </summary>
        [Fact]
        public void XmlVersion1_Unload_AsksBeforeReplacingAnEarlierHistoryFile_ARefusedOneIsKept()
        {
            Assert.Empty(Load("XmlV1"));
            var history = Path.Combine(UnloadFolder, "RecHistory.xml");
            File.WriteAllText(history, "<HistoryRecords />");
            dialogs.Answers.Enqueue(TextDialogResult.No);
            // Answering No to the overwrite question makes the unload throw ApplicationException.
            Assert.Throws<ApplicationException>(() => Unload());
            // The clean-up runs after the refusal, as the page does, and must leave the history
            // file in place.
            container.GetInstance<MemoryStickUnloadStrategy>().CleanUp();
            Assert.True(File.Exists(history));

            dialogs.Answers.Enqueue(TextDialogResult.Yes);
            Assert.Empty(Unload());
            // The question is asked once on each attempt, so the caption appears twice.
            Assert.Equal(new[] { "Overwrite Unload Files", "Overwrite Unload Files" }, dialogs.Shown);
            Assert.False(File.Exists(history));
            Assert.True(File.Exists(Path.Combine(UnloadFolder, "RecUnload.xml")));
        }

        /// <summary>
        /// A captured gas reading shows at its pressure factor.
        /// </summary>
        [Fact]
        public void Rules_AGasReadingIsShownAtItsPressureFactor()
        {
            var circles = container.GetInstance<IEnumerable<CalvaVo.FieldSoftware.Model.GasDriveCircle>>();
            var service = new Service { Reading = "1000", CapturedReadTechnology = AmrTechnologyType.OrionMe, ResolutionId = circles.First().ID, GasPressureFactor = 1.5 };
            settings.ShowIndexReadingForGas = false;
            // The captured 1000 times the pressure factor 1.5 gives 1500, because index readings
            // for gas are turned off.
            Assert.Equal("1500", service.FormatReading(circles, settings));
        }

        [Fact]
        public void Unload_MarksHighReadings_AndWritesZeroForATamperedCapture()
        {
            // Set before the load, so the high/low check that the unload marks in ReadMode is
            // exclusive.
            settings.HighLowInclusive = false;
            Assert.Empty(Load("XmlV1"));
            Read("1001", "1600", AmrTechnologyType.OrionMe);
            Read("2001", "60", AmrTechnologyType.OrionMe);
            var probe = new VersaProbePacket { SerialNumber = "80010002", Reading = "4321", ReadingDateTime = DateTime.Now, Tamper = true };
            // A tampered probe capture is stored, and its account is then unloaded with the
            // reading "0".
            new CapturedVersaProbePacket(probe, new GenericIdentity("12345"), new ResourceSoundPlayer()).UpdateService(Database.FindService(AmrTechnologyType.Touch, "80010002"), Database);
            Assert.Empty(Unload());

            var unload = XDocument.Load(Path.Combine(UnloadFolder, "RecUnload.xml"));
            Assert.Equal("H", (string)Account(unload, "1001").Element("ReadMode"));
            Assert.Equal("R", (string)Account(unload, "2001").Element("ReadMode"));
            Assert.Equal("0", (string)Account(unload, "1002").Element("CurrentRead"));
        }

        [Fact]
        public void ForeignStick_AsksBeforeLoading()
        {
            Insert("XmlV1", false);
            var load = new MemoryStickLoadStrategy(container, LoadFolder);
            // A stick carrying another device's ID is offered in gray.
            Assert.Equal(System.Drawing.Color.Gray, load.GetSummary().SelectionColor);

            dialogs.Answers.Enqueue(TextDialogResult.No);
            // Refusing is not an error: nothing is loaded and the sample's two files stay in Load.
            Assert.Empty(Run(load));
            Assert.Equal(new[] { "Load Foreign Memory Stick" }, dialogs.Shown);
            Assert.Equal(2, LoadFolder.GetFiles().Length);

            dialogs.Answers.Enqueue(TextDialogResult.Yes);
            // The same strategy object is run again; this time the Yes answer lets it load all
            // three services.
            Run(load);
            Assert.Equal(3, Database.GetServiceCount());
        }

        /// <summary>
        /// The load strategy of a folder is chosen by the file found in it; a folder with none
        /// offers none.
        /// </summary>
        [Fact]
        public void LoadStrategy_IsChosenByTheFileFound()
        {
            // The stick folder exists, but the samples are identified straight from Data/, not
            // from the stick.
            Directory.CreateDirectory(Stick);
            var identifier = container.GetInstance<FileBasedTransferStrategyIdentifier>();
            var names = new List<string>();
            foreach (var sample in new[] { "XmlV1", "XmlV3", "Udc" })
            {
                var folder = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", sample));
                // The identifier returns a factory that builds the strategy, and the summary names
                // the format it found.
                names.Add(identifier.DetermineLoadStrategy(folder)().GetSummary().StrategyName);
            }
            Assert.Equal(new[] { "(XML v2)", "(XML v3.1)", "(UDC.DAT)" }, names);
            // A folder with no recognized file gives null, not a factory.
            Assert.Null(identifier.DetermineLoadStrategy(new DirectoryInfo(work)));
        }

        [Fact]
        public void Load_LeavesOutAnAccountWithAFatalError()
        {
            Insert("XmlV1");
            var file = Path.Combine(LoadFolder.FullName, "RecLoad.xml");
            // Giving the second account the first one's ID produces one fatal error.
            File.WriteAllText(file, File.ReadAllText(file).Replace("<AccountID>1002</AccountID>", "<AccountID>1001</AccountID>"));

            var errors = Run(new MemoryStickLoadStrategy(container, LoadFolder));
            Assert.Equal("Duplicate Account encountered", errors.Single(item => item.Type == ErrorType.Fatal).Message);
            // Only the duplicated service is left out; the chain closes over the gap from 1 to 3.
            Assert.Equal(new[] { 1, 3 }, Database.GetServices().Select(item => item.Id));
            Assert.Equal(3, Database.GetServices().First().NextServiceId);
        }
    }

    /// <summary>
    /// A progress window that shows nothing.
    /// </summary>
    internal class Reporter : IProgressReporter
    {
        /// <summary>
        /// Plain properties with no display; Canceled stays false unless a strategy sets it, so no
        /// run is stopped from here.
        /// </summary>
        public string ProgressText { get; set; }
        public ProgressStyle Style { get; set; }
        public int MaxProgress { get; set; }
        public int Progress { get; set; }
        public bool Canceled { get; set; }
    }
}

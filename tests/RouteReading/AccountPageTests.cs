/*
 * Runs the RouteReading program end to end and checks what reaches the database, the dialogs, the
 * screens and the unload file. Every UI test goes through Run, which wipes the config folders,
 * inserts a sample route, loads it with the memory stick load strategy, and hands the running
 * program to the test's steps. It then returns to the main page, disposes the cached service
 * manager and disconnects both ORION devices, so the next test in the same process starts clean.
 * ReadRoute moves from the main page to the account page. Key, Enter and Tap drive controls
 * through reflection, and Field reads private fields of forms. Modal forms are driven by callbacks
 * queued on app.DialogSteps, alongside queued Answers and Selections; InRange and Probing change
 * the shared devices fixture and restore it in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.RouteReading;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.Native;
using CalvaVo.FieldSoftware.RouteReading.Presenter;
using CalvaVo.FieldSoftware.RouteReading.TransferStrategy;
using CalvaVo.FieldSoftware.RouteReading.View;
using CalvaVo.FieldSoftware.Shell.Model;
using CalvaVo.FieldSoftware.View;
using Xunit;

namespace CalvaVo.FieldSoftware.Tests
{
    /// <summary>
    /// "Read Route" and the account page ("Paged Services") through RouteReading's Main on the
    /// stand-ins, a sample route loaded from the memory stick folder /Hard Disk/.
    /// </summary>
    [Collection("AccountPage")]
    public class AccountPageTests : RouteReadingRun
    {
        /// <summary>
        /// The collection fixture goes to RouteReadingRun, which exposes it as devices; InRange and
        /// Probing use that field to change the radio endpoints, the transceiver model and the
        /// probe.
        /// </summary>
        public AccountPageTests(DeviceStandIns devices) : base(devices)
        {
        }

        /// <summary>
        /// RouteReading on the rows given, the sample loaded through the memory stick load, then the
        /// steps from the main page.
        /// </summary>
        private void Run(string sample, string[] rows, Action<ProgramRun> steps, params string[] args)
        {
            // A route of its own each run (the database and what the last run saved).
            foreach (var folder in Directory.GetDirectories(config))
                Directory.Delete(folder, true);
            // Runs after the wipe, so the named sample (XmlV1 or XmlV3) is the only route this run
            // starts from.
            Insert(sample);
            // The base Run takes the device rows and the program's arguments. Caller arguments
            // such as /setting come first, and "-page RouteReadingMain" is appended so the program
            // opens on its main page.
            Run(rows, app =>
            {
                var errors = new List<Error>();
                // The load reads the Load folder under Stick and collects problems into errors
                // rather than throwing, so the empty-list assertion is what stops a test whose
                // route failed to load.
                new MemoryStickLoadStrategy(app.Container, new DirectoryInfo(Path.Combine(Stick, "Load"))).Execute(new Reporter(), errors);
                Assert.Empty(errors);
                // The try/finally makes the cleanup run even when a step's assertion throws;
                // otherwise a failing test would leave devices connected for the tests that follow
                // in the process.
                try
                {
                    steps(app);
                }
                finally
                {
                    // The devices closed as the program's end closes them (the tests share a process).
                    app.Shell.Navigate("RouteReadingMain", false);
                    // The service manager is in the container's cache only once Read Route has
                    // created one. The ContainsEntry check covers runs that never reach the
                    // account page, such as RR14.
                    var cache = app.Container.GetInstance<Cache<CacheKey, object>>();
                    if (cache.ContainsEntry<IServiceManager>())
                        cache.Get<IServiceManager>().Dispose();
                    // Both ORION device managers are looked up by name and disconnected whichever
                    // device row the run configured.
                    foreach (var device in new[] { "ORION ME", "ORION CE" })
                        app.Container.GetInstance<IDeviceManager>(device).Disconnect();
                }
            }, args.Concat(new[] { "-page", "RouteReadingMain" }).ToArray());
        }

        /// <summary>
        /// "Read Route", the PIN typed, OK once the devices started: the account page.
        /// </summary>
        private static void ReadRoute(ProgramRun app, string pin = "1234")
        {
            // RR8 opens Read Route itself to try a short PIN first; skipping the navigation here
            // keeps that same page instead of opening it again.
            if (app.Shell.CurrentPage != "Read Route")
                app.Shell.Navigate("Read Route", true);
            // Pumping lets the newly shown page create and show its controls before the visible
            // text box is looked up.
            app.Pump();
            app.Find<TextBox>(box => box.Visible).Text = pin;
            // Left stays disabled until the PIN is long enough (RR8 shows "12" is refused), so the
            // wait must come before the press.
            app.WaitFor(() => app.Shell.LeftEnabled);
            app.Shell.PressLeft();
            // Either outcome ends the wait: the account page opens, or Left becomes enabled again
            // while the page is still Read Route, which is taken as startup having stopped.
            app.WaitFor(() => app.Shell.CurrentPage == "Paged Services" || app.Shell.LeftEnabled);
            if (app.Shell.CurrentPage != "Paged Services")
            {
                // On the failure path, the visible list on Read Route holds the startup progress
                // steps. Steps whose ErrorType is not Information are joined as "Name: Text"
                // pairs, so the assertion message names each failing step.
                var steps = (IEnumerable<RenderedProgressStep>)app.Find<MenuListBox>(box => box.Visible).DataSource;
                var failed = string.Join("; ", steps.Where(step => step.ErrorType != ErrorType.Information).Select(step => step.Name + ": " + step.Text));
                Assert.True(failed == string.Empty, failed);
            }
        }

        /// <summary>
        /// The service as the database holds it (GetService gives the one the program holds).
        /// </summary>
        private static Service Saved(ProgramRun app, int id)
        {
            // GetServices reads every service, and Single throws when no service, or more than
            // one, has the id.
            return Data(app).GetServices().Single(item => item.Id == id);
        }

        /// <summary>
        /// The service's work items taken away (from the database and the service the program holds).
        /// </summary>
        private static void WithoutWorkItems(ProgramRun app, int id)
        {
            // The rows are deleted from the WorkItem table, and then the in-memory list is
            // cleared, so the database and the program's copy agree. With pending items left, the
            // tests' readings would not complete the service.
            Data(app).ExecuteNonQuery("delete WorkItem where ServiceId = @ServiceId", new KeyValuePair<string, object>("@ServiceId", id));
            Data(app).GetService(id).WorkItems.Clear();
        }

        /// <summary>
        /// Each call asks the factory for a new data service on its default database location. No
        /// instance is kept between calls, so every query sees what the program has saved so far.
        /// </summary>
        private static IRouteReadingDataService Data(ProgramRun app)
        {
            var factory = app.Container.GetInstance<IRouteReadingDataServiceFactory>();
            return factory.CreateDataService(factory.DefaultDatabaseLocation().FullName);
        }

        /// <summary>
        /// With ShowToReaderMessage set to False, only the alert dialog is expected after the PIN.
        /// </summary>
        [Fact]
        public void RR8_ReadRouteRefusesAShortPinStartsTheDevicesAndOpensTheFirstService()
        {
            // Two device rows of the form name@port, where the other tests configure one;
            // ReadRoute's failure check covers starting both.
            Run("XmlV1", new[] { "IR Head@COM1", "ORION ME@COM7" }, app =>
            {
                app.Shell.Navigate("Read Route", true);
                app.Pump();
                app.Find<TextBox>(box => box.Visible).Text = "12";
                app.Pump();
                // "12" is too short, so Left stays disabled and ReadRoute below still finds the
                // same page.
                Assert.False(app.Shell.LeftEnabled);
                // The first service's alert pops up once (its comment to the reader is set not to).
                app.Answers.Enqueue("OK");
                // "READER1" is passed as the PIN instead of the default "1234"; the OK queued
                // above answers the alert that follows.
                ReadRoute(app, "READER1");
                app.WaitFor(() => app.Dialogs.Count == 1);
                // Dialog entries have the form "Title|Text". Carriage returns are removed so the
                // expected text holds whichever line ending the dialog used.
                Assert.Equal("Message To Reader|Alert Code: Dog on premises\n", app.Dialogs[0].Replace("\r", ""));
                // The flag records that the first service's pop-up has been shown, so it is not
                // raised again.
                Assert.True(Data(app).GetService(1).HasProcessedPopUpMessage);
            }, "/setting:\"ShowToReaderMessage:False\"");
        }

        /// <summary>
        /// The route's ORION ME (80030001, battery low, test tamper) and CE (80040001) endpoints in the radios'
        /// range, the sample's own ones put back afterwards.
        /// </summary>
        private void InRange(Action run)
        {
            // The fixture's current endpoint list is kept as a string and written back in finally.
            var kept = devices.Get("radio_endpoints");
            // The ME endpoint reports reading 1234, firmware 3.7, a 60-minute profile interval,
            // three history pairs and a flow-rate study with rates 5, 9 and 7. The CE endpoint
            // reports reading 15; RR9 and RR11 assert on these values.
            devices.Set("radio_endpoints", "[{\"kind\": \"ME\", \"serial\": 80030001, \"reading\": 1234, \"rssi\": -60, \"status\": {\"endpoint_type\": 2, \"indicators\": 584115552258, \"dials\": 7, \"dual\": false},"
                + " \"firmware\": {\"type\": 1, \"major\": 3, \"minor\": 7}, \"profile_interval\": 60, \"interval_history\": [[1234, 0], [1230, 1], [1225, 0]], \"time_offset\": -3600, \"flow_rate_study\": {\"started\": true, \"rates\": [5, 9, 7]}},"
                + " {\"kind\": \"CE\", \"serial\": 80040001, \"endpoint_type\": 1, \"status\": [1, 0, 0, 0], \"reading\": 15, \"rssi\": -70}]");
            // The try/finally restores the fixture even when the run throws, because the other
            // tests share the same devices.
            try
            {
                run();
            }
            finally
            {
                // Restores the endpoints saved above.
                devices.Set("radio_endpoints", kept);
                // RR9 switches the transceiver to CE partway through, so the model is set back to
                // ME for whichever test comes next.
                devices.Set("transceiver.model", "\"ME\"");
            }
        }

        /// <summary>
        /// Two program runs on XmlV3: the ME radio reads service 1, then the CE radio reads service
        /// 3 and the tamper is processed through the Exception button.
        /// </summary>
        [Fact]
        public void RR9_ReadingsFromTheMeAndCeRadiosArriveOnTheirAccounts()
        {
            InRange(() =>
            {
                Run("XmlV3", new[] { "ORION ME@COM7" }, app =>
                {
                    // Without its work items the reading completes the service.
                    WithoutWorkItems(app, 1);
                    // Answers the dialog that ReadRoute's startup raises.
                    app.Answers.Enqueue("OK");
                    ReadRoute(app);
                    // Radio readings arrive in the background, so the test polls until the
                    // service's captured technology becomes OrionMe.
                    app.WaitFor(() => Data(app).GetService(1).CapturedReadTechnology == AmrTechnologyType.OrionMe);
                    var service = Data(app).GetService(1);
                    Assert.Equal("1234", service.Reading);
                    // LoggedBy holds the PIN that ReadRoute typed, which defaults to "1234", not
                    // the meter reading.
                    Assert.Equal("1234", service.LoggedBy);
                    // Both flags come from the ME endpoint's status in InRange.
                    Assert.Equal(new bool?[] { true, true }, new[] { service.HasLowBattery, service.HasTamper });
                    var route = Data(app).GetRoutes().Single(item => item.Name == "R300");
                    // CompelteServices is the route's property name as it stands. The reading
                    // completes service 1 and brings one low battery and one tamper into the route
                    // counts.
                    Assert.Equal(new[] { 1, 1, 1 }, new[] { route.CompelteServices, route.EndpointLowBatterys, route.TotalTampers });
                    // Read back, its status keeps the ME endpoint's type: the low battery is listed.
                    var readBack = Saved(app, 1).ReadingStatus;
                    // ReadingStatusModel turns the stored status back into icon names; exactly one
                    // icon, the low-battery one, is expected.
                    Assert.Equal(new[] { "EndpointLowBattery.png" }, new ReadingStatusModel(readBack).GetIconNames());
                });
                // The second run's transceiver is CE. InRange's finally sets it back to ME.
                devices.Set("transceiver.model", "\"CE\"");
                // This Run wipes the config folders again, so the CE run starts from a fresh copy
                // of the sample.
                Run("XmlV3", new[] { "ORION CE@COM7" }, app =>
                {
                    app.Answers.Enqueue("OK");
                    ReadRoute(app);
                    // Service 3 is the account the CE endpoint's reading arrives on.
                    app.WaitFor(() => Data(app).GetService(3).CapturedReadTechnology == AmrTechnologyType.OrionCe);
                    Assert.Equal("15", Data(app).GetService(3).Reading);
                    // Its firmware version is still to do: the service is not complete yet.
                    Assert.Equal(0, Data(app).GetRoutes().Sum(route => route.CompelteServices));

                    // Its tamper processed: the previous reading accepted with a trouble code.
                    Key(app, 'n');
                    // Key sends its character twice by default, so these two calls are two
                    // double-N presses before the Exception button appears.
                    Key(app, 'n');
                    // btnException is a private field of the AccountPage control, which is found
                    // by type name and read through Field.
                    var exception = Field<Button>(app.Find<BaseUserControl>(item => item.GetType().Name == "AccountPage"), "btnException");
                    app.WaitFor(() => exception.Visible);
                    Assert.Equal("Exception", exception.Text);
                    // Single asserts the sample has exactly one maintenance code. It is queued for
                    // the selection that btnSelectTroubleCode asks for.
                    app.Selections.Enqueue(Data(app).GetLookup("MaintenanceCode").Single());
                    // One step drives the whole exception form: it accepts the previous reading,
                    // picks the queued trouble code, then confirms with miOk.
                    app.DialogSteps.Enqueue(form =>
                    {
                        Tap(Field<Control>(form, "btnAcceptPrevious"));
                        Tap(Field<Control>(form, "btnSelectTroubleCode"));
                        Field<MenuItem>(form, "miOk").PerformClick();
                        return true;
                    });
                    // The click opens a modal form, so it is posted with BeginInvoke. A direct
                    // PerformClick would block this thread until the form closed, before any
                    // queued step could act on it.
                    exception.BeginInvoke((Action)exception.PerformClick);
                    // The exception is handled once every queued step has been consumed and no
                    // modal form is left open.
                    app.WaitFor(() => app.DialogSteps.Count == 0 && !Application.OpenForms.Cast<Form>().Any(form => form.Modal));
                    var processed = Data(app).GetService(3);
                    // Accepting the previous reading replaces the radio reading with "7", marks
                    // the exception processed and sets the capture to Manual.
                    Assert.Equal(new object[] { "7", true, AmrTechnologyType.Manual }, new object[] { processed.Reading, processed.ExceptionProcessed, processed.CapturedReadTechnology });
                    Assert.Contains(processed.Codes, code => code.Type == MessageCodeType.Maintenance && code.Id == 1);
                    // Progress's Tampers and Leak rows search by the indicator they count.
                    Func<StatusIndicator, IEnumerable<string>> exceptions = indicator => Data(app).Search(new[] { new ServiceSearchCriteria { SearchBy = "Exception", SelectionValue = indicator } }).Select(item => item.ServiceTitle);
                    // Both tamper bits together are the indicator searched for; only account 4001
                    // matches, and a Leak search finds no account.
                    Assert.Equal(new[] { "4001" }, exceptions(StatusIndicator.MagneticTamper | StatusIndicator.EndpointTamper));
                    Assert.Empty(exceptions(StatusIndicator.Leak));

                    // Its indicators' legend, then all its display fields (with BEACON).
                    var shown = new List<string>();
                    // The page is looked up again for the two buttons pressed below.
                    var page = app.Find<BaseUserControl>(item => item.GetType().Name == "AccountPage");
                    // The steps are queued in the order the buttons are pressed below: first the
                    // indicator legend, then the all-fields list, each closed by its own control.
                    app.DialogSteps.Enqueue(form =>
                    {
                        shown.AddRange(((IEnumerable<StatusIndicatorViewModel>)Field<MenuListBox>(form, "statusIndicatorList").DataSource).Select(item => item.Title));
                        Field<MenuItem>(form, "miClose").PerformClick();
                        return true;
                    });
                    app.DialogSteps.Enqueue(form =>
                    {
                        shown.AddRange(((IEnumerable<DisplayField>)Field<MenuListBox>(form, "fieldList").DataSource).Select(item => item.Name + "=" + item.Value));
                        Field<Button>(form, "btnClose").PerformClick();
                        return true;
                    });
                    // The flag is set on the shared settings before btnAllFields opens its form.
                    app.Container.GetInstance<RouteReadingSettings>().BEACONFeaturesEnable = true;
                    foreach (var name in new[] { "btnIndicators", "btnAllFields" })
                    {
                        // The queue length before the press lets the wait tell when this button's
                        // own step has run.
                        var steps = app.DialogSteps.Count;
                        var button = Field<Button>(page, name);
                        button.BeginInvoke((Action)button.PerformClick);
                        // The wait ends once the queue is shorter than before and no modal form
                        // remains.
                        app.WaitFor(() => app.DialogSteps.Count < steps && !Application.OpenForms.Cast<Form>().Any(form => form.Modal));
                    }
                    // Only the first two entries are compared: the first legend title and the
                    // first display field.
                    Assert.Equal(new[] { "Magnetic Tamper", "Account Id=4001" }, shown.Take(2));
                });
            });
        }

        /// <summary>
        /// A dialog step for one kind of window only (others keep it waiting).
        /// </summary>
        private static Func<Form, bool> On<T>(Func<Form, bool> step)
        {
            // The && short-circuits: for a form of any other type the step is never called, and
            // the false result leaves this entry queued for a later form.
            return form => form is T && step(form);
        }

        /// <summary>
        /// Work items on service 1 over the ME radio: four complete on their own, the firmware item
        /// is processed from the form, each result is opened, and the unload file is checked.
        /// </summary>
        [Fact]
        public void RR11_WorkItemsCollectedOverTheMeRadioShowWhatCameBackAndAreUnloaded()
        {
            InRange(() => Run("XmlV3", new[] { "ORION ME@COM7" }, app =>
            {
                // The file's items (extended status, history) come through the transceiver's static
                // queue by themselves, the history with the mobile configuration; the firmware
                // version, the reader's own, is collected from the form.
                app.Answers.Enqueue("OK");
                ReadRoute(app);
                // The button is found once by its text and then polled until it is enabled.
                var button = app.Find<Button>(item => item.Text == "Work Items");
                // Four items complete without help. The form opens only after they have, so the
                // list the step sees holds just the firmware item still to do.
                app.WaitFor(() => button.Enabled && Data(app).GetService(1).WorkItems.Count(item => item.CompletedOn.HasValue) == 4);
                // The step returns false while any item is incomplete, so it stays queued and runs
                // again on later calls until the list is finished.
                app.DialogSteps.Enqueue(On<IWorkItemsForm>(form =>
                {
                    var list = Field<MenuListBox>(form, "workItemlistbox");
                    var next = ((IEnumerable<WorkItemViewModel>)list.DataSource).ToList().FindIndex(item => !item.IsCompleted);
                    // An item already processing is not selected again, so miProcess is not
                    // clicked twice on the same item.
                    if (next >= 0 && !((IList<WorkItemViewModel>)list.DataSource)[next].IsProcessing)
                    {
                        list.SelectedIndex = next;
                        Field<MenuItem>(form, "miProcess").PerformClick();
                    }
                    return next < 0;
                }));
                // Each result opened: the history's summary, the firmware, the extended status
                // (dialogs).
                Func<int, int, Func<Form, bool>> open = (index, dialogs) => On<IWorkItemsForm>(form =>
                {
                    // Waits until at least the given number of dialogs has appeared before opening
                    // the item at the given index. This keeps the openings behind the messages of
                    // earlier ones.
                    if (app.Dialogs.Count < dialogs)
                        return false;
                    Field<MenuListBox>(form, "workItemlistbox").SelectedIndex = index;
                    Field<MenuItem>(form, "miProcess").PerformClick();
                    return true;
                });
                var texts = new List<string>();
                // Index 2 opens first; its results appear in the history summary form handled
                // next.
                app.DialogSteps.Enqueue(open(2, 0));
                app.DialogSteps.Enqueue(On<IHistoricalDataSummaryForm>(form =>
                {
                    // Two labels give their text and two check boxes their Checked state, yielding
                    // "60 Minutes", "3", "True", "False" for the ME endpoint in InRange.
                    texts.AddRange(new[] { "label11", "label10", "chkTamper", "chkLeak" }.Select(name => Field<Control>(form, name)).Select(item => item is CheckBox ? ((CheckBox)item).Checked.ToString() : item.Text));
                    Field<MenuItem>(form, "menuItem1").PerformClick();
                    return true;
                }));
                // OK answers the firmware message and Close answers the extended-status one, in
                // the order the dialogs appear.
                app.Answers.Enqueue("OK");
                app.Answers.Enqueue("Close");
                app.DialogSteps.Enqueue(open(1, 0));
                // Opens index 0 only after two dialogs exist: the startup one and the firmware
                // one.
                app.DialogSteps.Enqueue(open(0, 2));
                app.DialogSteps.Enqueue(On<IWorkItemsForm>(form =>
                {
                    // Closes the form with menuItem2 only after the third dialog, the extended
                    // status, has been shown.
                    if (app.Dialogs.Count < 3)
                        return false;
                    Field<MenuItem>(form, "menuItem2").PerformClick();
                    return true;
                }));
                // Posted so the modal work items form opens after this line returns and the queued
                // steps can drive it.
                button.BeginInvoke((Action)button.PerformClick);
                app.WaitFor(() => app.DialogSteps.Count == 0 && !Application.OpenForms.Cast<Form>().Any(form => form.Modal));

                var collected = Data(app).GetService(1);
                // Saved re-reads the service from the database, so the extended status with its
                // WWM endpoint type has been stored.
                Assert.Equal(EndpointType.WWM, Saved(app, 1).ExtendedStatus.EndpointType);
                Assert.Equal(1, Data(app).GetRoutes().Single(route => route.Name == "R300").CompelteServices);
                // Five completed ids: the four that finished on their own plus the firmware item
                // processed from the form.
                Assert.Equal(new[] { 21, 22, 24, 26, 28 }, collected.WorkItems.Where(item => item.CompletedOn.HasValue).Select(item => item.Id).OrderBy(id => id));
                Assert.Equal(new[] { "60 Minutes", "3", "True", "False" }, texts);
                // Dialogs[0] is the startup message; entries 1 and 2 are the results opened from
                // the form.
                Assert.Equal("Firmware Version|Endpoint reports version 3.7", app.Dialogs[1]);
                Assert.Equal("LowBattery|BatLow|TestTmp", app.Dialogs[2]);
                var errors = new List<Error>();
                // The unload runs inside the program while its container is alive and writes
                // RecUnload.xml under the stick's Unload folder.
                app.Container.GetInstance<MemoryStickUnloadStrategy>().Execute(new Reporter(), errors);
                Assert.Empty(errors);
            }));
            // Read after the run and InRange have ended, since the file stays on the stick.
            var unload = File.ReadAllText(Path.Combine(Stick, "Unload", "RecUnload.xml"));
            // The flow-rate results follow from the rates 5, 9 and 7: three intervals, maximum 9,
            // minimum 5, total 21. In each history pair, the second value appears as the tamper
            // attribute: [1230, 1] is written with tamper="true".
            foreach (var written in new[] { "<getExtendedStatus><completed", "<data><byte value=\"02\" />", "<getFirmwareVersion version=\"3.7\"><completed", "<getMobileConfiguration profileInterval=\"60\"",
                "period=\"interval\"><completed", "<results intervals=\"3\" maximum=\"9\" minimum=\"5\" total=\"21\"", "value=\"1234\"><status reverseFlow=\"false\" tamper=\"false\"", "value=\"1230\"><status reverseFlow=\"false\" tamper=\"true\"", "value=\"1225\">" })
                Assert.Contains(written, unload);
        }

        /// <summary>
        /// Parses a daily history packet directly, formats its reads, and checks a truncated body
        /// without running the program.
        /// </summary>
        [Fact]
        public void Rules_AHistoryBlockHeardOverTheRadioAndItsReads()
        {
            // 'E' source 'O' 0x82 [block 1][count 3] but two reads: 2000-01-02 reading 10, then a
            // day later 12 with the tamper bit.
            var body = new byte[] { (byte)'E', 1, 0, 0, 0, (byte)'O', 0x82, 1, 0, 3 }
                .Concat(BitConverter.GetBytes(86400u)).Concat(BitConverter.GetBytes(10u)).Concat(BitConverter.GetBytes(0UL))
                .Concat(BitConverter.GetBytes(172800u)).Concat(BitConverter.GetBytes(12u)).Concat(BitConverter.GetBytes(1UL)).ToArray();
            // The body's first byte is passed as the packet kind with it; the cast asserts that
            // Parse recognised the body as daily history.
            var block = ((DailyHistoryReceivedPacket)OrionReplyPackets.Parse(new ParsedTransceiverReceivedPacket(body[0], 1, body))).Block;
            Assert.Equal(1, block.BlockNumber);
            Assert.Equal(HistoryBlockType.Daily, block.BlockType);
            // A WWM status built from ten zero bytes is enough for FormatHistoryBlocks to format
            // the reads; SelectMany flattens the reads of every formatted block.
            var reads = new[] { block }.AsEnumerable().FormatHistoryBlocks(Status.Create(EndpointType.WWM, new byte[10])).SelectMany(item => item.Reads);
            // Although the count byte says 3, the body holds two reads, and exactly two are
            // expected. Their times, 86400 and 172800, differ by 86400, and the dates are a day
            // apart.
            Assert.Equal(new[] { "2000-01-02 10 False", "2000-01-03 12 True" }, reads.Select(read => read.ReadingDate.Value.ToString("yyyy-MM-dd") + " " + read.FullReading + " " + read.Tamper));
            // Cut to eight bytes, the body is not turned into a history packet; Parse returns the
            // plain packet type instead of throwing.
            Assert.IsType<ParsedTransceiverReceivedPacket>(OrionReplyPackets.Parse(new ParsedTransceiverReceivedPacket(body[0], 1, body.Take(8).ToArray())));
        }

        /// <summary>
        /// A reading typed into the account page's box and confirmed with Enter.
        /// </summary>
        private static void Enter(ProgramRun app, string reading)
        {
            // The entry box is the visible TextBox whose grandparent is the AccountPage control,
            // matched by type name.
            var box = app.Find<TextBox>(item => item.Visible && item.Parent.Parent is BaseUserControl && item.Parent.Parent.GetType().Name == "AccountPage");
            box.Text = reading;
            // Enter is raised through the protected OnKeyDown because the page acts on the key,
            // not on the Text change.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new KeyEventArgs(Keys.Enter) });
            // Pumps so the handlers run and any resulting dialog is raised before the caller
            // checks the outcome.
            app.Pump();
        }

        /// <summary>
        /// A quick key typed on the account page, as often as the tap count (2) asks.
        /// </summary>
        private static void Key(ProgramRun app, char key, int taps = 2)
        {
            // Looks up the account page again on each call, so the key goes to whichever account
            // page is showing now.
            var page = app.Find<BaseUserControl>(item => item.GetType().Name == "AccountPage");
            // ProcessDialogChar is looked up on BaseUserControl itself and invoked once per tap. A
            // call with the default taps = 2 is the double press the tests' comments write as "N
            // N".
            for (var i = 0; i < taps; i++)
                typeof(BaseUserControl).GetMethod("ProcessDialogChar", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { key });
            // Pumps once after all taps, letting the navigation or dialog they trigger take effect
            // before the caller asserts.
            app.Pump();
        }

        /// <summary>
        /// Uses XmlV1 with ShowNoUsage on: the high/low re-entry, no-usage, bookmark, skip, reverse
        /// and start-of-route keys on the first three services.
        /// </summary>
        [Fact]
        public void RR9_ManualEntryWithTheHighLowCheckNoUsageBookmarkSkipAndNavigation()
        {
            Run("XmlV1", new[] { "ORION ME@COM7" }, app =>
            {
                // Without work items, a saved reading completes service 1, as the route count
                // below expects.
                WithoutWorkItems(app, 1);
                app.Answers.Enqueue("OK");
                ReadRoute(app);
                // Above the high limit 1500: re-entry asked for (SetConfig's HighLowRekey), a
                // different one refused, the same one saved.
                Enter(app, "2000");
                // 2000 is above the limit, so it is held for re-entry and nothing is saved yet.
                Assert.Null(Saved(app, 1).Reading);
                // OK answers the mismatch message that 1999 raises.
                app.Answers.Enqueue("OK");
                Enter(app, "1999");
                // Dialogs[0] is the startup message, so the mismatch is the second entry.
                app.WaitFor(() => app.Dialogs.Count == 2);
                Assert.StartsWith("Reentry Mismatch|", app.Dialogs[1]);
                // After the mismatch, 2000 is entered afresh and then repeated, and the matching
                // re-entry is saved.
                Enter(app, "2000");
                Enter(app, "2000");
                app.WaitFor(() => Data(app).GetService(1).Reading == "2000");
                Assert.Equal(AmrTechnologyType.Manual, Data(app).GetService(1).CapturedReadTechnology);
                Assert.Equal(1, Data(app).GetRoutes().First().CompelteServices);
                // LoggedBy holds the PIN ReadRoute typed.
                Assert.Equal("1234", Data(app).GetService(1).LoggedBy);
                // From the read account U U goes on to the next unread one.
                Key(app, 'p');
                // P P first moves away from the read account so that U U has an unread one to go
                // on to.
                Key(app, 'u');
                // The current service is read from the service manager in the container's cache.
                Assert.Equal(2, app.Container.GetInstance<Cache<CacheKey, object>>().Get<IServiceManager>().Current.Id);

                // On to the second service: the same as its previous reading, no usage.
                app.Answers.Enqueue("OK");
                // Typing 300 equal to the previous reading raises the No Usage message; the OK
                // queued above answers it.
                Enter(app, "300");
                app.WaitFor(() => Data(app).GetService(2).Reading == "300");
                // Dialogs now holds the startup, mismatch and No Usage messages.
                Assert.StartsWith("No Usage|", app.Dialogs[2]);
                Assert.True(Data(app).GetService(2).HasNoUsage);
                Assert.Equal(1, Data(app).GetRoutes().First().NoUsages);

                // Third service: bookmark, skip; back with P P, then next skipped and bookmarked.
                Key(app, 'b');
                // B B bookmarks the current third service.
                Assert.True(Data(app).GetService(3).IsBookmarked);
                // With skipping on, Z Z asks for confirmation, which the queued Yes answers.
                app.Container.GetInstance<RouteReadingSettings>().SkippedMode = SkippedMode.On;
                app.Answers.Enqueue("Yes");
                Key(app, 'z');
                // Skipping is awaited because it completes after the confirmation.
                app.WaitFor(() => Data(app).GetService(3).IsSkipped == true);
                Key(app, 'p');
                Key(app, 'p');
                Key(app, 'w');
                Key(app, 'p');
                Key(app, 'c');
                // After the P P, W W, P P, C C presses, the current account is the third service
                // again.
                Assert.Equal(3, app.Container.GetInstance<Cache<CacheKey, object>>().Get<IServiceManager>().Current.Id);

                // F F to the file's start; D D reverses (the "<" by the entry box), then F F by
                // route goes to the route's last account.
                var settings = app.Container.GetInstance<RouteReadingSettings>();
                // The enum member StartOfFIle is spelled as it stands. In this mode F F records
                // service 1 as StartServiceId in the metadata.
                settings.RouteStartMode = RouteStartMode.StartOfFIle;
                Key(app, 'f');
                Assert.Equal("1", Data(app).GetMetaData()["StartServiceId"]);
                // Yes answers the confirmation that D D raises before reversing.
                app.Answers.Enqueue("Yes");
                Key(app, 'd');
                // Reversed order is shown by the "<" label beside the entry box.
                Assert.True(app.Find<Label>(label => label.Text == "<").Visible);
                settings.RouteStartMode = RouteStartMode.StartOrRoute;
                Key(app, 'f');
                // Under StartOrRoute, F F records service 2 instead.
                Assert.Equal("2", Data(app).GetMetaData()["StartServiceId"]);
            }, "/setting:\"ShowNoUsage:True\"");
        }

        /// <summary>
        /// Covers skipping with a trouble code or reader code, the Uncompleted navigation mode,
        /// Clear Reading, F6 unskip, and how a skipped account read by hand is counted.
        /// </summary>
        [Fact]
        public void RR9_SkipWithATroubleCodeClearReadingAndTheUncompletedNavigationMode()
        {
            Run("XmlV1", new[] { "ORION ME@COM7" }, app =>
            {
                app.Answers.Enqueue("OK");
                ReadRoute(app);
                // The delegate re-queries R100 on each call, so every assertion sees the current
                // counts.
                Func<Route> r100 = () => Data(app).GetRoutes().Single(route => route.Name == "R100");
                var current = (Func<int>)(() => app.Container.GetInstance<Cache<CacheKey, object>>().Get<IServiceManager>().Current.Id);
                // The first account skipped with the trouble code picked.
                app.Container.GetInstance<RouteReadingSettings>().SkippedMode = SkippedMode.TroubleCode;
                // Single asserts there is one maintenance code; it answers the code list that Z Z
                // opens in TroubleCode mode.
                app.Selections.Enqueue(Data(app).GetLookup("MaintenanceCode").Single());
                Key(app, 'z');
                var service = Data(app).GetService(1);
                // The skip stores the picked code's id 1 and its type, and adds the code to the
                // service.
                Assert.Equal(new int?[] { 1, (int)MessageCodeType.Maintenance }, new[] { service.SkippedCode, service.SkippedCodeType });
                Assert.True(service.IsSkipped);
                Assert.Contains(service.Codes, code => code.Type == MessageCodeType.Maintenance && code.Id == 1);
                // A skip completes the account, so R100 counts one.
                Assert.Equal(1, r100().CompelteServices);

                // A A: next goes to the uncompleted accounts only; a reading saved goes on to the next.
                Key(app, 'a');
                // A A switches the navigation mode, and the shell title shows Uncompleted.
                Assert.Equal("Uncompleted", app.Shell.Title);
                Key(app, 'n');
                Assert.Equal(2, current());
                app.Answers.Enqueue("OK");
                Enter(app, "300");
                // Saving a reading moves on by itself, here to service 3.
                app.WaitFor(() => current() == 3);
                // Completed is now 2 (the skip and the reading), and 300 also counted as no usage.
                Assert.Equal(new[] { 2, 1 }, new[] { r100().CompelteServices, r100().NoUsages });
                Key(app, 'n');
                // N N stays on service 3, the last uncompleted account.
                Assert.Equal(3, current());
                // The last account skipped with a reader code.
                app.Container.GetInstance<RouteReadingSettings>().SkippedMode = SkippedMode.ReaderCode;
                // Last picks the final information code, whose id 2 is stored below.
                app.Selections.Enqueue(Data(app).GetLookup("InformationCode").Last());
                Key(app, 'z');
                service = Data(app).GetService(3);
                Assert.Equal(new int?[] { 2, (int)MessageCodeType.Information }, new[] { service.SkippedCode, service.SkippedCodeType });
                Assert.Contains(service.Codes, code => code.Type == MessageCodeType.Information && code.Id == 2);
                // Nothing uncompleted is left: N N comes back to the account shown.
                Key(app, 'n');
                // Same compares instances: N N leaves the service manager on the very object the
                // data service returns for id 3.
                Assert.Same(Data(app).GetService(3), app.Container.GetInstance<Cache<CacheKey, object>>().Get<IServiceManager>().Current);

                // Back in the manual mode: the reading cleared from the host menu, the skip with the key.
                Key(app, 'a');
                // A A restores the manual mode, and P P moves back to service 2.
                Key(app, 'p');
                app.Answers.Enqueue("Yes");
                // The Yes queued above confirms Clear Reading from the host menu.
                app.Shell.RunMenu("Clear Reading");
                service = Saved(app, 2);
                // Reading, HasNoUsage and CapturedReadTechnology are all cleared in the database.
                Assert.Equal(new object[] { null, null, null }, new object[] { service.Reading, service.HasNoUsage, service.CapturedReadTechnology });
                // Both R100 counts drop by one with the cleared reading.
                Assert.Equal(new[] { 1, 0 }, new[] { r100().CompelteServices, r100().NoUsages });
                Key(app, 'p');
                app.Answers.Enqueue("Yes");
                var page = app.Find<BaseUserControl>(item => item.GetType().Name == "AccountPage");
                // F6 goes through the protected ProcessCmdKey with an empty Message. The Yes
                // queued above confirms undoing the skip on service 1.
                typeof(BaseUserControl).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { new Message(), Keys.F6 });
                service = Data(app).GetService(1);
                Assert.Equal(new object[] { false, null, false }, new object[] { service.IsSkipped, service.SkippedCode, service.Codes.Any(code => code.Type == MessageCodeType.Maintenance) });
                // Undoing the skip leaves no completed services on R100.
                Assert.Equal(0, r100().CompelteServices);

                // A skipped account read by hand (M M) counts once; one whose work items remain
                // (20 and 28 on the first) no longer counts until they are done.
                foreach (var expected in new[] { 0, 1 })
                {
                    // The loop's two passes run the same keys, skip, then M M and 1300, on the
                    // current account; only the expected count changes, from 0 to 1.
                    app.Selections.Enqueue(Data(app).GetLookup("InformationCode").First());
                    Key(app, 'z');
                    Key(app, 'm');
                    Enter(app, "1300");
                    Assert.Equal(expected, r100().CompelteServices);
                }
            }, "/setting:\"ShowNoUsage:True\"");
        }

        /// <summary>
        /// The probe stand-in sending a reading of the route's second account (80010002) each second.
        /// </summary>
        private void Probing(Action run)
        {
            // The probe fixture takes JSON; the serial carries leading zeros and the reading is
            // the string "00345".
            devices.Set("probe", "{\"readings\": [{\"serial\": \"0080010002\", \"reading\": \"00345\", \"tamper\": true}], \"interval\": 1.0}");
            try
            {
                run();
            }
            finally
            {
                // "null" turns the probe off again for the tests that follow.
                devices.Set("probe", "null");
            }
        }

        /// <summary>
        /// A touch probe on COM3; the probe's reading for 80010002 lands on service 2.
        /// </summary>
        [Fact]
        public void RR9_AReadingFromTheProbeArrivesOnItsAccount()
        {
            Probing(() => Run("XmlV1", new[] { "Touch@COM3" }, app =>
            {
                app.Answers.Enqueue("OK");
                ReadRoute(app);
                // The reading keeps its leading zeros as the probe sent them.
                app.WaitFor(() => Data(app).GetService(2).Reading == "00345");
                var service = Data(app).GetService(2);
                Assert.Equal(AmrTechnologyType.Touch, service.CapturedReadTechnology);
                // The probe's tamper flag becomes the service's tamper.
                Assert.True(service.HasTamper);
                Assert.Equal(1, Data(app).GetRoutes().First().CompelteServices);
            }));
        }

        [Fact]
        public void RR14_VersaProbeQuickReadListsThePacketsSavesThemAndResets()
        {
            // Save writes its file into the ORION folder under My Documents. The file count before
            // the run lets the test check that exactly one file was added.
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ORION");
            var before = Directory.Exists(folder) ? Directory.GetFiles(folder).Length : 0;
            Probing(() => Run("XmlV1", new[] { "Touch@COM3" }, app =>
            {
                // The main page's menu list must offer the Quick Read entry before navigating to
                // it.
                Assert.Contains("Versa Probe Quick Read", ((IEnumerable<DetailedMenuModel>)app.Find<MenuListBox>(box => box.Visible).DataSource).Select(item => item.Title));
                app.Shell.Navigate("Versa Probe Quick Read", true);
                var grid = app.Find<DataGrid>(item => true);
                // The probe repeats its reading every second, so two rows means the grid is still
                // receiving.
                app.WaitFor(() => ((System.Data.DataTable)grid.DataSource).Rows.Count >= 2);
                var row = ((System.Data.DataTable)grid.DataSource).Rows[0];
                // The first three columns are serial, reading and status; the status text "T "
                // keeps its trailing space.
                Assert.Equal(new object[] { "0080010002", "00345", "T " }, row.ItemArray.Take(3));
                app.Find<Button>(button => button.Text == "Save").PerformClick();
                app.Find<Button>(button => button.Text == "Reset").PerformClick();
                // Reset leaves an empty table in the same grid.
                Assert.Equal(0, ((System.Data.DataTable)grid.DataSource).Rows.Count);
                // The empty grid takes the focus (Mono's grid then edits its current cell).
                grid.Select();
                // Left makes the grid fill again from the probe's next reading.
                app.Shell.PressLeft();
                app.WaitFor(() => ((System.Data.DataTable)grid.DataSource).Rows.Count >= 1);
            }));
            // The newest file by write time is taken as the one Save produced.
            var saved = new DirectoryInfo(folder).GetFiles().OrderBy(file => file.LastWriteTimeUtc).Last();
            Assert.Equal(before + 1, Directory.GetFiles(folder).Length);
            // The saved file is CSV: a header line, then one line per row in the grid's column
            // order.
            Assert.Equal("Serial Number,Reading,Status,Date Time", File.ReadAllLines(saved.FullName)[0]);
            Assert.StartsWith("0080010002,00345,T ,", File.ReadAllLines(saved.FullName)[1]);
        }

        [Fact]
        public void RR15_TheAccountPagesQuickReadListsWhatTheRadioHears()
        {
            Run("XmlV1", new[] { "ORION ME@COM7" }, app =>
            {
                app.Answers.Enqueue("OK");
                ReadRoute(app);
                // Quick Read on the account page opens a separate page, whose view model comes
                // from the container.
                app.Shell.RunMenu("Quick Read");
                app.WaitFor(() => app.Shell.CurrentPage == "ORION Quick Read-All");
                var all = app.Container.GetInstance<CalvaVo.FieldSoftware.OrionEndpointUtility.Model.OrionQuickReadAllPageViewModel>();
                // The route's radio is open: the page listens on it at once.
                app.WaitFor(() => all.Readings.Rows.Count > 0);
                // The first column of each row is the endpoint's serial.
                Assert.Contains(all.Readings.Rows.Cast<System.Data.DataRow>(), row => row[0].ToString() == "70001234");
            });
        }

        private static T Field<T>(object owner, string name)
        {
            // GetField with NonPublic | Instance on the runtime type finds fields declared on that
            // type, not private fields of its base classes. A missing name leaves GetValue to
            // throw on null, and a wrong T fails the cast.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static void Tap(Control control)
        {
            // Raises Click through the protected OnClick, so Tap works on any Control, including
            // those with no PerformClick.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void RR10_MessagingAndEditSetCodesAndACommentThatTheUnloadWrites()
        {
            // A 140-character comment, long enough to show the whole text survives into the
            // service and the unload file.
            var comment = new string('c', 140);
            Run("XmlV1", new[] { "ORION ME@COM7" }, app =>
            {
                app.Answers.Enqueue("OK");
                ReadRoute(app);
                // The step posts the tap on ibEdit and returns at once, so the edit form opens
                // after the messaging form's step has been consumed.
                app.DialogSteps.Enqueue(form =>
                {
                    form.BeginInvoke((Action)(() => Tap(Field<Control>(form, "ibEdit"))));
                    return true;
                });
                // On the edit form: reader codes 0 and 1, trouble code 0, the text comment option
                // and the long comment, then saved.
                app.DialogSteps.Enqueue(form =>
                {
                    Field<MenuListBox>(form, "readerCodeListBox").Selections.Add(0);
                    Field<MenuListBox>(form, "readerCodeListBox").Selections.Add(1);
                    Field<MenuListBox>(form, "troubleCodeListBox").Selections.Add(0);
                    Field<RadioButton>(form, "rbText").Checked = true;
                    Field<TextBox>(form, "txtExtendedComment").Text = comment;
                    Field<MenuItem>(form, "miSave").PerformClick();
                    return true;
                });
                app.DialogSteps.Enqueue(form =>
                {
                    // Back on the messaging form, menuItem1 closes it.
                    Field<MenuItem>(form, "menuItem1").PerformClick();
                    return true;
                });
                var messaging = app.Find<Button>(button => button.Text == "Messaging");
                // Posted so the modal messaging form opens outside this call and the queued steps
                // can drive it.
                messaging.BeginInvoke((Action)messaging.PerformClick);
                app.WaitFor(() => app.DialogSteps.Count == 0 && !Application.OpenForms.Cast<Form>().Any(form => form.Modal));
                var service = Data(app).GetService(1);
                // Alert codes from the sample are left out; the rest are sorted as "Type Id"
                // strings.
                Assert.Equal(new[] { "Information 1", "Information 2", "Maintenance 1" }, service.Codes.Where(code => code.Type != MessageCodeType.Alert).Select(code => code.Type + " " + code.Id).OrderBy(item => item));
                Assert.Equal(comment, service.ExtendedCommentFromReader);
                var errors = new List<Error>();
                // The unload runs inside the program so RecUnload.xml includes the codes and
                // comment just saved.
                app.Container.GetInstance<MemoryStickUnloadStrategy>().Execute(new Reporter(), errors);
                Assert.Empty(errors);
            });
            var unload = File.ReadAllText(Path.Combine(Stick, "Unload", "RecUnload.xml"));
            Assert.Contains(comment, unload);
            Assert.Contains("<TroubleCodeID>1</TroubleCodeID>", unload);
        }

        [Fact]
        public void RR12_SelectRouteMarksARouteCompleteAndJumpsToItAndProgressCountsTheRoutes()
        {
            Run("XmlV1", new[] { "ORION ME@COM7" }, app =>
            {
                app.Answers.Enqueue("OK");
                ReadRoute(app);
                // Marking routes complete is allowed only after this setting is turned on.
                app.Container.GetInstance<RouteReadingSettings>().CanMarkRoutesComplete = true;
                // In the Select Route form: the second route is picked, Yes is queued for the
                // confirmation, and the action is posted so this step returns first.
                app.DialogSteps.Enqueue(form =>
                {
                    Field<MenuListBox>(form, "mlRoutes").SelectedIndex = 1;
                    app.Answers.Enqueue("Yes");
                    form.BeginInvoke((Action)Field<Button>(form, "btnAction").PerformClick);
                    return true;
                });
                app.DialogSteps.Enqueue(form =>
                {
                    // Selects only after the confirmation, the second dialog, has appeared; until
                    // then the step stays queued.
                    if (app.Dialogs.Count < 2)
                        return false;
                    Field<MenuItem>(form, "miSelect").PerformClick();
                    return true;
                });
                // The menu is run through the shell's BeginInvoke so its modal form does not block
                // the test thread.
                app.Shell.BeginInvoke((Action)(() => app.Shell.RunMenu("Select Route")));
                app.WaitFor(() => app.DialogSteps.Count == 0 && !Application.OpenForms.Cast<Form>().Any(form => form.Modal));
                // Service 3 is where the jump to R200 lands.
                Assert.Equal(3, app.Container.GetInstance<Cache<CacheKey, object>>().Get<IServiceManager>().Current.Id);
                Assert.True(Data(app).GetRoutes().Single(route => route.Name == "R200").MarkedAsComplete);

                // Progress for all routes: nothing read of the three services. A tap on Remaining
                // lists the unread ones (in the grid); the first picked is the account shown.
                var entries = new List<string>();
                // The progress entries are read through reflection on Text and Value. Opening the
                // second entry (Remaining) then lists the unread services in a grid.
                app.DialogSteps.Enqueue(form =>
                {
                    var list = Field<MenuListBox>(form, "displayFieldListBox1");
                    foreach (var entry in (System.Collections.IEnumerable)list.DataSource)
                        entries.Add(entry.GetType().GetProperty("Text").GetValue(entry, null) + "=" + entry.GetType().GetProperty("Value").GetValue(entry, null));
                    app.Open(Field<ListBox>(list, "list"), 1);
                    return true;
                });
                app.DialogSteps.Enqueue(form =>
                {
                    // The grid form is fetched by name from Application.OpenForms; the form passed
                    // to this step is not used.
                    Field<MenuItem>(Application.OpenForms["SearchResultsGridForm"], "miSelect").PerformClick();
                    return true;
                });
                app.Shell.BeginInvoke((Action)(() => app.Shell.RunMenu("Progress")));
                app.WaitFor(() => app.DialogSteps.Count == 0 && !Application.OpenForms.Cast<Form>().Any(form => form.Modal));
                // Entries are trimmed before comparing, since their text may carry padding.
                Assert.Equal(new[] { "Total Services=3", "Remaining=3", "Completed=0", "Tampers=0", "Encoder Errors=0" }, entries.Select(entry => entry.Trim()));
                // Selecting from the grid makes the first listed service, 1, current.
                Assert.Equal(1, app.Container.GetInstance<Cache<CacheKey, object>>().Get<IServiceManager>().Current.Id);

                // The search the tap made is the row the criteria form shows; Reset leaves one.
                var rows = new List<int>();
                // The criteria form's rows and the view model's Criteria are counted before and
                // after Reset: 1, 1, 1, 1 expected.
                app.DialogSteps.Enqueue(form =>
                {
                    var criteria = app.Container.GetInstance<SearchCriteriaFormViewModel>().Criteria;
                    rows.AddRange(new[] { Field<System.Collections.IList>(form, "rows").Count, criteria.Count });
                    Field<Button>(form, "btnReset").PerformClick();
                    rows.AddRange(new[] { Field<System.Collections.IList>(form, "rows").Count, criteria.Count });
                    Field<Button>(form, "btnClose").PerformClick();
                    return true;
                });
                app.Shell.BeginInvoke((Action)(() => app.Shell.RunMenu("Search")));
                app.WaitFor(() => app.DialogSteps.Count == 0 && !Application.OpenForms.Cast<Form>().Any(form => form.Modal));
                Assert.Equal(new[] { 1, 1, 1, 1 }, rows);
            });
        }

        [Fact]
        public void RR13_ASearchSavedAndLoadedBackJumpsToThePickedService()
        {
            Run("XmlV1", new[] { "ORION ME@COM7" }, app =>
            {
                app.Answers.Enqueue("OK");
                ReadRoute(app);
                Func<int> current = () => app.Container.GetInstance<Cache<CacheKey, object>>().Get<IServiceManager>().Current.Id;
                // N N moves to service 2, so landing on 1 at the end shows the search result was
                // picked.
                Key(app, 'n');
                Assert.Equal(2, current());
                // Address contains "ELM" and Unread, the results paged, saved as "Elm unread".
                Func<Form, Control> row = form => (Control)Field<System.Collections.IList>(form, "rows")[0];
                // Builds Address Contains ELM plus Unread, chooses the Paged view, and posts Save,
                // whose name prompt is the next step.
                app.DialogSteps.Enqueue(form =>
                {
                    Field<Button>(form, "btnReset").PerformClick();
                    app.Selections.Enqueue(new FieldItem<string>("Address", "Address"));
                    Tap(Field<Button>(row(form), "btnSearchCriteria"));
                    Field<TextBox>(row(form), "textBox1").Text = "ELM";
                    app.Selections.Enqueue(new FieldItem<string>("Unread", "Unread"));
                    Field<Button>(form, "btnAdd").PerformClick();
                    app.Selections.Enqueue(new FieldItem<string>("Paged", "Paged"));
                    Field<Button>(form, "btnSelectView").PerformClick();
                    form.BeginInvoke((Action)Field<Button>(form, "btnSave").PerformClick);
                    return true;
                });
                app.DialogSteps.Enqueue(form =>
                {
                    // The name prompt is searched with the static ProgramRun.Find: its only text
                    // box and its OK button.
                    ProgramRun.Find<TextBox>(form, box => true).Text = "Elm unread";
                    ProgramRun.Find<Button>(form, button => button.Text == "OK").PerformClick();
                    return true;
                });
                // Cleared, then loaded back through the saved searches (a tap on the first).
                app.DialogSteps.Enqueue(form =>
                {
                    // Reset clears the criteria before loading the saved search back through
                    // btnSelectSearch, which is posted.
                    Field<Button>(form, "btnReset").PerformClick();
                    form.BeginInvoke((Action)Field<Button>(form, "btnSelectSearch").PerformClick);
                    return true;
                });
                app.DialogSteps.Enqueue(form =>
                {
                    var list = Field<ListBox>(Field<MenuListBox>(form, "searchList"), "list");
                    list.SelectedIndex = 0;
                    // Enter on the inner list box loads the selected saved search.
                    typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { new KeyEventArgs(Keys.Enter) });
                    return true;
                });
                var criteria = new List<string>();
                app.DialogSteps.Enqueue(form =>
                {
                    // The loaded criteria are read as strings from the view model before
                    // searching.
                    criteria.AddRange(app.Container.GetInstance<SearchCriteriaFormViewModel>().Criteria.Select(item => item.ToString()));
                    Field<Button>(form, "btnSearch").PerformClick();
                    return true;
                });
                app.DialogSteps.Enqueue(form =>
                {
                    // miSelect on the paged results picks its first result, which is expected to
                    // be service 1.
                    Field<MenuItem>(Application.OpenForms["SearchResultsPaged"], "miSelect").PerformClick();
                    return true;
                });
                app.Shell.BeginInvoke((Action)(() => app.Shell.RunMenu("Search")));
                app.WaitFor(() => app.DialogSteps.Count == 0 && !Application.OpenForms.Cast<Form>().Any(form => form.Modal));
                Assert.Equal(new[] { "Address Contains ELM", "Unread" }, criteria);
                // SavedSearches.xml is looked for anywhere under config; Single asserts that
                // exactly one exists.
                var saved = File.ReadAllText(Directory.GetFiles(config, "SavedSearches.xml", SearchOption.AllDirectories).Single());
                Assert.Contains("<Name>Elm unread</Name>", saved);
                Assert.Contains("<View>Paged</View>", saved);
                Assert.Equal(1, current());
                // Selecting a result closes the paged results form.
                Assert.Null(Application.OpenForms["SearchResultsPaged"]);
            });
        }

        [Fact]
        public void Rules_HighLowLimitsAtTheirBoundsAndTheSearchCriteria()
        {
            // Each delegate builds a bare Service with one limit (high 1500, low 1210) and calls
            // the check with or without inclusive bounds.
            Func<string, bool, bool> high = (reading, inclusive) => new Service { Reading = reading, RawReadingHighLimit = 1500 }.IsReadingHigh(inclusive);
            Func<string, bool, bool> low = (reading, inclusive) => new Service { Reading = reading, RawReadingLowLimit = 1210 }.IsReadingLow(inclusive);
            // Inclusive decides the bound: "1500" is high only when inclusive, "1500.5" is high
            // even when not, "1499" is not high, and a null reading is not high.
            Assert.Equal(new[] { true, false, true, false, false }, new[] { high("1500", true), high("1500", false), high("1500.5", false), high("1499", true), high(null, true) });
            // The low side mirrors this: "1210" is low only when inclusive, "1209" is low, "1211"
            // is not.
            Assert.Equal(new[] { true, false, true, false }, new[] { low("1210", true), low("1210", false), low("1209", false), low("1211", true) });
            // With no high limit set, no reading counts as high, even 9999.
            Assert.False(new Service { Reading = "9999" }.IsReadingHigh(true));

            Run("XmlV1", new[] { "ORION ME@COM7" }, app =>
            {
                Func<ServiceSearchCriteria[], IEnumerable<string>> found = criteria => Data(app).Search(criteria).Select(item => item.ServiceTitle);
                // Builds an address criterion with the match kind in SelectionValue and the text
                // to match.
                Func<string, string, ServiceSearchCriteria> address = (match, text) => new ServiceSearchCriteria { SearchBy = "Address", SearchByValue = 2, SelectionValue = match, Text = text };
                // Case does not matter: ELM and 1 e find account 1001, while Starts With Elm finds
                // nothing because the address does not begin with it.
                Assert.Equal(new[] { "1001" }, found(new[] { address("Contains", "ELM") }));
                Assert.Equal(new[] { "1001" }, found(new[] { address("Starts With", "1 e") }));
                Assert.Empty(found(new[] { address("Starts With", "Elm") }));
                Assert.Equal(new[] { "1001" }, found(new[] { address("Ends With", "st") }));
                Assert.Equal(new[] { "2001" }, found(new[] { new ServiceSearchCriteria { SearchBy = "Route", SelectionValue = Data(app).GetRoutes().Single(route => route.Name == "R200").Id } }));
                Assert.Equal(new[] { "1001" }, found(new[] { new ServiceSearchCriteria { SearchBy = "Alert Code", SelectionValue = 1 } }));
                // Bookmarks service 2 directly in the database, without going through the account
                // page.
                Data(app).ExecuteUpdate("Service", 2, new KeyValuePair<string, object>("IsBookmarked", true));
                var bookmarkedUnreadR100 = new[] { new ServiceSearchCriteria { SearchBy = "Bookmarked" }, new ServiceSearchCriteria { SearchBy = "Unread" }, new ServiceSearchCriteria { SearchBy = "Route", SelectionValue = Data(app).GetService(1).Route.Id } };
                // The three criteria combine so that only a service meeting all of them is found:
                // bookmarked, unread, and on service 1's route.
                Assert.Equal(new[] { "1002" }, found(bookmarkedUnreadR100));
            });
        }
    }

    /// <summary>
    /// Stand-ins of their own: a radio port that no earlier program of the process still reads.
    /// </summary>
    [CollectionDefinition("AccountPage", DisableParallelization = true)]
    public class AccountPageCollection : ICollectionFixture<DeviceStandIns>
    {
    }
}

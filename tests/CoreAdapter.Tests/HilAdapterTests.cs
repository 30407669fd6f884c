/*
 * Exercises HILAdapter end to end. Each test gets a fresh PlatformManagerHost, a DeviceList
 * installed into the host's object table by ScalexioServer.Install, and one ScalexioDevice parsed
 * from Xml and reported to that list; the adapter is then created against the host. Tests read the
 * resulting platform tree through Lines and Node, invoke menus through the host, and load
 * applications from files written once into a temp folder. They also search the console text that
 * the host and message handler print. TearDown restores the console and resets the static file
 * pick and dialog answer that tests change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using NUnit.Framework;
using torneTec.Common;
using torneTec.Common.Automation;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandler.DotNetAdapter;
using torneTec.HostCoreServer;
using torneTec.HostCoreServer.DeviceListProvider;
using torneTec.HostCoreServer.DeviceListProvider.LowLevelAccess;
using torneTec.HostCoreServer.DownloadManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformManagement.CoreAdapter;
using torneTec.PlatformManagement.CoreAdapter.Automation;
using torneTec.PlatformManagement.CoreAdapter.Resources;
using torneTec.PlatformManagement.Host;

namespace CoreAdapter.Tests
{
    /// <summary>
    /// A SCALEXIO system through HILAdapter as the host stand-in drives it, on the device and download-manager
    /// stand-ins; then the rules the adapter rests on.
    /// </summary>
    [TestFixture]
    [Apartment(ApartmentState.STA)]
    public class HilAdapterTests
    {
        /// <summary>
        /// One device with a processing unit 'PU' holding three boards, two of them of type DS4101;
        /// that duplicate type is what gives the second board the name ds4101_2. Tests derive
        /// further devices by replacing the Ip or Owner text in this string.
        /// </summary>
        private const string Xml = "<SCALEXIO Ip='127.0.0.2' Serial='4711' Mac='02-00-00-00-47-11' BoardName='Unit' Alias='bench' Owner='PlatformManagement'>"
            + "<Item Type='HilSystem' Name='Bench'><Item Type='CN' Name='PU'>"
            + "<Item Type='DS4101' Name='IO-A' Slot='1' DSNumber='4101'/><Item Type='DS4201' Name='CAN' Slot='3' DSNumber='4201'/>"
            + "<Item Type='DS4101' Name='IO-B' Slot='5' DSNumber='4101'/></Item></Item></SCALEXIO>";

        /// <summary>
        /// All application files live in this one folder, written once per fixture and not deleted
        /// afterwards.
        /// </summary>
        private static readonly string Dir = Path.Combine(Path.GetTempPath(), "HilAdapterTests");
        /// <summary>
        /// demo.rta carries the line DS4101, a board the device has, while newio.rta carries
        /// DS4301, which it lacks, so downloading NewIo raises the partial-compatibility question.
        /// Both .sdf files name demo.rta as their application, so loading either one yields
        /// FullPath Rta; UpperSdf checks that an upper-case extension is accepted. Missing is never
        /// written, so every load of it fails.
        /// </summary>
        private static readonly string Rta = Path.Combine(Dir, "demo.rta");
        private static readonly string Sdf = Path.Combine(Dir, "demo.sdf");
        private static readonly string UpperSdf = Path.Combine(Dir, "DEMO2.SDF");
        private static readonly string NewIo = Path.Combine(Dir, "newio.rta");
        private static readonly string Missing = Path.Combine(Dir, "missing.rta");

        private PlatformManagerHost m_Host;
        private DeviceList m_Devices;
        private ScalexioDevice m_Device;
        private HILAdapter m_Adapter;
        private StringWriter m_Output;
        /// <summary>
        /// The real console writer, kept so TearDown can put it back after the per-test
        /// redirection.
        /// </summary>
        private TextWriter m_Console;

        /// <summary>
        /// Everything printed since SetUp; assertions search it with Does.Contain, so messages from
        /// earlier steps of the same test stay matchable.
        /// </summary>
        private string Output => this.m_Output.ToString();

        /// <summary>
        /// The adapter seen through its COM automation interface, where failures surface as
        /// COMException with a message taken from Contents.
        /// </summary>
        private IPmSCALEXIOPlatform Com => this.m_Adapter;

        [OneTimeSetUp]
        public void WriteApplicationFiles()
        {
            Directory.CreateDirectory(Dir);
            File.WriteAllText(Rta, "DS4101\n");
            File.WriteAllText(NewIo, "DS4301\n");
            File.WriteAllText(Sdf, "[SystemDescription]\nApplication=demo.rta\n");
            File.WriteAllText(UpperSdf, "[SystemDescription]\nApplication=demo.rta\n");
        }

        [SetUp]
        public void CreateHostAndAdapter()
        {
            // The console is redirected before the host and adapter exist, so the connection
            // messages printed during Create land in Output; TextWriter.Synchronized lets writers
            // on other threads share the StringWriter.
            this.m_Console = Console.Out;
            this.m_Output = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(this.m_Output));
            this.m_Host = new PlatformManagerHost();
            this.m_Devices = ScalexioServer.Install(this.m_Host.Objects);
            this.m_Device = ScalexioDevice.Parse(XElement.Parse(Xml));
            // The device is reported to the list before the adapter is created, so Create finds it
            // and builds the tree at once rather than waiting for it.
            this.m_Devices.Report(this.m_Device);
            // The unique name "SCALEXIO_1" and number 1 reappear in the tree text and in the
            // automation UniqueName checked later.
            this.m_Adapter = this.Create(new HILAdapter(this.m_Device, "SCALEXIO_1", 1));
        }

        [TearDown]
        public void DisposeAdapter()
        {
            // Tests that already disposed m_Adapter make this a second Dispose call on the same
            // adapter.
            this.m_Adapter.Dispose();
            Console.SetOut(this.m_Console);
            // FileToPick and Answer are static, so they are reset here to keep one test's choices
            // from leaking into the next.
            DSCFileDialogWrapper.FileToPick = null;
            MessageHandlerBase.Answer = DialogResultCode.Yes;
            this.m_Host.Progressbar.Dispose();
        }

        [Test]
        public void BuildsTheTreeFromTheInventoryWithUniqueIoNames()
        {
            // Lines indents one blank per depth: the host root, the HIL system, the PU and its
            // boards. The second DS4101 board is named ds4101_2, while its text keeps the board
            // name and slot.
            Assert.That(this.Lines(), Is.EqualTo(new[]
            {
                "Host [Interface]", " Bench [Device_1_1]", "  SCALEXIO_1 (IP: 127.0.0.2) [PU]",
                "   IO-A (Slot: 1) [ds4101]", "   CAN (Slot: 3) [ds4201]", "   IO-B (Slot: 5) [ds4101_2]",
            }));
            Assert.That(this.Output, Does.Contain("Succ_Core_Connection"));

            // A device with no Item children: Create still completes but leaves PlatformTree null
            // and prints Error_Core_Connection. The adapter is disposed here because TearDown only
            // disposes m_Adapter.
            var empty = this.Create(new HILAdapter(ScalexioDevice.Parse(XElement.Parse("<SCALEXIO Ip='127.0.0.4' Serial='1'/>")), "S2", 2));
            Assert.That(empty.PlatformTree, Is.Null);
            Assert.That(this.Output, Does.Contain("Error_Core_Connection"));
            empty.Dispose();
        }

        [Test]
        public void WaitsForTheLinkedDeviceAndIgnoresOthers()
        {
            var device = ScalexioDevice.Parse(XElement.Parse(Xml.Replace("127.0.0.2", "127.0.0.5")));
            // Built from the link information only, so the adapter starts without a device and its
            // tree has no root.
            var adapter = new HILAdapter(device.LinkInfo, "S2", 2);
            var recreated = new ManualResetEventSlim();
            adapter.OnRecreate += (s, e) => recreated.Set();
            this.Create(adapter);

            // A device reported with a different Ip leaves the waiting adapter untouched, so its
            // root is still null.
            this.m_Devices.Report(ScalexioDevice.Parse(XElement.Parse(Xml.Replace("127.0.0.2", "127.0.0.6"))));
            Assert.That(adapter.PlatformTree.Root, Is.Null);
            this.m_Devices.Report(device);
            // The matching report fires OnRecreate; Wait(5000) gives up after five seconds instead
            // of hanging if the event never comes.
            Assert.That(recreated.Wait(5000), Is.True);
            Assert.That(Lines(adapter.PlatformTree.Root, 0), Has.Member("  S2 (IP: 127.0.0.5) [PU]"));
            adapter.Dispose();
        }

        [Test]
        public void FollowsAddedRemovedRenamedBoardsAndTheInventoryView()
        {
            // Changes made on the device model are mirrored in the live tree without recreating
            // the adapter.
            HardwareItem pu = this.m_Device.Find("PU");
            // IO-C is a third DS4101, so it takes ds4101_3 because ds4101 and ds4101_2 are already
            // in use.
            pu.Add(new HardwareItem("IO-C", "DS4101", "4", "4101"));
            pu.Add(new HardwareItem("IO-X", "DS4301", "rear", "4301"));
            this.m_Device.Find("IO-B").Rename("IO-B2");
            pu.Remove(this.m_Device.Find("CAN"));

            // Skip(3) drops the host, system and PU lines. The expected order puts IO-C at slot 4
            // before IO-B2 at slot 5, and IO-X, whose slot "rear" is not a number, last. IO-B2
            // keeps its node name ds4101_2 while only its text changes, and CAN is gone.
            Assert.That(this.Lines().Skip(3), Is.EqualTo(new[]
            {
                "   IO-A (Slot: 1) [ds4101]", "   IO-C (Slot: 4) [ds4101_3]", "   IO-B2 (Slot: 5) [ds4101_2]", "   IO-X (Slot: rear) [ds4301]",
            }));
            // The non-numeric slot is also reported as internal error 6. The rename produces
            // update notifications for both the renamed board and the PU node.
            Assert.That(this.Output, Does.Contain("Error_Internal_Exception Error 6: Boards slot information has a wrong format.")
                .And.Contain("Host: OnUpdateNode IO-B2 (Slot: 5) False").And.Contain("Host: OnUpdateNode SCALEXIO_1 (IP: 127.0.0.2) True"));

            var recreated = new ManualResetEventSlim();
            this.m_Adapter.OnRecreate += (s, e) => recreated.Set();
            // Switching the inventory view rebuilds the tree, which fires OnRecreate, and prints
            // Information 47 naming the new view.
            this.m_Devices.SwitchView(InventoryView.NetworkView);
            Assert.That(recreated.Wait(5000), Is.True);
            Assert.That(this.Output, Does.Contain("InventoryViewChanged Information 47: " + Contents.IDS_NETWORK_VIEW));
            // Seven lines are the host, Bench and SCALEXIO_1 plus the four boards left after the
            // changes above.
            Assert.That(this.Lines().Count, Is.EqualTo(7));

            this.m_Adapter.LoadRTApplication(Rta, LoadOption.ReuseAlreadyLoaded);
            // While the inventory cannot be read, a view switch leaves the adapter with no tree at
            // all.
            this.m_Device.InventoryUnreadable = true;
            this.m_Devices.SwitchView(InventoryView.HardwareView);
            Assert.That(this.m_Adapter.PlatformTree, Is.Null, "inventory not read");
            this.m_Device.InventoryUnreadable = false;
            this.m_Devices.SwitchView(InventoryView.NetworkView);
            // Once the inventory is readable again, the rebuilt tree also carries the application
            // loaded before the failure, as the stopped pair 4/15.
            Assert.That(this.Lines(), Has.Member("   demo [demo] 4/15"), "read again: the tree is rebuilt with the application");
        }

        [Test]
        public void ContextMenusCommandTheirNodes()
        {
            // Texts drops menu items whose DisplayText is null, so only the visible commands are
            // compared.
            Assert.That(Texts(this.Node("PU").MenuItems), Is.EqualTo(new[] { "Load Application...", "Properties..." }));
            DSCFileDialogWrapper.FileToPick = Sdf;
            // Item "1" of the PU menu loads an application. Picking the .sdf loads the .rta it
            // names, which is the path the success message reports.
            this.m_Host.InvokeMenu(this.Node("PU"), "1");
            Assert.That(this.Output, Does.Contain("IDS_LOAD_APPLICATION_SUCCEEDED Information 9: " + Rta));

            IPlatformNode app = this.Node("demo");
            // A freshly loaded application is stopped, so Start is enabled and Stop disabled;
            // starting it swaps the two.
            Assert.That(Texts(app.MenuItems), Is.EqualTo(new[] { "Start Application", "Stop Application (disabled)", "Unload Application" }));
            this.m_Host.InvokeMenu(app, "1");
            Assert.That(Texts(app.MenuItems), Is.EqualTo(new[] { "Start Application (disabled)", "Stop Application", "Unload Application" }));
            this.m_Host.InvokeMenu(app, "2");
            Assert.That(this.Output, Does.Contain("IDS_START_APPLICATION_SUCCEEDED").And.Contain("IDS_STOP_APP_SUCCEEDED"));

            // Unloading asks a question: the answer No keeps the node, and Yes removes it and
            // reports the unload with the application name and the system name.
            MessageHandlerBase.Answer = DialogResultCode.No;
            this.m_Host.InvokeMenu(app, "3");
            Assert.That(this.Node("demo"), Is.Not.Null);
            MessageHandlerBase.Answer = DialogResultCode.Yes;
            this.m_Host.InvokeMenu(app, "3");
            Assert.That(this.Node("demo"), Is.Null);
            Assert.That(this.Output, Does.Contain("Question_ApplicationUnload Question 25: demo; Stopped -> Yes").And.Contain("IDS_UNLOAD_APP_SUCCEEDED Information 5: demo; Bench"));

            // Item "1" means different commands per node: property pages for a board and a
            // firmware update for the HIL system.
            this.m_Host.InvokeMenu(this.Node("ds4101_2"), "1");
            this.m_Host.InvokeMenu(this.Node("Bench"), "1");
            Assert.That(this.Output, Does.Contain("Host: PropertyPages \"SCALEXIO_1 " + Contents.IDS_PROPERTIES + "\" ds4101_2").And.Contain("Host: UpdateFirmware SCALEXIO_1"));
        }

        [Test]
        public void LoadsApplicationsFromRtaAndSdfFiles()
        {
            // Loading through the .sdf resolves to demo.rta; the load shows and closes the host's
            // progress bar, and the application starts out stopped (4/15).
            var first = (IControllableRealTimeApplication)this.m_Adapter.LoadRTApplication(Sdf, LoadOption.ReuseAlreadyLoaded);
            ulong id = first.ID;
            Assert.That(((IPmControllableRealTimeApplication)first).FullPath, Is.EqualTo(Rta));
            Assert.That(this.Lines()[3], Is.EqualTo("   demo [demo] 4/15"), "stopped");
            Assert.That(this.Output, Does.Contain("Host: Progress start").And.Contain("Host: Progress closed"));

            // With ReuseAlreadyLoaded set, the same application is returned, whether it is asked
            // for by the .rta, by the upper-case .SDF or with Restart added.
            Assert.That(((IControllableRealTimeApplication)this.m_Adapter.LoadRTApplication(Rta, LoadOption.ReuseAlreadyLoaded)).ID, Is.EqualTo(id));
            Assert.That(((IControllableRealTimeApplication)this.m_Adapter.LoadRTApplication(UpperSdf, LoadOption.ReuseAlreadyLoaded)).ID, Is.EqualTo(id), "upper-case .SDF");
            var restarted = (IControllableRealTimeApplication)this.m_Adapter.LoadRTApplication(Rta, LoadOption.ReuseAlreadyLoaded | LoadOption.Restart);
            Assert.That(restarted.ID, Is.EqualTo(id), "reused, though Restart");
            // Restart alone loads anew, which yields a new ID, and leaves the application running,
            // shown by the icon pair changing from 4/15 to 4/14.
            Assert.That(((IControllableRealTimeApplication)this.m_Adapter.LoadRTApplication(Rta, LoadOption.Restart)).ID, Is.Not.EqualTo(id));
            Assert.That(this.Lines()[3], Is.EqualTo("   demo [demo] 4/14"), "running");

            // A missing file fails differently per entry point: the COM call throws
            // IDS_DOWNLOAD_RTA_FAILED, while the dialog path returns false and prints error 16
            // with the path.
            var failed = Assert.Throws<COMException>(() => this.Com.LoadRealtimeApplication(Missing));
            Assert.That(failed.Message, Is.EqualTo(Contents.IDS_DOWNLOAD_RTA_FAILED));
            Assert.That(this.m_Adapter.DownloadRtApplicationWithDialogs(Missing, true), Is.False);
            Assert.That(this.Output, Does.Contain("IDS_LOAD_APPLICATION_FAILED Error 16: " + Missing));
            // This controlled load with these arguments leaves the application stopped even though
            // one was running before.
            this.Com.LoadRealtimeApplicationControlled(Sdf, true, false, ReducedCompatibilityBehavior.Cancel);
            Assert.That(this.Com.RealTimeApplication.State, Is.EqualTo(ApplicationState.Stopped));

            // The host's object table hands out the download manager through this factory; making
            // it throw affects the adapter created after this line.
            this.m_Host.Objects[ObjectFactoryTypeNames.DownloadManagerFactory] = () => throw new InvalidOperationException("No download service.");
            var withoutManager = this.Create(new HILAdapter(ScalexioDevice.Parse(XElement.Parse(Xml.Replace("127.0.0.2", "127.0.0.9"))), "S5", 5));
            // Without a download manager the download returns false, and the factory's exception
            // text is printed as internal error 6.
            Assert.That(withoutManager.DownloadRtApplicationWithDialogs(Rta, false), Is.False);
            Assert.That(this.Output, Does.Contain("Error_Internal_Exception Error 6: No download service."));
            withoutManager.Dispose();
        }

        [Test]
        public void ControlsTheApplicationByNameAndThroughItsObject()
        {
            var app = (ControllableRealTimeApplication)this.m_Adapter.LoadRTApplication(Rta, LoadOption.ReuseAlreadyLoaded);
            Assert.That(app.State, Is.EqualTo(ApplicationState.Stopped), "loaded");
            // StartApplication finds the application by name and returns false when it is already
            // running.
            Assert.That(this.m_Adapter.StartApplication("demo"), Is.True);
            Assert.That(app.State, Is.EqualTo(ApplicationState.Running));
            Assert.That(this.m_Adapter.StartApplication("demo"), Is.False, "already running");
            app.Stop();
            Assert.That(app.State, Is.EqualTo(ApplicationState.Stopped));
            // An unknown name is not an error: StopApplication just returns false.
            Assert.That(this.m_Adapter.StopApplication("other"), Is.False);
            Assert.That(this.Lines()[3], Is.EqualTo("   demo [demo] 4/15"));
            // Stopping an application that is already stopped throws a COMException.
            Assert.Throws<COMException>(() => app.Stop());

            // BuildDateTime is the file's last write time, and the single application part carries
            // the application's own name and ID.
            Assert.That(new object[] { app.Name, app.FullPath, app.BuildDateTime }, Is.EqualTo(new object[] { "demo", Rta, File.GetLastWriteTime(Rta) }));
            Assert.That(app.ApplicationParts.Select(p => p.Name + p.ID), Is.EqualTo(new[] { "demo" + ((IControllableRealTimeApplication)app).ID }));
            Assert.That(app.RealTimeApplicationParts.Count, Is.EqualTo(1));
            var manager = (DeviceDownloadManager)this.m_Adapter.DownloadManager;
            // Reading RTApplications and RealTimeApplication again must not subscribe the
            // application to the download manager a second time.
            int listeners = manager.Listeners;
            Assert.That(this.m_Adapter.RTApplications.Select(a => a.Name), Is.EqualTo(new[] { "demo" }));
            Assert.That(this.Com.RealTimeApplication.Name, Is.EqualTo("demo"));
            Assert.That(manager.Listeners, Is.EqualTo(listeners), "an application asked for again adds no listener");

            app.Unload();
            Assert.That(this.Node("demo"), Is.Null);
            Assert.That(this.Output, Does.Contain("IDS_UNLOAD_APP_SUCCEEDED"));
            // After Unload the object is invalid: State throws IDS_RTA_INVALID_STATE, a second
            // Unload returns false, and the platform has no current application.
            Assert.That(Assert.Throws<COMException>(() => _ = app.State).Message, Is.EqualTo(Contents.IDS_RTA_INVALID_STATE));
            Assert.That(((IControllableRealTimeApplication)app).Unload(), Is.False);
            Assert.That(this.Com.RealTimeApplication, Is.Null);
        }

        [Test]
        public void AnswersWhetherAnApplicationIsLoadedOrRunningAndItsId()
        {
            // The lookups resolve an .sdf to the .rta it names, so asking by Sdf answers for
            // demo.rta.
            Assert.That(this.m_Adapter.IsRtApplicationLoaded(Sdf), Is.False);
            var app = (IControllableRealTimeApplication)this.m_Adapter.LoadRTApplication(Rta, LoadOption.Restart);
            Assert.That(this.m_Adapter.IsRtApplicationLoaded(Sdf), Is.True);
            Assert.That(this.m_Adapter.IsRtApplicationRunning(Rta), Is.True);
            Assert.That(this.m_Adapter.GetApplicationId(Sdf), Is.EqualTo(app.ID));
            this.m_Adapter.StopApplication("demo");
            Assert.That(this.m_Adapter.IsRtApplicationRunning(Rta), Is.False);
            // An application that was never loaded has ID 0.
            Assert.That(this.m_Adapter.GetApplicationId(NewIo), Is.EqualTo(0));
        }

        [Test]
        public void SteersDownloadsThroughDialogs()
        {
            // demo is loaded and running, so downloading newio.rta meets both its missing DS4301
            // board and a resource conflict with demo.
            this.m_Adapter.LoadRTApplication(Rta, LoadOption.Restart);
            MessageHandlerBase.Answer = DialogResultCode.No;
            // The answer No to the partly-compatible question stops the download and prints both
            // the topology finding and the question with its answer.
            Assert.That(this.m_Adapter.DownloadRtApplicationWithDialogs(NewIo, false), Is.False);
            Assert.That(this.Output, Does.Contain("Topology: Board DS4301 not in the system")
                .And.Contain("IDS_APPLICATION_PARTLY_COMPATIBILITY_INCOMPIO Question 44: " + NewIo + "; Bench -> No"));

            MessageHandlerBase.Answer = DialogResultCode.Yes;
            // Yes gets past the compatibility question, but the conflict question needs OK, so Yes
            // still returns false.
            Assert.That(this.m_Adapter.DownloadRtApplicationWithDialogs(NewIo, false), Is.False, "conflict needs OK");
            MessageHandlerBase.Answer = DialogResultCode.OK;
            // With OK the running demo is replaced, leaving newio as the only application.
            Assert.That(this.m_Adapter.DownloadRtApplicationWithDialogs(NewIo, false), Is.True);
            Assert.That(this.Output, Does.Contain("IDS_APPLICATION_RESOURCE_CONFLICT Question 26: demo; Running; Bench -> OK"));
            Assert.That(this.m_Adapter.RTApplications.Single().Name, Is.EqualTo("newio"));
            Assert.That(this.m_Adapter.LoadRTApplication(NewIo, LoadOption.Restart), Is.Not.Null, "already loaded: replaced");
            // QueryValue asked by a parent steerer with a warning class and a path answers
            // Proceed.
            Assert.That(this.m_Adapter.QueryValue(this.m_Adapter, "HardwareCompatibilityWarning", new object[] { IncompatibilityClasses.Partly_Compatible_IO_Warning, NewIo }),
                Is.EqualTo(DownloadProceeding.Proceed), "a parent steerer gets both arguments");
        }

        [Test]
        public void UnderAutomationSteersFromTheFlagsGiven()
        {
            this.m_Adapter.LoadRTApplication(Rta, LoadOption.ReuseAlreadyLoaded);
            // AutomationFlag is only in effect inside the using block.
            using (new AutomationFlag(true))
            {
                // Each failing call differs from the succeeding last call in its arguments, and
                // its message names the check that stops it: the already loaded application, the
                // resource conflict, and the incompatible board with Cancel.
                Assert.That(this.m_Adapter.SteeredDownloadApplication(Rta, false, true, false, DownloadProceeding.Proceed), Is.False, "already loaded");
                Assert.That(this.m_Adapter.SteeredDownloadApplication(NewIo, false, false, true, DownloadProceeding.Proceed), Is.False, "conflict");
                Assert.That(this.m_Adapter.SteeredDownloadApplication(NewIo, false, true, true, DownloadProceeding.Cancel), Is.False, "incompatible");
                Assert.That(this.m_Adapter.SteeredDownloadApplication(NewIo, true, true, true, DownloadProceeding.Proceed), Is.True);
            }

            // Under automation no question is printed at all; the steering comes from the
            // arguments alone.
            Assert.That(this.Output, Does.Not.Contain("Question"));
            Assert.That(this.m_Adapter.IsRtApplicationRunning(NewIo), Is.True);
            // Once newio is running, this controlled load of it throws.
            Assert.Throws<COMException>(() => this.Com.LoadRealtimeApplicationControlled(NewIo, true, true, ReducedCompatibilityBehavior.Cancel));
        }

        [Test]
        public void AutomationDescribesThePlatformAndItsIoBoards()
        {
            IPmSCALEXIOIdentificationInformation id = this.Com.Identification;
            // Identifier is the serial number as a number, 4711, and BoardType is the PU node's
            // name.
            Assert.That(new object[] { id.BoardName, id.BoardType, id.IPAddress, id.Identifier, id.MACAddress },
                Is.EqualTo(new object[] { "Unit", "PU", "127.0.0.2", 4711, "02-00-00-00-47-11" }));
            IPmSCALEXIOPlatformConnectionSettings settings = this.Com.ConnectionSettings;
            Assert.That(new object[] { settings.AliasName, settings.BoardName, settings.IPAddress, settings.Identifier }, Is.EqualTo(new object[] { "bench", "Unit", "127.0.0.2", 4711 }));

            IPmIOPlatforms io = this.Com.IOPlatforms;
            // IOPlatforms lists only the boards, in tree order, with name, text, board name and
            // type.
            Assert.That(io.Count, Is.EqualTo(3));
            Assert.That(io.Cast<IPmIOPlatform>().Select(b => b.Name + "|" + b.DisplayName + "|" + b.Description + "|" + b.Type),
                Is.EqualTo(new[] { "ds4101|IO-A (Slot: 1)|IO-A|DS4101", "ds4201|CAN (Slot: 3)|CAN|DS4201", "ds4101_2|IO-B (Slot: 5)|IO-B|DS4101" }));
            // Item takes a zero-based index, so 2 is the third board; a COM client's short index
            // works the same way.
            Assert.That(((IPmIOPlatform)io.Item(2)).Name, Is.EqualTo("ds4101_2"));
            Assert.That(((IPmIOPlatform)io.Item((short)2)).Name, Is.EqualTo("ds4101_2"), "a COM client's short index");
            Assert.That(((IPmIOPlatform)io.Item("ds4201")).Description, Is.EqualTo("CAN"));
            Assert.That(io.Contains("ds4101_2") && !io.Contains("ds9"), Is.True);
            // An unknown name throws ArgumentOutOfRangeException, while Contains just answers
            // false.
            Assert.Throws<ArgumentOutOfRangeException>(() => io.Item("ds9"));

            Assert.That(new object[] { this.Com.Type, this.Com.UniqueName, this.Com.DisplayName, this.Com.ConnectionState, this.Com.Capabilities },
                Is.EqualTo(new object[] { PlatformType.SCALEXIO, "SCALEXIO_1", "Bench", ConnectionState.CommandsPossible, Capabilities.None }));
            // Properties the platform does not provide throw IDS_PROPERTY_NOT_AVAILABLE.
            Assert.That(Assert.Throws<COMException>(() => _ = this.Com.Software).Message, Is.EqualTo(Contents.IDS_PROPERTY_NOT_AVAILABLE));
            this.m_Adapter.Dispose();
            // After Dispose, the adapter and the IO collection fetched before it both throw
            // instead of answering.
            Assert.That(Assert.Throws<COMException>(() => _ = this.Com.UniqueName).Message, Is.EqualTo(Contents.IDS_INVALID_OBJECT));
            Assert.Throws<COMException>(() => _ = io.Count);
        }

        [Test]
        public void PlatformInformationPropertiesAndRegistration()
        {
            // Information values come back as strings, so the serial is "4711" here and not a
            // number.
            Assert.That(new[] { PlatformInformation.IpAddress, PlatformInformation.SerialNumber, PlatformInformation.ProductName, PlatformInformation.CoreType }
                .Select(this.m_Adapter.GetPlatformInformation), Is.EqualTo(new object[] { "127.0.0.2", "4711", "Unit", Contents.IDS_TYPE_SCALEXIO }));
            // The tree icon is 1 plus the offset parsed from Contents.Icons_Offset.
            Assert.That(this.m_Adapter.GetPlatformInformation(PlatformInformation.TreeIcon), Is.EqualTo(1 + int.Parse(Contents.Icons_Offset)));
            // HasPlatformInformation is false for CoreType even though GetPlatformInformation
            // answers it.
            Assert.That(this.m_Adapter.HasPlatformInformation(PlatformInformation.SerialNumber) && !this.m_Adapter.HasPlatformInformation(PlatformInformation.CoreType), Is.True);

            // The property store reports Disconnected, while automation reports CommandsPossible;
            // ProductName is not a stored property, so GetProperty returns false.
            Assert.That(this.m_Adapter.GetProperty(PlatformProperty.ConnectionState, out object state) && state.Equals(ConnectionState.Disconnected), Is.True);
            Assert.That(this.m_Adapter.GetProperty(PlatformProperty.ProductName, out object _), Is.False);

            IPlatformRegisterInfo info = this.m_Adapter.RegisterInfo;
            // The register info uses connection type Ethernet, while the assignment info below
            // uses EthernetTcpIp and identifies the device by its serial.
            Assert.That(new object[] { info.Name, info.DisplayName, info.PlatformType, info.SerialNumber, info.IPAddress, info.ConnectionType },
                Is.EqualTo(new object[] { "SCALEXIO_1", "Bench", "SCALEXIO", "4711", "127.0.0.2", InterfaceConnectionType.Ethernet }));
            Assert.That(((IPmSCALEXIORegisterInfo)info).NetClient, Is.EqualTo("127.0.0.2"));
            var assignment = this.m_Adapter.AssignmentInfo;
            Assert.That(new object[] { assignment.Mode, assignment.RegisterInfo.SerialNumber, assignment.RegisterInfo.ConnectionType },
                Is.EqualTo(new object[] { AssignmentMode.DeviceID, "4711", InterfaceConnectionType.EthernetTcpIp }));
        }

        [Test]
        public void DevicePreferencesCommitAndCancelTheCheckBox()
        {
            // The preferences dialog is searched recursively for its single I/O circuit check box.
            var box = (CheckBox)((Control)this.m_Adapter.GetDevicePreferencesDialog()).Controls.Find("Checkbox_IOCircuit", true).Single();
            box.Checked = true;
            // Cancel restores the last committed value, which is initially unchecked; Commit makes
            // the current value the one a later Cancel returns to.
            this.m_Adapter.CancelDevicePreferences();
            Assert.That(box.Checked, Is.False);
            box.Checked = true;
            this.m_Adapter.CommitDevicePreferences();
            box.Checked = false;
            this.m_Adapter.CancelDevicePreferences();
            Assert.That(box.Checked, Is.True);
        }

        [Test]
        public void DeviceHandleOpensOneLowLevelConnectionUntilDispose()
        {
            // Connections is compared with its count before the test, so connections other tests
            // leave open don't matter.
            int before = HWOperator.Communication.Connections.Count;
            IntPtr handle = this.m_Adapter.DeviceHandle;
            Assert.That(handle, Is.Not.EqualTo(IntPtr.Zero));
            // The handle is opened on first use and reused afterwards: a second read returns the
            // same value and adds no connection.
            Assert.That(this.m_Adapter.DeviceHandle, Is.EqualTo(handle));
            Assert.That(HWOperator.Communication.Connections.Single(c => c.LowLevelHandle == handle).SerialNumber, Is.EqualTo(4711));
            this.m_Adapter.Dispose();
            // Dispose closes the low-level connection again.
            Assert.That(HWOperator.Communication.Connections.Count, Is.EqualTo(before));
        }

        [Test]
        public void DeviceGoneDestroysThePlatformAndDisposeReleasesEverything()
        {
            var manager = (DeviceDownloadManager)this.m_Adapter.DownloadManager;
            // When the device disappears the host destroys the platform, and the adapter, the
            // device and the download manager are all disposed with every listener removed.
            this.m_Device.RaiseSystemInvisible();
            Assert.That(this.Output, Does.Contain("Host: DestroyPlatform SCALEXIO_1"));
            Assert.That(this.m_Adapter.Disposed && this.m_Device.Disposed && manager.Disposed, Is.True);
            Assert.That(this.m_Device.Listeners + this.m_Devices.Listeners + manager.Listeners, Is.EqualTo(0));

            // A device owned by "Explorer" and an adapter still waiting for a device at another
            // address are created to check what Dispose releases for them.
            var other = ScalexioDevice.Parse(XElement.Parse(Xml.Replace("127.0.0.2", "127.0.0.7").Replace("PlatformManagement", "Explorer")));
            var kept = this.Create(new HILAdapter(other, "S3", 3));
            var waiting = this.Create(new HILAdapter(new Ipv4Info("127.0.0.8"), "S4", 4));
            kept.Dispose();
            waiting.Dispose();
            // Dispose leaves a device with another owner alive but still unhooks from it and from
            // the device list.
            Assert.That(other.Disposed, Is.False, "not owned by the platform");
            Assert.That(other.Listeners + this.m_Devices.Listeners, Is.EqualTo(0));
        }

        /// <summary>
        /// Watch comes before Create; the caller owns the returned adapter and disposes it itself
        /// unless it is m_Adapter.
        /// </summary>
        private HILAdapter Create(HILAdapter adapter)
        {
            this.m_Host.Watch(adapter);
            adapter.Create(this.m_Host, null);
            return adapter;
        }

        /// <summary>
        /// Nodes are found by Name and not by text; the result is null when no node has that name,
        /// which the unload checks rely on.
        /// </summary>
        private IPlatformNode Node(string name)
        {
            return this.m_Host.FindNode(this.m_Adapter.PlatformTree, name);
        }

        private List<string> Lines()
        {
            // Only valid while m_Adapter has a tree with a root.
            return Lines(this.m_Adapter.PlatformTree.Root, 0);
        }

        // Each node as "text [name]" indented by depth, the application nodes with "icon/overlay".
        private static List<string> Lines(IPlatformNode node, int depth)
        {
            // A negative overlay means none is shown, so the suffix is left out; for example the
            // demo node at depth 3 gives "   demo [demo] 4/15".
            var lines = new List<string> { new string(' ', depth) + node.Text + " [" + node.Name + "]" + (node.Overlay >= 0 ? " " + node.ActiveIcon + "/" + node.Overlay : string.Empty) };
            lines.AddRange(node.Children.SelectMany(child => Lines(child, depth + 1)));
            return lines;
        }

        private static IEnumerable<string> Texts(IEnumerable<IPlatformMenuItem> items)
        {
            // Items without display text are skipped, and disabled items get " (disabled)"
            // appended.
            return items.Where(i => i.DisplayText != null).Select(i => i.DisplayText + (i.Enabled ? string.Empty : " (disabled)"));
        }
    }
}

/*
 * Drives RapidProAdapter through the calls the host navigator uses: root and sub-node enumeration
 * by name and position, node text, icon, overlay and attribute queries, menu enumeration and menu
 * handler calls. The device is a RapidProDevice parsed from StackXml. Create fills in the
 * processor mode, CPU flag, firmware-update flag and owner, builds a fresh adapter, registers it
 * with the host and connects the tray provider; it disposes any previous adapter first, so one
 * test can try several configurations. Modal dialogs are handled by WhenShown, which acts on them
 * from a timer and stores any exception in m_DialogFailure for the test to assert afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandler.DotNetAdapter;
using torneTec.Common.ServiceProviderInterfaces;
using torneTec.HostCoreServer.DeviceListProvider;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.CoreAdapter;
using torneTec.PlatformManagement.Host;

namespace CoreAdapter.Tests
{
    /// <summary>
    /// RapidProAdapter on a RapidPro device stand-in, driven as the host stand-in drives it, and the rules the
    /// adapter rests on (diagnosis states and overlays, menu skipping, access restriction, processor-mode icons).
    /// </summary>
    [TestFixture]
    [Apartment(ApartmentState.STA)]
    public class RapidProAdapterTests
    {
        // Rack (no prio 2) -> CtrlUnit (no prio 2) -> PowerStage (no diagnosis); SigUnit -> DigOut -> DoCh1, DoCh2 (prio 2 off);
        // Plain (no diagnosis) -> PlainCh.
        private const string StackXml = @"<RapidPro serial='7' owner='{3}' mode='{0}' access='None'><System name='RpSystem' cpu='{1}'>
            <Rack name='Stack' diagnosis='1'><Board name='CtrlUnit' layer='0' diagnosis='1'><PS name='PowerStage' slot='1'/></Board>
            <Board name='SigUnit' layer='1' diagnosis='1' prio2='1' update='{2}'><SC name='DigOut' slot='2' diagnosis='1' prio2='1'>
            <Channel name='DoCh1' diagnosis='1' prio2='1'/><Channel name='DoCh2' diagnosis='1' prio2='1' prio2Off='1'/></SC></Board>
            <Board name='Plain' layer='2'><Channel name='PlainCh' diagnosis='1'/></Board></Rack></System></RapidPro>";

        private PlatformManagerHost m_Host;
        private RapidProDevice m_Device;
        private RapidProAdapter m_Adapter;
        private StringWriter m_Output;
        private TextWriter m_Console;
        /// <summary>
        /// An exception thrown inside the timer callback would not reach the test, so it is kept
        /// here and asserted null after the dialog closes.
        /// </summary>
        private Exception m_DialogFailure;

        private string Output => this.m_Output.ToString();

        /// <summary>
        /// The rack's node name is generated by the adapter, so tests look up the first "Device_"
        /// node in walk order instead of hard-coding it.
        /// </summary>
        private string Rack => this.Walk().First(n => n.StartsWith("Device_"));

        [SetUp]
        public void SetUp()
        {
            this.m_Console = Console.Out;
            this.m_Output = new StringWriter();
            Console.SetOut(this.m_Output);
            this.m_Host = new PlatformManagerHost();
        }

        [TearDown]
        public void TearDown()
        {
            // Null-conditional because a test can fail before Create ever assigns an adapter.
            this.m_Adapter?.Dispose();
            MessageHandlerBase.Answer = DialogResultCode.Yes;
            Console.SetOut(this.m_Console);
            this.m_Host.Progressbar.Dispose();
        }

        [Test]
        public void CreateBuildsTheStackWithLayerAndSlotTexts()
        {
            this.Create("Stop");
            // Walk is a pre-order walk: boards show "(Layer: n)", modules in slots show "(Slot:
            // n)", and channels and the rack show their plain names.
            Assert.That(this.Walk().Select(this.Text), Is.EqualTo(new[] { "Host", "RpSystem", "Stack", "CtrlUnit (Layer: 0)",
                "PowerStage (Slot: 1)", "SigUnit (Layer: 1)", "DigOut (Slot: 2)", "DoCh1", "DoCh2", "Plain (Layer: 2)", "PlainCh" }));
            Assert.That(this.Output, Does.Contain("Message Succ_Core_Connection"));
            // In Stop mode with current firmware the rack takes icon 39 and status "OK", and the
            // preferences dialog is enabled.
            Assert.That(this.Icon(this.Rack), Is.EqualTo(39), "StackIcons Stop");
            Assert.That(this.Attribute(this.Rack, 1), Is.EqualTo("Status: OK"));
            Assert.That(((Control)this.m_Adapter.GetDevicePreferencesDialog()).Enabled, Is.True);
        }

        [Test]
        public void FirmwareOutOfDateWarnsAndDisablesThePreferences()
        {
            // With the update flag set, the rack icon moves from 39 to 40, a firmware warning is
            // appended to the status, and the preferences are disabled.
            this.Create("Stop", update: true);
            Assert.That(this.Icon(this.Rack), Is.EqualTo(40), "StackIcons StopoldFW");
            Assert.That(this.Attribute(this.Rack, 1), Is.EqualTo("Status: OK Warning: Firmware out-of-date!"));
            Assert.That(((Control)this.m_Adapter.GetDevicePreferencesDialog()).Enabled, Is.False);
        }

        [Test]
        public void NoInventoryReportsTheConnectionError()
        {
            // Without a System element there is no tree, so GetFirstRootNode answers -1 and an
            // empty name, and the connection error is printed.
            this.m_Device = RapidProDevice.Parse("<RapidPro serial='1' owner='PlatformManagement'/>");
            this.m_Adapter = new RapidProAdapter(this.m_Device, "RP", 1);
            this.m_Adapter.Create(this.m_Host, null);
            this.m_Adapter.GetFirstRootNode(out long id, out string root);
            Assert.That((id, root), Is.EqualTo((-1L, string.Empty)));
            Assert.That(this.Output, Does.Contain("Message Error_Core_Connection"));
        }

        [Test]
        public void NavigatorWalksPositionsAndGivesNodeAttributes()
        {
            this.Create();
            // Positions are zero-based; past the last child the position becomes -1 and the name
            // empty, which is what ends Walk's loop.
            this.m_Adapter.GetFirstSubNode("DigOut", out long position, out string child);
            Assert.That((position, child), Is.EqualTo((0L, "DoCh1")));
            this.m_Adapter.GetNextSubNode("DigOut", ref position, out child);
            Assert.That((position, child), Is.EqualTo((1L, "DoCh2")));
            this.m_Adapter.GetNextSubNode("DigOut", ref position, out child);
            Assert.That((position, child), Is.EqualTo((-1L, string.Empty)));

            Assert.That((this.Icon("SigUnit"), this.Icon("DoCh1"), this.Overlay("DoCh1")), Is.EqualTo((8, 14, -1)), "module types");
            // Attribute 2 is "1" for the rack and "0" for a board, as the "Device expanded"
            // message states.
            Assert.That(this.Attribute(this.Rack, 2), Is.EqualTo("1"), "Device expanded");
            Assert.That(this.Attribute("SigUnit", 2), Is.EqualTo("0"));
            Assert.That(this.Attribute("RpSystem", 1), Is.EqualTo("Status: No Diagnosis available"));
            this.m_Device.Find("DoCh1").Trigger(2, "Open load");
            // Attribute 0 equals the node's overlay, which is 0 once DoCh1 is triggered; its
            // parent DigOut reports "Child Triggered".
            Assert.That(this.Attribute("DoCh1", 0), Is.EqualTo(this.Overlay("DoCh1")).And.EqualTo(0), "overlay attribute");
            Assert.That(this.Attribute("DoCh1", 1), Is.EqualTo("Status: Triggered"));
            Assert.That(this.Attribute("DigOut", 1), Is.EqualTo("Status: Child Triggered"));
        }

        [Test]
        public void MenusGiveTextsStatesIdsTypesGuidsAndDefault()
        {
            this.Create();
            string rack = this.Rack;
            // Top-level items are followed by their sub-items, indented by one blank.
            Assert.That(this.Menu(rack), Is.EqualTo(new[] { "Application", " Run", " Stop", "Diagnosis", " Show Diagnosis Messages...",
                " Reset All Modules", " Delete All Acknowledged Messages", "Priority 2 Diagnosis", " On for All", " Off for All",
                "I/O Circuit..." }));
            int run = this.MenuId(rack, "Run"), stop = this.MenuId(rack, "Stop"), show = this.MenuId(rack, "Show Diagnosis Messages...");
            // In RamRun, attribute 1 is 0 for Run and 1 for Stop.
            Assert.That((this.MenuAttribute(rack, run, 1), this.MenuAttribute(rack, stop, 1)), Is.EqualTo((0, 1)), "running: stop");
            // Run has id 5 and attribute 2 gives the same id back; attribute 3 of the top item
            // with id 1 is 1, the sub-menu type.
            Assert.That((run, this.MenuAttribute(rack, run, 2), this.MenuAttribute(rack, 1, 3)), Is.EqualTo((5, 5, 1)), "id, sub menu type");
            Assert.That(this.MenuAttribute(rack, run, 4), Is.EqualTo("{719CF0F4-500E-46E5-AB1E-5B68D3009A07}"));
            // Attribute 6 is 1 only for the default command, here Show Diagnosis Messages.
            Assert.That((this.MenuAttribute(rack, show, 6), this.MenuAttribute(rack, run, 6)), Is.EqualTo((1, 0)), "default command 4");
            // With prio 2 on, DoCh1's On item has attribute 1 set to 0 and Off to 1.
            Assert.That(new[] { "On", "Off" }.Select(t => this.MenuAttribute("DoCh1", this.MenuId("DoCh1", t), 1)),
                Is.EqualTo(new[] { 0, 1 }), "prio 2 on");
        }

        [Test]
        public void MenusSkipApplicationWithoutCpuDiagnosisWithoutDiagnosisAndPrio2WithoutPrio2()
        {
            // Without a CPU the rack has no Application menu, so Diagnosis comes first.
            this.Create(cpu: false);
            Assert.That(this.Menu(this.Rack)[0], Is.EqualTo("Diagnosis"), "no CPU: no application menu");
            // PowerStage and everything below it lack diagnosis, so it gets no menu at all, while
            // Plain gets a Diagnosis menu because one of its children has diagnosis.
            Assert.That(this.Menu("PowerStage"), Is.Empty, "no diagnosis below: no diagnosis menu");
            Assert.That(this.Menu("Plain")[0], Is.EqualTo("Diagnosis"), "a child has diagnosis");
            Assert.That(this.Menu("CtrlUnit").Where(t => !t.StartsWith(" ")), Is.EqualTo(new[] { "Diagnosis" }), "no prio 2");
            Assert.That(this.Menu("SigUnit").Where(t => !t.StartsWith(" ")), Is.EqualTo(new[] { "Diagnosis", "Priority 2 Diagnosis" }));

            // Create disposes the adapter from the first configuration. With old firmware SigUnit
            // loses its Diagnosis menu but keeps Priority 2, and the rack keeps Diagnosis.
            this.Create(update: true);
            Assert.That(this.Menu("SigUnit").Where(t => !t.StartsWith(" ")), Is.EqualTo(new[] { "Priority 2 Diagnosis" }), "old firmware");
            Assert.That(this.Menu(this.Rack), Does.Contain("Diagnosis"), "the rack keeps it");
        }

        [Test]
        public void RunAndIdleAfterTheQuestion()
        {
            this.Create("Stop");
            this.Call(this.Rack, "Run");
            // Run switches the device to mode 0x08 and the rack to icon 35, as the "RamRun"
            // message states.
            Assert.That((this.m_Device.ReadProcessorMode(), this.Icon(this.Rack)), Is.EqualTo((0x08, 35)), "RamRun");
            // Stop asks first: No leaves the mode at 0x08, and Yes sets 0x01, icon 39 and prints
            // Set_To_Idle_Mode.
            MessageHandlerBase.Answer = DialogResultCode.No;
            this.Call(this.Rack, "Stop");
            Assert.That(this.m_Device.ReadProcessorMode(), Is.EqualTo(0x08), "not confirmed");
            MessageHandlerBase.Answer = DialogResultCode.Yes;
            this.Call(this.Rack, "Stop");
            Assert.That((this.m_Device.ReadProcessorMode(), this.Icon(this.Rack)), Is.EqualTo((0x01, 39)));
            Assert.That(this.Output, Does.Contain("Message Set_To_Idle_Mode"));
        }

        [Test]
        public void ProcessorModeChangesNeedTheAccessRestrictionToAllowThem()
        {
            this.Create("Stop");
            // StackXml starts with access 'None'. "Full" makes the change fail, an unreadable
            // restriction (null) prints a read error and keeps mode 0x01, and "Modify" lets Run
            // switch to 0x08.
            this.m_Device.AccessRestriction = RapidProDevice.ParseAccess("Full");
            this.Call(this.Rack, "Run");
            Assert.That(this.Output, Does.Contain("Message Processor_Change_Failed"));
            this.m_Device.AccessRestriction = null;
            this.Call(this.Rack, "Run");
            Assert.That(this.Output, Does.Contain("Message Error_Reading_Accesslevel"));
            Assert.That(this.m_Device.ReadProcessorMode(), Is.EqualTo(0x01));
            this.m_Device.AccessRestriction = RapidProDevice.ParseAccess("Modify");
            this.Call(this.Rack, "Run");
            Assert.That(this.m_Device.ReadProcessorMode(), Is.EqualTo(0x08));
        }

        [Test]
        public void RackIconFollowsTheProcessorModeAndTheFirmwareState()
        {
            string[] modes = { "FlashRun", "RamRun", "ErrorFatal", "ErrorRecoverable", "None", "Stop" };
            foreach (bool oldFirmware in new[] { false, true })
            {
                this.Create("Stop", update: oldFirmware);
                // The icon is read right after each mode change, so it follows the device's
                // current mode without any menu call.
                var icons = modes.Select(m => { this.m_Device.SetProcessorMode(RapidProDevice.Modes[m]); return this.Icon(this.Rack); }).ToList();
                // Old firmware moves FlashRun, RamRun, None and Stop each up by one (37 to 38, 35
                // to 36, 32 to 33, 39 to 40), while both error modes give 34 either way.
                Assert.That(icons, Is.EqualTo(oldFirmware ? new[] { 38, 36, 34, 34, 33, 40 } : new[] { 37, 35, 34, 34, 32, 39 }));
            }

            // When the mode cannot be read, the icon query prints Error_Reading_Processor_Mode.
            this.m_Device.SetProcessorMode(null);
            Assert.That(this.Output, Does.Contain("Message Error_Reading_Processor_Mode"));
        }

        [Test]
        public void DiagnosisEventsCommandsAndTray()
        {
            this.Create();
            RapidProItem channel = this.m_Device.Find("DoCh1"), board = this.m_Device.Find("CtrlUnit");
            channel.Trigger(2, "Open load");
            // A trigger notifies the tray provider with the system name and updates the channel's
            // node.
            Assert.That(this.Output, Does.Contain("Host: Tray RpSystem: ").And.Contain("Host: OnUpdateNode DoCh1"));
            Assert.That((this.Overlay("DoCh1"), this.Overlay("DigOut")), Is.EqualTo((0, 8)), "triggered; child triggered");
            channel.Acknowledge();
            // Deleting acknowledged messages empties the channel's entries; both overlays then
            // fall back to 6.
            this.Call("DoCh1", "Delete All Acknowledged Messages");
            Assert.That((channel.DiagnosticEntries.Count(), this.Overlay("DoCh1"), this.Overlay("DigOut")), Is.EqualTo((0, 6, 6)));

            // Off for All on SigUnit reaches the channel below it, and On on the channel itself
            // turns it back on.
            this.Call("SigUnit", "Off for All");
            Assert.That(channel.Prio2Disabled, Is.True);
            this.Call("DoCh1", "On");
            Assert.That(channel.Prio2Disabled, Is.False);

            board.Trigger(1, "Overtemperature");
            // Reset Module acknowledges the board's own entry, and Reset All Modules on the rack
            // reaches a channel deep below it.
            this.Call("CtrlUnit", "Reset Module");
            Assert.That(board.DiagnosticEntries.Single().State.ToString(), Is.EqualTo("eDiagnosticStatusAcknowledged"));
            channel.Trigger(2, "Open load");
            this.Call(this.Rack, "Reset All Modules");
            Assert.That(channel.DiagnosticEntries.Single().State.ToString(), Is.EqualTo("eDiagnosticStatusAcknowledged"));
        }

        [Test]
        public void DiagnosisDialogListsSortsDeletesAcknowledgedAndAsksForHelp()
        {
            this.Create();
            RapidProItem channel = this.m_Device.Find("DoCh1");
            // The channel ends up with one acknowledged and one triggered message, so the dialog
            // starts with two rows.
            channel.Trigger(2, "Open load");
            channel.Acknowledge();
            channel.Trigger(3, "Short circuit");
            List<string> before = null, sorted = null, after = null, triggeredPopup = null, acknowledgedPopup = null, refreshed = null;
            string header = null;
            Form shown = null;
            bool deviceThreadDone = false;
            this.WhenShown(dialog =>
            {
                shown = dialog;
                ListView list = (ListView)dialog.Controls.Find("listViewDiagnose", true).Single();
                Button delete = (Button)dialog.Controls.Find("DEL_BTN", true).Single();
                before = Rows(list);
                // OnColumnClick is protected, so it is raised through reflection; two clicks on
                // column 2 give descending order, marked by a trailing down-arrow in the header.
                Invoke(list, "OnColumnClick", new ColumnClickEventArgs(2));
                Invoke(list, "OnColumnClick", new ColumnClickEventArgs(2));
                sorted = Rows(list);
                header = list.Columns[2].Text;
                list.Items[0].Selected = true;
                // Each popup list gets delete.Enabled appended as a string: a triggered row has no
                // menu items and delete disabled, while an acknowledged one offers "Delete
                // Message" with delete enabled.
                triggeredPopup = Popup(list).Append(delete.Enabled.ToString()).ToList();
                list.Items[0].Selected = false;
                list.Items[1].Selected = true;
                acknowledgedPopup = Popup(list).Append(delete.Enabled.ToString()).ToList();
                delete.PerformClick();
                after = Rows(list);
                // The trigger runs on another thread while this UI thread is blocked in Join;
                // finishing within three seconds shows the device event does not wait for the
                // dialog thread.
                var deviceThread = new Thread(() => channel.Trigger(2, "Open load"));
                deviceThread.Start();
                deviceThreadDone = deviceThread.Join(3000);
                // DoEvents processes the refresh the trigger posted, so the list then holds the
                // new message again, two rows in all.
                Application.DoEvents();
                refreshed = Rows(list);
                ((Button)dialog.Controls.Find("HELP_BTN", true).Single()).PerformClick();
                ((Button)dialog.Controls.Find("OK_BTN", true).Single()).PerformClick();
            });
            this.Call("DigOut", "Show Diagnosis Messages...");
            Assert.That(this.m_DialogFailure, Is.Null);
            // after.Single() also asserts that exactly one row, the triggered one, survives the
            // delete.
            Assert.That(before, Is.EqualTo(new[] { "DoCh1 eDiagnosticStatusAcknowledged Open load", after.Single() }));
            Assert.That(sorted, Is.EqualTo(before.AsEnumerable().Reverse()), "message column descending");
            Assert.That(header, Does.EndWith("\u25BC"));
            Assert.That(triggeredPopup, Is.EqualTo(new[] { "False" }), "nothing to delete for a triggered message");
            Assert.That(acknowledgedPopup, Is.EqualTo(new[] { "Delete Message", "True" }));
            Assert.That(after, Is.EqualTo(new[] { "DoCh1 eDiagnosticStatusTriggered Short circuit" }));
            Assert.That(deviceThreadDone, Is.True, "a diagnosis on the device's thread does not wait for the dialog's thread");
            Assert.That(refreshed.Count, Is.EqualTo(2), "the dialog lists it");
            Assert.That(this.Output, Does.Contain("Host: Help  1"));
            Assert.That(shown.IsDisposed, Is.True, "the closed dialog is released");
        }

        [Test]
        public void OwnAndForeignDiagnosisStatesGiveOverlaysAndIcons()
        {
            this.Create();
            // Every overlay is -1 before any diagnosis.
            Assert.That(this.Overlays("DoCh2", "DigOut"), Is.EqualTo(new[] { -1, -1 }), "before any diagnosis");
            this.m_Device.Find("DoCh2").Trigger(2, "Open load");
            // DoCh2 is triggered (0); its parent shows child triggered as 6 + 2 = 8 with prio 2
            // on, and the sibling DoCh1 stays at -1.
            Assert.That(this.Overlays("DoCh2", "DigOut", "DoCh1"), Is.EqualTo(new[] { 0, 8, -1 }), "prio 2 on: 6 + 2");
            this.m_Device.Find("DoCh2").Acknowledge();
            // Acknowledged gives 9 on the channel and 6 + 1 = 7 on its parent.
            Assert.That(this.Overlays("DoCh2", "DigOut"), Is.EqualTo(new[] { 9, 7 }), "acknowledged; child acknowledged 6 + 1");
            this.m_Device.Find("PlainCh").Trigger(2, "Open load");
            // Plain has no diagnosis of its own, so a child's trigger and acknowledgement give 13
            // and 12 there.
            Assert.That(this.Overlay("Plain"), Is.EqualTo(13), "no own diagnosis, child triggered");
            this.m_Device.Find("PlainCh").Acknowledge();
            Assert.That(this.Overlay("Plain"), Is.EqualTo(12), "no own diagnosis, child acknowledged");

            this.m_Device.Find("CtrlUnit").Trigger(1, "Overtemperature");
            // A triggered CtrlUnit is in shutdown: icons 9 and 11 for it and its PowerStage,
            // overlay 0, and 3 + 2 = 5 on the rack.
            Assert.That(new[] { this.Icon("CtrlUnit"), this.Overlay("CtrlUnit"), this.Icon("PowerStage"), this.Overlay(this.Rack) },
                Is.EqualTo(new[] { 9, 0, 11, 5 }), "shutdown icons; parent in shutdown; rack: child in shutdown 3 + 2");
            Assert.That(this.Attribute("PowerStage", 1), Is.EqualTo("Status: Parent-Module in Shutdown"));
            this.m_Device.Find("CtrlUnit").Acknowledge();
            // After acknowledgement the icons drop to 8 and 10 and CtrlUnit's overlay becomes 9.
            Assert.That(new[] { this.Icon("CtrlUnit"), this.Overlay("CtrlUnit"), this.Icon("PowerStage") }, Is.EqualTo(new[] { 8, 9, 10 }));

            this.Call(this.Rack, "Stop");
            // Going idle resets diagnosing nodes to overlay 3, leaves Plain at -1, and triggers
            // arriving while stopped are ignored.
            Assert.That(this.Overlays("CtrlUnit", "DoCh2", "Plain"), Is.EqualTo(new[] { 3, 3, -1 }), "idle resets");
            this.m_Device.Find("DoCh1").Trigger(2, "Ignored");
            Assert.That(this.Overlay("DoCh1"), Is.EqualTo(-1), "no diagnosis events while stopped");
        }

        [Test]
        public void IOCircuitDialogAndPreferencesSteerTheMountingParameters()
        {
            this.Create();
            RapidProItem channel = this.m_Device.Find("DoCh1");
            this.WhenShown(dialog =>
            {
                // The dialog has exactly one check box and one OK button; Single throws otherwise,
                // and the failure is recorded.
                this.All(dialog).OfType<CheckBox>().Single().Checked = true;
                this.All(dialog).OfType<Button>().Single(b => b.DialogResult == DialogResult.OK).PerformClick();
            });
            this.Call(this.Rack, "I/O Circuit...");
            Assert.That(this.m_DialogFailure, Is.Null);
            // GetTreeItem hands back the device's own item and reports through readOnly whether it
            // is read-only.
            Assert.That(this.m_Adapter.GetTreeItem("DoCh1", out bool readOnly), Is.SameAs(channel));
            // With the I/O circuit box checked, the mounting parameters are locked while diagnosis
            // stays writeable.
            Assert.That((readOnly, channel.MountingParametersWriteable, channel.DiagnosisReadOnly), Is.EqualTo((false, false, false)),
                "checked: locked");

            // The preferences dialog shares the checked state set by the I/O circuit dialog, so
            // Cancel after unchecking returns to checked.
            CheckBox box = this.All((Control)this.m_Adapter.GetDevicePreferencesDialog()).OfType<CheckBox>().Single();
            box.Checked = false;
            this.m_Adapter.CancelDevicePreferences();
            Assert.That(box.Checked, Is.True, "cancel");
            box.Checked = false;
            this.m_Adapter.CommitDevicePreferences();
            // GetTreeItem is called again after the commit, and its result is ignored here; the
            // assertion then checks the unlocked channel.
            this.m_Adapter.GetTreeItem("DoCh1", out readOnly);
            Assert.That(channel.MountingParametersWriteable, Is.True, "unchecked and I/O circuit ready: unlocked");

            // With the I/O circuit ready and a measurement running, the item becomes read-only and
            // so does its diagnosis, and the parameters stay locked.
            this.m_Host.GlobalStates[GlobalState.ioCircuitReady] = 1;
            this.m_Host.GlobalStates[GlobalState.eMeasurementState] = 1;
            this.m_Adapter.GetTreeItem("DoCh1", out readOnly);
            Assert.That((readOnly, channel.MountingParametersWriteable, channel.DiagnosisReadOnly), Is.EqualTo((true, false, true)), "measuring");
        }

        [Test]
        public void ConfigurationIsDirtyWritesAndRenames()
        {
            this.Create();
            // A renamed board's text changes at once and keeps its layer suffix.
            this.m_Device.Find("SigUnit").Rename("Inputs");
            Assert.That(this.Text("SigUnit"), Is.EqualTo("Inputs (Layer: 1)"));
            RapidProItem rack = this.m_Device.Find("Stack");
            rack.Rename("MyStack");
            Assert.That(this.Text(this.Rack), Is.EqualTo("Stack"), "the rack follows on ConfigurationIsDirty");
            // The rack only takes the new name on ConfigurationIsDirty, which also writes the
            // configuration and mounting parameters once each and prints the old text.
            this.m_Adapter.ConfigurationIsDirty(this, rack);
            Assert.That(this.Text(this.Rack), Is.EqualTo("MyStack"));
            Assert.That(this.Output, Does.Contain("Host: OnUpdateNode " + this.Rack + " (old text: Stack)"));
            Assert.That((rack.ConfigurationWritten, rack.MountingParametersWritten, rack.MountingParametersWriteable), Is.EqualTo((1, 1, false)));
        }

        [Test]
        public void PropertiesAreAddedSetReadAndRemoved()
        {
            this.Create();
            const PlatformProperty Nick = PlatformProperty.NickName;
            // A property must be added before it can be set; after RemoveProperty, get, set and
            // remove all return false.
            Assert.That(this.m_Adapter.AddProperty(Nick, "bench") && this.m_Adapter.SetProperty(Nick, "rig"), Is.True);
            Assert.That(this.m_Adapter.GetProperty(Nick, out object value) ? value : null, Is.EqualTo("rig"));
            Assert.That(this.m_Adapter.RemoveProperty(Nick), Is.True);
            Assert.That(this.m_Adapter.GetProperty(Nick, out value) || this.m_Adapter.SetProperty(Nick, 1)
                || this.m_Adapter.RemoveProperty(Nick), Is.False);
        }

        [Test]
        public void DeviceGoneDestroysThePlatformWhichReleasesTheHandle()
        {
            this.Create();
            // The device is owned by PlatformManagement, so its disappearance destroys the
            // platform and disposes both adapter and device.
            this.m_Device.Vanish();
            Assert.That(this.Output, Does.Contain("Host: DestroyPlatform RP"));
            Assert.That((this.m_Adapter.Disposed, this.m_Device.IsDisposed), Is.EqualTo((true, true)));
            // After that a trigger reaches no handler, so nothing is sent to the tray.
            this.m_Device.Find("DoCh1").Trigger(2, "Open load");
            Assert.That(this.Output, Does.Not.Contain("Tray"), "events unregistered");

            // With another owner, disposing the adapter leaves the device alive.
            this.Create(owner: "Other");
            this.m_Adapter.Dispose();
            Assert.That(this.m_Device.IsDisposed, Is.False, "not managed by the platform");
            // Only the text printed after this point is checked, so the earlier DestroyPlatform
            // line does not count.
            int printed = this.Output.Length;
            this.m_Device.Vanish();
            Assert.That(this.Output.Substring(printed), Does.Not.Contain("DestroyPlatform"), "a disposed adapter no longer listens");
        }

        private static void Invoke(object target, string method, EventArgs args)
        {
            // Calls a non-public instance method by name; GetMethod returns null for an unknown
            // name, which then throws NullReferenceException.
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { args });
        }

        private static List<string> Rows(ListView list)
        {
            // One string per row, its sub-item texts joined by blanks, for example "DoCh1
            // eDiagnosticStatusTriggered Short circuit".
            return list.Items.Cast<ListViewItem>()
                .Select(i => string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToList();
        }

        private static IEnumerable<string> Popup(ListView list)
        {
            // OnPopup is raised first so the menu is rebuilt for the current selection before its
            // items are read.
            Invoke(list.ContextMenu, "OnPopup", EventArgs.Empty);
            return list.ContextMenu.MenuItems.Cast<MenuItem>().Select(m => m.Text).ToList();
        }

        private void Create(string mode = "RamRun", bool cpu = true, bool update = false, string owner = "PlatformManagement")
        {
            // Any previous adapter is disposed first, so a test can call Create more than once.
            this.m_Adapter?.Dispose();
            // Fills StackXml's placeholders: {0} mode, {1} CPU, {2} firmware update, {3} owner.
            this.m_Device = RapidProDevice.Parse(string.Format(StackXml, mode, cpu ? 1 : 0, update ? 1 : 0, owner));
            this.m_Adapter = new RapidProAdapter(this.m_Device, "RP", 1);
            // Watch before Create, the same order the HIL tests use; the tray provider is
            // connected only after Create.
            this.m_Host.Watch(this.m_Adapter);
            this.m_Adapter.Create(this.m_Host, null);
            this.m_Adapter.SetTraybarProvider(this.m_Host);
        }

        // All node names, as the host walks them.
        private List<string> Walk(string node = null)
        {
            // With no node given, the walk starts at the root the adapter reports.
            if (node == null)
            {
                this.m_Adapter.GetFirstRootNode(out long id, out node);
            }

            var names = new List<string> { node };
            this.m_Adapter.GetFirstSubNode(node, out long position, out string child);
            // GetNextSubNode advances position, and an empty child name ends the loop.
            for (; child.Length > 0; this.m_Adapter.GetNextSubNode(node, ref position, out child))
            {
                names.AddRange(this.Walk(child));
            }

            return names;
        }

        private string Text(string node)
        {
            this.m_Adapter.GetNodeText(node, out string text);
            return text;
        }

        private int Icon(string node)
        {
            this.m_Adapter.GetNodeTreeIcon(node, out int icon);
            return icon;
        }

        private int Overlay(string node)
        {
            this.m_Adapter.GetNodeStateOverlay(node, out int overlay);
            return overlay;
        }

        private int[] Overlays(params string[] nodes)
        {
            return nodes.Select(this.Overlay).ToArray();
        }

        private object Attribute(string node, int attribute)
        {
            this.m_Adapter.GetNodeAttribute(node, attribute, out object value);
            return value;
        }

        private object MenuAttribute(string node, int id, int attribute)
        {
            this.m_Adapter.GetMenuItemAttribute(node, id, attribute, out object value);
            return value;
        }

        // The menu texts as the host reads them, sub items indented by one blank.
        private List<string> Menu(string node)
        {
            // Item2 is true for sub-items, which get one leading blank; the text is attribute 0.
            return this.MenuIds(node).Select(i => (i.Item2 ? " " : string.Empty) + this.MenuAttribute(node, i.Item1, 0)).ToList();
        }

        /// <summary>
        /// A lazy iterator, so each enumeration queries the adapter again and reflects its current
        /// menu state. An id of -1 ends both loops.
        /// </summary>
        private IEnumerable<(int, bool)> MenuIds(string node)
        {
            this.m_Adapter.GetFirstMenuItem(node, out int id);
            for (; id != -1; this.m_Adapter.GetNextMenuItem(node, ref id))
            {
                yield return (id, false);
                this.m_Adapter.GetFirstSubMenuItem(node, id, out int sub);
                for (; sub != -1; this.m_Adapter.GetNextSubMenuItem(node, id, ref sub))
                {
                    yield return (sub, true);
                }
            }
        }

        private int MenuId(string node, string text)
        {
            // First throws if no item has that text, so a missing menu command fails the test at
            // once.
            return this.MenuIds(node).First(i => (string)this.MenuAttribute(node, i.Item1, 0) == text).Item1;
        }

        private void Call(string node, string menuText)
        {
            object p1 = null, p2 = null, p3 = null, p4 = null;
            // The four ref parameters are passed as null; none of the commands used here need
            // them.
            this.m_Adapter.CallMenuItemHandler(node, this.MenuId(node, menuText), ref p1, ref p2, ref p3, ref p4);
        }

        private IEnumerable<Control> All(Control parent)
        {
            // All descendants, each control before its own children, searched recursively.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(this.All(c)));
        }

        // Acts on the next dialog the adapter shows (modal: run from a timer in its message loop), then closes it.
        private void WhenShown(Action<Form> act)
        {
            // A WinForms timer ticks on this thread's message loop, which the modal dialog keeps
            // pumping while the test is blocked in Call.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Ticks before the dialog is visible just return and wait for the next 50 ms tick.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (dialog == null)
                {
                    return;
                }

                // Disposed before acting, so the action runs exactly once.
                timer.Dispose();
                try
                {
                    act(dialog);
                }
                catch (Exception ex)
                {
                    this.m_DialogFailure = ex;
                }
                finally
                {
                    // The dialog is closed even when the action failed, so the modal call returns
                    // and the test goes on to its asserts.
                    if (dialog.Visible)
                    {
                        dialog.Close();
                    }
                }
            };
            timer.Start();
        }
    }
}

/*
 * Loads a device from a file and drives a HILAdapter built on it with text commands, printing each
 * result. The constructor installs the device list into the host's objects, loads the device and
 * builds the adapter. In link mode the adapter is built from the device's LinkInfo. Otherwise the
 * device list reports the device first and the adapter is built from the device itself. Run hands
 * each command word to the adapter, the device list, the device or the host, and Print/Describe
 * turn results into text. Call walks a member path by reflection and keeps the last real-time
 * application it returns, which the "rta" command then uses as its target.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using torneTec.Common.Automation;
using torneTec.HostCoreServer;
using torneTec.HostCoreServer.DeviceListProvider;
using torneTec.HostCoreServer.DeviceListProvider.LowLevelAccess;
using torneTec.HostCoreServer.DownloadManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Assignment;
using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformManagement.CoreAdapter;
using torneTec.PlatformManagement.Host;

namespace Example
{
    /// <summary>The commands for a SCALEXIO system (HILAdapter).</summary>
    internal sealed class HilCommands : ICommands
    {
        /// <summary>
        /// The host prints the tree and menus and finds and invokes nodes; it also watches and
        /// creates the adapter.
        /// </summary>
        private readonly PlatformManagerHost m_Host;
        private readonly DeviceList m_Devices;
        private readonly ScalexioDevice m_Device;
        private readonly HILAdapter m_Adapter;
        /// <summary>
        /// Null until "invisible" or "dispose" captures it. PrintReleased reads it through "?.", so
        /// those parts print as empty text while it is null.
        /// </summary>
        private DeviceDownloadManager m_DownloadManager;
        /// <summary>
        /// The last value Call produced that implements IRealTimeApplication; "rta" uses it as its
        /// target and its runtime type as the start of the member lookup.
        /// </summary>
        private object m_Application;

        public HilCommands(string deviceFile, bool link, PlatformManagerHost host)
        {
            this.m_Host = host;
            // The device list comes from installing into the host's object collection, and it
            // exists before the device is loaded.
            this.m_Devices = ScalexioServer.Install(host.Objects);
            this.m_Device = ScalexioDevice.Load(deviceFile);
            // With link set, the device is never reported to the device list; both branches use
            // the same adapter name and number.
            if (link)
            {
                this.m_Adapter = new HILAdapter(this.m_Device.LinkInfo, "SCALEXIO_1", 1);
            }
            else
            {
                this.m_Devices.Report(this.m_Device);
                this.m_Adapter = new HILAdapter(this.m_Device, "SCALEXIO_1", 1);
            }

            // The host watches the adapter before Create receives the host, with null as Create's
            // second argument.
            host.Watch(this.m_Adapter);
            this.m_Adapter.Create(host, null);
        }

        /// <summary>
        /// Only this class's commands; Program prints them after its own common commands.
        /// </summary>
        public string Help => "tree - prints the platform tree (text [unique name] icon overlay)\n"
            + "menu <node> - lists the node's context menu (node: name or text)\n"
            + "click <item> <node> - invokes the context menu item (number as menu lists it)\n"
            + "hil <member[.member]> [args] - gets/calls a public HILAdapter member, e.g. hil LoadRTApplication a.rta Restart\n"
            + "com <member[.member]> [args] - the same through the automation interface IPmSCALEXIOPlatform\n"
            + "rta <member> [args] - the same on the application the last command returned\n"
            + "automate <command> [args] - runs the command under automation (AutomationFlag)\n"
            + "prop <PlatformProperty> - GetProperty\n"
            + "register - Register(RegisterInfo), then prints RegisterInfo and AssignmentInfo\n"
            + "prefs <check|uncheck|commit|cancel> - the device preferences check box\n"
            + "handle - DeviceHandle and the low-level connections\n"
            + "hw add <parent> <name> <type> <slot> <dsnumber> | hw remove <name> | hw rename <name> <new name> - the hardware changes\n"
            + "view <HardwareView|NetworkView> - switches the inventory view\n"
            + "detect [device file] - the device list reports the device (default: this one)\n"
            + "invisible - the device becomes invisible\n"
            + "dispose - disposes the adapter and prints what it released";

        /// <summary>
        /// Returns false only for a command word not listed, which Program reports as unknown.
        /// Exceptions from the commands propagate to Program's handler.
        /// </summary>
        public bool Run(string command, string[] args)
        {
            switch (command)
            {
                case "tree":
                    this.m_Host.PrintTree(this.m_Adapter.PlatformTree);
                    break;
                case "menu":
                    // Skip(0) passes every word, so Node joins them and a node text containing
                    // spaces still matches.
                    this.m_Host.PrintMenu(this.Node(args.Skip(0)));
                    break;
                case "click":
                    // The first word is the menu item and the remaining words name the node, e.g.
                    // "click 2 Model Root" gives item "2" and node "Model Root".
                    Print(this.m_Host.InvokeMenu(this.Node(args.Skip(1)), args[0]));
                    break;
                case "hil":
                    // The same adapter object as "com", but the lookup starts at the class type,
                    // so all public HILAdapter members are visible.
                    this.Call(this.m_Adapter, typeof(HILAdapter), args);
                    break;
                case "com":
                    // The lookup starts at the interface type and its base interfaces, so only
                    // members declared there are found.
                    this.Call(this.m_Adapter, typeof(IPmSCALEXIOPlatform), args);
                    break;
                case "rta":
                    this.Call(this.m_Application, this.m_Application?.GetType(), args);
                    break;
                case "automate":
                    // Runs the remaining words as a new command inside the AutomationFlag(true)
                    // scope; the flag is disposed when the nested Run returns or throws, and that
                    // Run's answer is returned directly. E.g. "automate hil X" runs Run("hil",
                    // ["X"]).
                    using (new AutomationFlag(true))
                    {
                        return this.Run(args[0], args.Skip(1).ToArray());
                    }

                case "prop":
                    // The property name is parsed case-sensitively, and an unknown name throws. A
                    // false return prints "not answered" in place of the out value.
                    bool known = this.m_Adapter.GetProperty((PlatformProperty)Enum.Parse(typeof(PlatformProperty), args[0]), out object value);
                    Print(known ? value : "not answered");
                    break;
                case "register":
                    // The adapter's own RegisterInfo is passed back to Register; both infos are
                    // then printed through Describe's specific cases.
                    this.m_Adapter.Register(this.m_Adapter.RegisterInfo);
                    Print(this.m_Adapter.RegisterInfo);
                    Print(this.m_Adapter.AssignmentInfo);
                    break;
                case "prefs":
                    this.Preferences(args[0]);
                    break;
                case "handle":
                    // The connection count comes from the static HWOperator.Communication, not
                    // from this adapter.
                    Print(this.m_Adapter.DeviceHandle + ", low-level connections: " + HWOperator.Communication.Connections.Count);
                    break;
                case "hw":
                    this.Hardware(args);
                    break;
                case "view":
                    this.m_Devices.SwitchView((InventoryView)Enum.Parse(typeof(InventoryView), args[0]));
                    break;
                case "detect":
                    // A device loaded from another file is only reported; it is not kept in
                    // m_Device.
                    this.m_Devices.Report(args.Length > 0 ? ScalexioDevice.Load(args[0]) : this.m_Device);
                    break;
                case "invisible":
                    // The download manager is captured before the release so that PrintReleased
                    // can still report on it afterwards; "as" leaves null when it is a different
                    // type.
                    this.m_DownloadManager = this.m_Adapter.DownloadManager as DeviceDownloadManager;
                    // Only the device raises the event; any change to the adapter shows up in what
                    // PrintReleased prints.
                    this.m_Device.RaiseSystemInvisible();
                    this.PrintReleased();
                    break;
                case "dispose":
                    this.m_DownloadManager = this.m_Adapter.DownloadManager as DeviceDownloadManager;
                    this.m_Adapter.Dispose();
                    this.PrintReleased();
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Every result line starts with "= ", which sets it apart from the "&gt; " echo of the
        /// command.
        /// </summary>
        private static void Print(object result)
        {
            Console.Out.WriteLine("= " + Describe(result));
        }

        /// <summary>
        /// The order of the cases matters. A string would otherwise match IEnumerable and print as
        /// characters, "[a; b]". An object implementing several of these interfaces takes the first
        /// case it matches.
        /// </summary>
        private static string Describe(object value)
        {
            switch (value)
            {
                case null:
                    return "null";
                case string text:
                    return text;
                case IPmIOPlatform io:
                    return io.Name + " \"" + io.DisplayName + "\" \"" + io.Description + "\" " + io.Type;
                case IRealTimeApplicationPart part:
                    return part.Name + " #" + part.ID;
                case IPmControllableRealTimeApplication app:
                    return app.Name + " " + app.State;
                case IPlatformRegisterInfo info:
                    // Fields are joined with ", "; null fields become empty text.
                    return string.Join(", ", info.Name, info.DisplayName, info.PlatformType, info.SerialNumber, info.BoardName, info.AliasName, info.IPAddress, info.ConnectionType);
                case IAssignmentInfo assignment:
                    // Recurses into the register info, so it prints as the mode, ": ", then the
                    // comma-joined register fields.
                    return assignment.Mode + ": " + Describe(assignment.RegisterInfo);
                case IEnumerable items:
                    // Each element goes through Describe, so nested collections print as nested
                    // brackets, e.g. two parts give "[A #1; B #2]".
                    return "[" + string.Join("; ", items.Cast<object>().Select(Describe)) + "]";
                default:
                    return value.ToString();
            }
        }

        private IPlatformNode Node(System.Collections.Generic.IEnumerable<string> words)
        {
            // The words are rejoined with single spaces, so runs of spaces or tabs in the input
            // all match as one space. A node that is not found throws rather than returning null.
            string name = string.Join(" ", words);
            return this.m_Host.FindNode(this.m_Adapter.PlatformTree, name) ?? throw new ArgumentException("no node " + name);
        }

        // Gets the member path (properties, then a method with the arguments given) and prints the result; the
        // automation's COMException and ArgumentOutOfRangeException are answers, printed too.
        private void Call(object target, Type type, string[] args)
        {
            try
            {
                // Each dot-separated segment moves target and type one step. E.g. "hil A.B 3"
                // reads property A, then takes B as a property or as a method with one parameter.
                // Every method segment gets the same arguments.
                foreach (string name in args[0].Split('.'))
                {
                    // Type.GetProperty on an interface type does not search its base interfaces,
                    // and explicit implementations are not public on a class. Adding the
                    // interfaces finds both kinds.
                    Type[] types = new[] { type }.Concat(type.GetInterfaces()).ToArray();
                    PropertyInfo property = types.Select(t => t.GetProperty(name)).FirstOrDefault(p => p != null);
                    if (property != null)
                    {
                        // The declared property type, not the value's runtime type, drives the
                        // lookup of the next segment.
                        target = property.GetValue(target);
                        type = property.PropertyType;
                        continue;
                    }

                    // Matches by name and by parameter count, which is args.Length - 1. E.g. "hil
                    // LoadRTApplication a.rta Restart" needs two parameters. First throws when
                    // nothing matches, and with several overloads of that count the first listed
                    // wins.
                    MethodInfo method = types.SelectMany(t => t.GetMethods()).First(m => m.Name == name && m.GetParameters().Length == args.Length - 1);
                    // Each argument is converted to its parameter's type; exceptions from the
                    // member arrive wrapped in TargetInvocationException.
                    target = method.Invoke(target, method.GetParameters().Select((p, i) => Parse(args[i + 1], p.ParameterType)).ToArray());
                    type = method.ReturnType;
                }

                // Only an application result replaces m_Application; other results leave the
                // previous one in place.
                if (target is IRealTimeApplication)
                {
                    this.m_Application = target;
                }

                Print(target);
            }
            catch (TargetInvocationException ex) when (ex.InnerException is COMException || ex.InnerException is ArgumentOutOfRangeException)
            {
                // These two exceptions count as answers from the automation interface, so they are
                // printed and the command still succeeds.
                Console.Out.WriteLine("= " + ex.InnerException.GetType().Name + ": " + ex.InnerException.Message);
            }
            catch (TargetInvocationException ex)
            {
                // Other inner exceptions are rethrown with their original stack trace and reach
                // Program's handler, which sets the exit code.
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        private static object Parse(string text, Type type)
        {
            if (type.IsEnum)
            {
                // Enum names are case-sensitive; Enum.Parse also accepts a numeric string.
                return Enum.Parse(type, text);
            }

            if (type == typeof(object))
            {
                // An object parameter gets a boxed int when the text is an integer and the text
                // otherwise, e.g. "3" gives 3 and "a.rta" gives "a.rta".
                return int.TryParse(text, out int index) ? (object)index : text;
            }

            // Convert.ChangeType uses the current culture, so text such as "1.5" converts
            // according to that culture.
            return Convert.ChangeType(text, type);
        }

        private void Preferences(string action)
        {
            Control control = (Control)this.m_Adapter.GetDevicePreferencesDialog();
            // The check box is searched recursively by its control name; indexing [0] throws when
            // it is absent.
            CheckBox box = (CheckBox)control.Controls.Find("Checkbox_IOCircuit", true)[0];
            // Any other action changes nothing, but the check box state is still printed.
            switch (action)
            {
                case "check":
                case "uncheck":
                    box.Checked = action == "check";
                    break;
                case "commit":
                    this.m_Adapter.CommitDevicePreferences();
                    break;
                case "cancel":
                    this.m_Adapter.CancelDevicePreferences();
                    break;
            }

            // Printed after the action, so commit and cancel show the state the dialog keeps.
            Print("\"" + box.Text + "\" " + (box.Checked ? "checked" : "unchecked"));
        }

        private void Hardware(string[] args)
        {
            // The item named by args[1] is the parent for "add" and the target for "remove" and
            // "rename"; an unknown subcommand does nothing.
            HardwareItem item = this.m_Device.Find(args[1]) ?? throw new ArgumentException("no hardware item " + args[1]);
            switch (args[0])
            {
                case "add":
                    // The arguments are the new item's name, type, slot and dsnumber, in that
                    // order.
                    item.Add(new HardwareItem(args[2], args[3], args[4], args[5]));
                    break;
                case "remove":
                    ((HardwareItem)item.Parent).Remove(item);
                    break;
                case "rename":
                    // The new name is every word after the old name, joined with single spaces.
                    item.Rename(string.Join(" ", args.Skip(2)));
                    break;
            }
        }

        private void PrintReleased()
        {
            // The download manager parts print as empty text when nothing was captured before the
            // release.
            Print("adapter disposed " + this.m_Adapter.Disposed + ", device disposed " + this.m_Device.Disposed
                + ", device listeners " + this.m_Device.Listeners + ", device list listeners " + this.m_Devices.Listeners
                + ", download manager disposed " + this.m_DownloadManager?.Disposed + ", download manager listeners " + this.m_DownloadManager?.Listeners
                + ", low-level connections " + HWOperator.Communication.Connections.Count);
        }
    }
}

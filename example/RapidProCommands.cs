/*
 * Drives a RapidProAdapter through its string-named navigator nodes and prints what it returns.
 * Tree and menus are walked with first/next calls whose cursors travel in out and ref parameters;
 * an empty name or -1 ends a walk. Device state is changed directly on RapidProDevice. Dialogs the
 * adapter opens are found among the visible open forms and driven through their Windows Forms
 * controls, and protected On methods are invoked by reflection. A node argument may be a node's
 * name or its text; NodeName resolves it by walking the whole tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums;
using torneTec.Common.ServiceProviderInterfaces;
using torneTec.HostCoreServer.DeviceListProvider;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.CoreAdapter;
using torneTec.PlatformManagement.Host;

namespace Example
{
    /// <summary>The commands for a RapidPro stack (RapidProAdapter), as the host and the device drive it.</summary>
    internal sealed class RapidProCommands : ICommands
    {
        /// <summary>
        /// Each name labels the attribute at the same index passed to GetMenuItemAttribute; the
        /// entry at index 5 is read but left out of the output.
        /// </summary>
        private static readonly string[] MenuAttributes = { "text", "state", "id", "type", "guid", "5", "default" };
        private readonly PlatformManagerHost m_Host;
        private readonly RapidProDevice m_Device;
        private readonly RapidProAdapter m_Adapter;

        public RapidProCommands(string deviceFile, PlatformManagerHost host)
        {
            this.m_Host = host;
            this.m_Device = RapidProDevice.Load(deviceFile);
            // The adapter name is "RapidPro_" followed by the device's serial number.
            this.m_Adapter = new RapidProAdapter(this.m_Device, "RapidPro_" + this.m_Device.SerialNumber, 1);
            host.Watch(this.m_Adapter);
            this.m_Adapter.Create(host, null);
            // The tray bar provider is set on the host after Create.
            this.m_Adapter.SetTraybarProvider(host);
        }

        public string Help => "tree - the nodes (INavigatorNodes3): text [name] icon, overlay, tooltip, expanded\n"
            + "menu <node> - the node's context menu with its attributes (node: name or text)\n"
            + "call <node> <menu id> - calls the menu item; show <node> <menu id> - the same without waiting (dialogs)\n"
            + "mode <Stop|FlashRun|RamRun|ErrorFatal|ErrorRecoverable|None|Unreadable|number> - the device's processor mode\n"
            + "access <None|Modify|Full|Unreadable> - the device's access restriction\n"
            + "trigger <item> <code> <message> / ack <item> / entries <item> - diagnosis on the device\n"
            + "dialog - the open dialog; select [rows]; sort <column>; popup; click <button or menu text>\n"
            + "check <on|off> / commit / cancel - the I/O circuit check box and the device preferences\n"
            + "global <ioCircuitReady|eMeasurementState> <value> - the host's global state\n"
            + "item <node> - GetTreeItem and the item's state; rename <item> <name>; dirty <item> - ConfigurationIsDirty\n"
            + "prop <add|get|set|remove> <PlatformProperty> [value] - platform properties\n"
            + "gone - the device vanishes; dispose - disposes the adapter";

        public bool Run(string command, string[] args)
        {
            switch (command)
            {
                case "tree":
                    long id;
                    string root;
                    // An empty root name means the adapter has no tree yet; the id is not used.
                    this.m_Adapter.GetFirstRootNode(out id, out root);
                    if (root.Length == 0)
                    {
                        Console.Out.WriteLine("no tree");
                    }
                    else
                    {
                        this.PrintNode(root, 0);
                    }

                    break;
                case "menu":
                    this.PrintMenu(this.NodeName(string.Join(" ", args)));
                    break;
                case "call":
                case "show":
                    // The last word is the menu id and the earlier words name the node, e.g. "call
                    // Module A 12" gives node "Module A" and id 12.
                    string node = this.NodeName(string.Join(" ", args.Take(args.Length - 1)));
                    int menuId = int.Parse(args.Last());
                    Action call = () =>
                    {
                        // All four ref parameters start as null, and their values after the call
                        // are not printed.
                        object p1 = null, p2 = null, p3 = null, p4 = null;
                        Console.Out.WriteLine(command + " " + menuId + " returned " + this.m_Adapter.CallMenuItemHandler(node, menuId, ref p1, ref p2, ref p3, ref p4));
                    };
                    if (command == "call")
                    {
                        call();
                    }
                    else
                    {
                        // Queued on the main thread, so Run returns and the reader goes on. If the
                        // handler then opens a dialog that pumps messages, later commands such as
                        // "dialog" or "click" can reach it while the handler is still running.
                        this.m_Host.Progressbar.BeginInvoke(call);
                    }

                    break;
                case "mode":
                    this.m_Device.SetProcessorMode(RapidProDevice.ParseMode(args[0]));
                    break;
                case "access":
                    this.m_Device.AccessRestriction = RapidProDevice.ParseAccess(args[0]);
                    break;
                case "trigger":
                    // Arguments are the item name, an integer error code, then the message from
                    // the remaining words.
                    this.Item(args[0]).Trigger(int.Parse(args[1]), string.Join(" ", args.Skip(2)));
                    break;
                case "ack":
                    this.Item(args[0]).Acknowledge();
                    break;
                case "entries":
                    RapidProItem item = this.Item(args[0]);
                    // The item's own entries are printed first, then its virtual entries with
                    // their diagnosis type and the name of their parent.
                    foreach (IDiagnosticEntry e in item.DiagnosticEntries)
                    {
                        Console.Out.WriteLine("  " + e.State + " " + e.ErrorCode + " " + e.Message);
                    }

                    foreach (KeyValuePair<IDiagnosticEntry, DiagnosisType> e in item.GetVirtualDiagnosisEntries())
                    {
                        Console.Out.WriteLine("  " + e.Value + " " + e.Key.Parent.Name + ": " + e.Key.State + " " + e.Key.ErrorCode + " " + e.Key.Message);
                    }

                    // Three states: "impossible" when prio2 is not possible, otherwise "off" or
                    // "on" depending on the disabled flag.
                    Console.Out.WriteLine("  prio2 " + (item.Prio2Possible ? (item.Prio2Disabled ? "off" : "on") : "impossible"));
                    break;
                case "dialog":
                    this.PrintDialog();
                    break;
                case "select":
                    ListView list = this.DiagnosisList();
                    foreach (ListViewItem row in list.Items)
                    {
                        // Rows whose index appears among the arguments are selected and all others
                        // deselected, so "select" with no rows clears the selection and "select 0
                        // 2" selects rows 0 and 2.
                        row.Selected = args.Contains(row.Index.ToString());
                    }

                    break;
                case "sort":
                    // Calling the protected OnColumnClick raises ColumnClick as a header click
                    // would, so the list's handlers sort it before it is printed again.
                    Invoke(this.DiagnosisList(), "OnColumnClick", new ColumnClickEventArgs(int.Parse(args[0])));
                    this.PrintDialog();
                    break;
                case "popup":
                    ContextMenu menu = this.DiagnosisList().ContextMenu;
                    // OnPopup raises Popup, so the menu's handlers update the items before their
                    // texts are listed.
                    Invoke(menu, "OnPopup", EventArgs.Empty);
                    Console.Out.WriteLine("popup: " + string.Join(", ", menu.MenuItems.Cast<MenuItem>().Select(m => m.Text)));
                    break;
                case "click":
                    this.Click(string.Join(" ", args));
                    break;
                case "check":
                    // Any word other than "on" unchecks the box.
                    this.CheckBox().Checked = args[0] == "on";
                    break;
                case "commit":
                    this.m_Adapter.CommitDevicePreferences();
                    Console.Out.WriteLine("I/O circuit check box " + this.CheckBox().Checked);
                    break;
                case "cancel":
                    this.m_Adapter.CancelDevicePreferences();
                    Console.Out.WriteLine("I/O circuit check box " + this.CheckBox().Checked);
                    break;
                case "global":
                    // Sets the integer value of the named global state in the host's table; the
                    // name is case-sensitive.
                    this.m_Host.GlobalStates[(GlobalState)Enum.Parse(typeof(GlobalState), args[0])] = int.Parse(args[1]);
                    break;
                case "item":
                    bool readOnly;
                    // The out value reports whether the item is read-only; the cast requires a
                    // RapidProItem.
                    RapidProItem treeItem = (RapidProItem)this.m_Adapter.GetTreeItem(this.NodeName(string.Join(" ", args)), out readOnly);
                    Console.Out.WriteLine("item " + treeItem.Name + " readonly " + readOnly + ", mounting parameters writeable "
                        + treeItem.MountingParametersWriteable + ", diagnosis read-only " + treeItem.DiagnosisReadOnly);
                    break;
                case "rename":
                    this.Item(args[0]).Rename(string.Join(" ", args.Skip(1)));
                    break;
                case "dirty":
                    RapidProItem dirty = this.Item(args[0]);
                    // This command object is passed as the sender.
                    this.m_Adapter.ConfigurationIsDirty(this, dirty);
                    Console.Out.WriteLine("configuration written " + dirty.ConfigurationWritten + ", mounting parameters written "
                        + dirty.MountingParametersWritten + ", writeable " + dirty.MountingParametersWriteable);
                    break;
                case "prop":
                    this.Property(args);
                    break;
                case "gone":
                case "dispose":
                    if (command == "gone")
                    {
                        this.m_Device.Vanish();
                    }
                    else
                    {
                        this.m_Adapter.Dispose();
                    }

                    // Both commands print the same state, so a vanished device can be compared
                    // with a disposed adapter.
                    Console.Out.WriteLine("adapter disposed " + this.m_Adapter.Disposed + ", device handle disposed " + this.m_Device.IsDisposed);
                    break;
                default:
                    return false;
            }

            return true;
        }

        private static void Invoke(object target, string method, EventArgs args)
        {
            // The search includes non-public instance methods, so protected On methods inherited
            // from base classes are found. Exceptions from them arrive wrapped in
            // TargetInvocationException.
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { args });
        }

        private RapidProItem Item(string name)
        {
            return this.m_Device.Find(name) ?? throw new ArgumentException("no item " + name);
        }

        // The name of the node whose name or text is given (or whose text starts with it and a " (" suffix).
        private string NodeName(string nameOrText)
        {
            long id;
            string root;
            this.m_Adapter.GetFirstRootNode(out id, out root);
            // Nodes walks depth-first from the root and stops at the first match, e.g. "Module"
            // matches the text "Module (3)".
            return this.Nodes(root).FirstOrDefault(n =>
            {
                string text;
                this.m_Adapter.GetNodeText(n, out text);
                return n == nameOrText || text == nameOrText || text.StartsWith(nameOrText + " (");
            }) ?? throw new ArgumentException("no node " + nameOrText);
        }

        /// <summary>
        /// Yields lazily in pre-order: the node itself, then each child's whole subtree before the
        /// next child. An empty child name ends each level.
        /// </summary>
        private IEnumerable<string> Nodes(string node)
        {
            yield return node;
            long position;
            string child;
            this.m_Adapter.GetFirstSubNode(node, out position, out child);
            while (child.Length > 0)
            {
                foreach (string n in this.Nodes(child))
                {
                    yield return n;
                }

                // The position returned by GetFirstSubNode carries the cursor from one call to the
                // next.
                this.m_Adapter.GetNextSubNode(node, ref position, out child);
            }
        }

        private void PrintNode(string node, int depth)
        {
            string text;
            int icon, overlay;
            object tooltip, expanded, overlayAttribute;
            this.m_Adapter.GetNodeText(node, out text);
            this.m_Adapter.GetNodeTreeIcon(node, out icon);
            this.m_Adapter.GetNodeStateOverlay(node, out overlay);
            // Attributes 0, 1 and 2 are printed under the labels overlay, tooltip and expanded.
            this.m_Adapter.GetNodeAttribute(node, 0, out overlayAttribute);
            this.m_Adapter.GetNodeAttribute(node, 1, out tooltip);
            this.m_Adapter.GetNodeAttribute(node, 2, out expanded);
            // Two spaces of indent per depth level, so children print under their parent.
            Console.Out.WriteLine(new string(' ', 2 * depth) + text + " [" + node + "] icon " + icon + " overlay " + overlay
                + "/" + overlayAttribute + " expanded " + expanded + " \"" + tooltip + "\"");
            long position;
            string child;
            this.m_Adapter.GetFirstSubNode(node, out position, out child);
            while (child.Length > 0)
            {
                this.PrintNode(child, depth + 1);
                this.m_Adapter.GetNextSubNode(node, ref position, out child);
            }
        }

        private void PrintMenu(string node)
        {
            int id;
            this.m_Adapter.GetFirstMenuItem(node, out id);
            // -1 ends both the item loop and the sub-item loop; each item's sub-items print right
            // after it, with four spaces of indent.
            for (; id != -1; this.m_Adapter.GetNextMenuItem(node, ref id))
            {
                this.PrintMenuItem(node, id, "  ");
                int sub;
                this.m_Adapter.GetFirstSubMenuItem(node, id, out sub);
                for (; sub != -1; this.m_Adapter.GetNextSubMenuItem(node, id, ref sub))
                {
                    this.PrintMenuItem(node, sub, "    ");
                }
            }
        }

        private void PrintMenuItem(string node, int id, string indent)
        {
            // Each attribute prints as "name=value"; Where drops index 5 after it has been read.
            Console.Out.WriteLine(indent + string.Join(" ", MenuAttributes.Select((name, index) =>
            {
                object value;
                this.m_Adapter.GetMenuItemAttribute(node, id, index, out value);
                return name + "=" + value;
            }).Where((text, index) => index != 5)));
        }

        // The dialog the adapter opened last and still shows.
        private Form Dialog()
        {
            // Takes the last visible form in Application.OpenForms and throws when none is
            // visible.
            return Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible) ?? throw new InvalidOperationException("no dialog open");
        }

        private ListView DiagnosisList()
        {
            // Single throws when the dialog has no control with this name or has more than one.
            return (ListView)this.Dialog().Controls.Find("listViewDiagnose", true).Single();
        }

        private CheckBox CheckBox()
        {
            // Taken from the adapter's preferences dialog, not from the open forms.
            return (CheckBox)((Control)this.m_Adapter.GetDevicePreferencesDialog()).Controls.Find("Checkbox_IOCircuit", true).Single();
        }

        private IEnumerable<Control> All(Control parent)
        {
            // Each control is followed by all its descendants, recursively.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(this.All(c)));
        }

        private void PrintDialog()
        {
            Form dialog = this.Dialog();
            Console.Out.WriteLine("dialog \"" + dialog.Text + "\"");
            // Only list views and buttons are printed, each with its rows or its check state.
            // Selected rows are marked with "*" and disabled buttons with "(disabled)".
            foreach (Control control in this.All(dialog))
            {
                if (control is ListView list)
                {
                    Console.Out.WriteLine("  columns: " + string.Join(" | ", list.Columns.Cast<ColumnHeader>().Select(c => c.Text)));
                    foreach (ListViewItem row in list.Items)
                    {
                        Console.Out.WriteLine("  " + row.Index + (row.Selected ? "*" : " ") + " " + string.Join(" | ", row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)));
                    }
                }
                else if (control is ButtonBase button)
                {
                    Console.Out.WriteLine("  " + button.GetType().Name + " " + button.Text + (button is CheckBox box ? " checked " + box.Checked : string.Empty) + (button.Enabled ? string.Empty : " (disabled)"));
                }
            }
        }

        private void Click(string text)
        {
            Form dialog = this.Dialog();
            // Buttons match by text or by control name and are searched before the context menu.
            Button button = this.All(dialog).OfType<Button>().FirstOrDefault(b => b.Text == text || b.Name == text);
            if (button != null)
            {
                Console.Out.WriteLine("click " + button.Text + (button.Enabled ? string.Empty : " (disabled: nothing happens)"));
                // A disabled button is reported and not clicked.
                if (button.Enabled)
                {
                    button.PerformClick();
                }

                return;
            }

            // Falls back to the diagnosis list's context menu and matches items by exact text.
            MenuItem item = this.DiagnosisList().ContextMenu.MenuItems.Cast<MenuItem>().FirstOrDefault(m => m.Text == text)
                ?? throw new ArgumentException("no button or menu item " + text);
            item.PerformClick();
        }

        private void Property(string[] args)
        {
            // args[1] is the property name; the value is every word after it, and "get" and
            // "remove" ignore it.
            PlatformProperty property = (PlatformProperty)Enum.Parse(typeof(PlatformProperty), args[1]);
            string value = string.Join(" ", args.Skip(2));
            object current;
            // An unknown subcommand does nothing and prints nothing.
            switch (args[0])
            {
                case "add":
                    Console.Out.WriteLine("AddProperty " + this.m_Adapter.AddProperty(property, value));
                    break;
                case "get":
                    // Prints GetProperty's result followed by the out value.
                    Console.Out.WriteLine("GetProperty " + this.m_Adapter.GetProperty(property, out current) + " " + current);
                    break;
                case "set":
                    Console.Out.WriteLine("SetProperty " + this.m_Adapter.SetProperty(property, value));
                    break;
                case "remove":
                    Console.Out.WriteLine("RemoveProperty " + this.m_Adapter.RemoveProperty(property));
                    break;
            }
        }
    }
}

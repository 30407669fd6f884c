// Stand-in for the Platform Manager host that loads the plug-in (not on these machines): the feature manager and
// object factory handed to Create, with the host's providers and services; it prints what reaches it, one line each.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using torneTec.Common;
using torneTec.Common.Automation;
using torneTec.Common.Configuration;
using torneTec.Common.ServiceProviderInterfaces;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.PlatformObjects;

namespace torneTec.PlatformManagement.Host
{
    public class PlatformManagerHost : IFeatureManager, IObjectFactory, IPlatformObjectManager, ITraybarProvider,
        IPlatformIconProvider, IPropertyPagesProvider, IUpdateFirmwareProvider, ISpServiceProvider, IGlobalStateProvider,
        IEnvironmentAccessor
    {
        private readonly STAInvoker m_Invoker = new STAInvoker();
        private readonly List<BasePlatform> m_Platforms = new List<BasePlatform>();

        // Create it on the thread the plug-in lives on (an STA thread that pumps messages).
        public PlatformManagerHost()
        {
            this.Progressbar = new HostProgressbar();
            this.ApplicationSettingsPath = Environment.CurrentDirectory;
            ServiceProviderAccess.Register<IEnvironmentAccessor>(this);
            this.Objects = new Dictionary<string, Func<object>>
            {
                { ObjectFactoryTypeNames.ServiceProvider, () => this },
                { ObjectFactoryTypeNames.FileDialogWrapper, () => new DSCFileDialogWrapper() },
                { "PlatformIcons", () => this },
                { "ProgressbarProvider", () => this.Progressbar },
                { PlatformManagementConstants.s_FeatureProviderPropertyPages, () => this },
                { PlatformManagementConstants.UpdateFirmwareProvider, () => this },
            };
        }

        // What CreateFromQualifiedName and GetFeature hand out, by ObjectFactoryTypeNames name or feature name; the
        // device stand-ins add theirs (device list singleton, download manager factory, comparer, "SdfParserProvider").
        public Dictionary<string, Func<object>> Objects { get; }

        public HostProgressbar Progressbar { get; }

        // The values IGlobalStateProvider.GetGlobalState returns (0 when not set).
        public Dictionary<GlobalState, int> GlobalStates { get; } = new Dictionary<GlobalState, int>();

        public string ApplicationSettingsPath { get; set; }

        public string dialogTitle { get; set; }

        // Prints the platform's events; DestroyPlatform disposes a watched platform.
        public void Watch(BasePlatform platform)
        {
            this.m_Platforms.Add(platform);
            platform.OnRecreate += (s, e) => Print("OnRecreate");
            platform.OnUpdate += (s, e) => Print("OnUpdate");
            platform.OnUpdateNode += (s, e) => Print("OnUpdateNode " + (e.Node != null
                ? e.Node.Text + " " + e.UpdateChildren : e.NodeName + " (old text: " + e.OldText + ")"));
        }

        public void PrintTree(IPlatformTree tree)
        {
            if (tree == null || tree.Root == null)
            {
                Print("no tree");
                return;
            }

            PrintNode(tree.Root, 0);
        }

        // The node whose name or text is given, or null.
        public IPlatformNode FindNode(IPlatformTree tree, string nameOrText)
        {
            return tree == null ? null : FindNode(tree.Root, nameOrText);
        }

        // Lists the node's context menu as the host shows it: "path text" (path as InvokeMenu takes it).
        public void PrintMenu(IPlatformNode node)
        {
            PrintMenu(node.MenuItems, string.Empty);
        }

        // Invokes the menu item at the path PrintMenu shows (e.g. "2" or "3.1") as the host does on a click.
        public object InvokeMenu(IPlatformNode node, string path)
        {
            IEnumerable<IPlatformMenuItem> items = node.MenuItems;
            IPlatformMenuItem item = null;
            foreach (string index in path.Split('.'))
            {
                item = items.Where(i => i.DisplayText != null).ElementAt(int.Parse(index) - 1);
                items = item.SubItems;
            }

            Print("Menu " + item.DisplayText + (item.Enabled ? string.Empty : " is disabled"));
            return item.Enabled ? item.Invoke(null) : null;
        }

        public object GetSTAInvoker()
        {
            return this.m_Invoker;
        }

        public object GetFeature(string name)
        {
            return this.CreateFromQualifiedName<object>(name);
        }

        public object GetPlatformObjectAccess()
        {
            return this;
        }

        public void DisplayHelpMessage(string helpFile, int helpId, IntPtr ownerHandle)
        {
            Print("Help " + helpFile + " " + helpId);
        }

        public T CreateFromQualifiedName<T>(string qualifiedName, bool throwOnError = false) where T : class
        {
            Func<object> create;
            if (this.Objects.TryGetValue(qualifiedName, out create))
            {
                return create() as T;
            }

            return throwOnError ? throw new TypeLoadException(qualifiedName) : (T)null;
        }

        public void DestroyPlatform(string platformName)
        {
            Print("DestroyPlatform " + platformName);
            BasePlatform platform = this.m_Platforms.Find(p => p.PoName == platformName);
            if (platform != null)
            {
                this.m_Platforms.Remove(platform);
                if (this.Progressbar.InvokeRequired)
                {
                    this.Progressbar.BeginInvoke(new Action(platform.Dispose));
                }
                else
                {
                    platform.Dispose();
                }
            }
        }

        public void ShowTrayNotification(string title, string text)
        {
            Print("Tray " + title + ": " + text);
        }

        public Image GetMenuIcon(int index)
        {
            Print("MenuIcon " + index);
            return new Bitmap(16, 16);
        }

        public void ShowModalPropertyPages(object platform, string nodeName)
        {
            Print("PropertyPages \"" + this.dialogTitle + "\" " + nodeName);
        }

        public void UpdateFirmware(object platform)
        {
            Print("UpdateFirmware " + ((BasePlatform)platform).PoName);
        }

        public object GetService(Guid serviceId)
        {
            return serviceId == typeof(IGlobalStateProvider).GUID ? this : null;
        }

        public void GetGlobalState(GlobalState state, out int value)
        {
            this.GlobalStates.TryGetValue(state, out value);
        }

        internal static void Print(string line)
        {
            Console.Out.WriteLine("Host: " + line);
        }

        private static void PrintNode(IPlatformNode node, int depth)
        {
            Console.Out.WriteLine(new string(' ', 2 * depth) + node.Text + " [" + node.Name + "] icon " + node.ActiveIcon
                + (node.Overlay >= 0 ? " overlay " + node.Overlay : string.Empty));
            foreach (IPlatformNode child in node.Children)
            {
                PrintNode(child, depth + 1);
            }
        }

        private static IPlatformNode FindNode(IPlatformNode node, string nameOrText)
        {
            if (node == null || node.Name == nameOrText || node.Text == nameOrText)
            {
                return node;
            }

            return node.Children.Select(child => FindNode(child, nameOrText)).FirstOrDefault(found => found != null);
        }

        private static void PrintMenu(IEnumerable<IPlatformMenuItem> items, string prefix)
        {
            int index = 0;
            foreach (IPlatformMenuItem item in items.Where(i => i.DisplayText != null))
            {
                string path = prefix + (++index);
                Console.Out.WriteLine("  " + path + " " + item.DisplayText + (item.Enabled ? string.Empty : " (disabled)"));
                PrintMenu(item.SubItems, path + ".");
            }
        }
    }

    // The host's progress bar: a Control (the plug-in invokes through it) that prints the progress.
    public class HostProgressbar : Control, ISimpleProgressProvider
    {
        public HostProgressbar()
        {
            this.CreateHandle();
        }

        public void StartNewGlobalProgress(string title, string description)
        {
            PlatformManagerHost.Print("Progress start " + title + ": " + description);
        }

        public void ChangeDescription(string description)
        {
            PlatformManagerHost.Print("Progress " + description);
        }

        public void Progress(int progress)
        {
            PlatformManagerHost.Print("Progress " + progress + "%");
        }

        public void CloseProgressbar()
        {
            PlatformManagerHost.Print("Progress closed");
        }
    }
}

// Stand-in for the maker's SCALEXIO device as the host core server reports it (a device handle with its inventory tree)
// and for its device list (not served by any registry): read from a device file, with methods to play the hardware.
// Device file: <SCALEXIO Ip="127.0.0.2" Serial="4711" Mac=".." BoardName=".." Alias=".." Owner="PlatformManagement">
//   <Item Type="HilSystem" Name=".."><Item Type="CN" Name=".."><Item Type="DS4101" Name=".." Slot="1" DSNumber="4101"/>
// (no Item: the device has no inventory).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace torneTec.HostCoreServer.DeviceListProvider
{
    public sealed class HardwareItem : IHardwareItem
    {
        private readonly List<IHardwareItem> m_Children = new List<IHardwareItem>();

        public HardwareItem(string name, string type, string slot, string dsNumber)
        {
            this.Name = name;
            this.Type = type;
            this.Slot = slot;
            this.DSNumber = dsNumber;
        }

        public string Name { get; private set; }

        public string Type { get; }

        public string Slot { get; }

        public string DSNumber { get; }

        public uint Layer => this.Parent == null ? 0 : this.Parent.Layer + 1;

        public bool UpdateRequired => false;

        public IHardwareItem Parent { get; private set; }

        public IList<IHardwareItem> Children => this.m_Children.AsReadOnly();

        public event EventHandler NameChanged;

        public event EventHandler<ChildrenModifiedEventArgs> ChildrenModified;

        public int Listeners => (this.NameChanged?.GetInvocationList().Length ?? 0) + (this.ChildrenModified?.GetInvocationList().Length ?? 0)
            + this.m_Children.Sum(c => ((HardwareItem)c).Listeners);

        public static HardwareItem FromXml(XElement item)
        {
            var result = new HardwareItem((string)item.Attribute("Name"), (string)item.Attribute("Type"), (string)item.Attribute("Slot") ?? string.Empty, (string)item.Attribute("DSNumber") ?? string.Empty);
            foreach (XElement child in item.Elements("Item"))
            {
                result.Add(FromXml(child));
            }

            return result;
        }

        public HardwareItem Find(string name)
        {
            return this.Name == name ? this : this.m_Children.Select(c => ((HardwareItem)c).Find(name)).FirstOrDefault(f => f != null);
        }

        public void Add(HardwareItem child)
        {
            child.Parent = this;
            this.m_Children.Add(child);
            this.ChildrenModified?.Invoke(this, new ChildrenModifiedEventArgs(new IHardwareItem[] { child }, new IHardwareItem[0]));
        }

        public void Remove(HardwareItem child)
        {
            if (this.m_Children.Remove(child))
            {
                this.ChildrenModified?.Invoke(this, new ChildrenModifiedEventArgs(new IHardwareItem[0], new IHardwareItem[] { child }));
            }
        }

        public void Rename(string name)
        {
            this.Name = name;
            this.NameChanged?.Invoke(this, EventArgs.Empty);
        }

        public void WriteConfiguration()
        {
        }
    }

    public sealed class ScalexioDevice : IHilDeviceHandle
    {
        private readonly HardwareItem m_Inventory;

        public ScalexioDevice(string ip, uint serialNumber, string macAddress, string boardName, string aliasName, string owner, HardwareItem inventory)
        {
            this.LinkInfo = new Ipv4Info(ip);
            this.SerialNumber = serialNumber;
            this.MacAddress = macAddress;
            this.BoardName = boardName;
            this.AliasName = aliasName;
            this.Owner = owner;
            this.m_Inventory = inventory;
        }

        public IDeviceLinkInfo LinkInfo { get; }

        public uint SerialNumber { get; }

        public string MacAddress { get; }

        public string BoardName { get; }

        public string AliasName { get; }

        public object Owner { get; }

        public bool Disposed { get; private set; }

        // Set to play a device whose inventory cannot be read for a while.
        public bool InventoryUnreadable { get; set; }

        public IHardwareItem Inventory
        {
            get
            {
                if (this.Disposed)
                {
                    throw new ObjectDisposedException("ScalexioDevice");
                }

                if (this.InventoryUnreadable)
                {
                    throw new InvalidOperationException("The inventory cannot be read.");
                }

                return this.m_Inventory;
            }
        }

        public event EventHandler OnSystemInvisible;

        public int Listeners => (this.OnSystemInvisible?.GetInvocationList().Length ?? 0) + (this.m_Inventory?.Listeners ?? 0);

        public static ScalexioDevice Load(string file)
        {
            return Parse(XElement.Load(file));
        }

        public static ScalexioDevice Parse(XElement root)
        {
            XElement item = root.Element("Item");
            return new ScalexioDevice((string)root.Attribute("Ip"), (uint)root.Attribute("Serial"), (string)root.Attribute("Mac"), (string)root.Attribute("BoardName"),
                (string)root.Attribute("Alias"), (string)root.Attribute("Owner"), item == null ? null : HardwareItem.FromXml(item));
        }

        public HardwareItem Find(string name)
        {
            return this.m_Inventory?.Find(name);
        }

        public void RaiseSystemInvisible()
        {
            this.OnSystemInvisible?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            this.Disposed = true;
        }
    }

    // The host core server's list of the devices it has found; reports a new device and switches the inventory view.
    public sealed class DeviceList : IDeviceListProviderSingleton, IDeviceListProvider
    {
        private readonly List<ICommonDeviceHandle> m_Devices = new List<ICommonDeviceHandle>();

        public IDeviceListProvider Instance => this;

        public InventoryView ActiveView { get; private set; }

        public event EventHandler<DeviceDetectedEventArgs> OnNewDeviceDetected;

        public event EventHandler ViewChanged;

        public int Listeners => (this.OnNewDeviceDetected?.GetInvocationList().Length ?? 0) + (this.ViewChanged?.GetInvocationList().Length ?? 0);

        public ICommonDeviceHandle FindDeviceHandle(IDeviceLinkInfo link)
        {
            lock (this.m_Devices)
            {
                return this.m_Devices.FirstOrDefault(d => d.LinkInfo.Equals(link));
            }
        }

        public void Report(ICommonDeviceHandle device)
        {
            lock (this.m_Devices)
            {
                this.m_Devices.RemoveAll(d => d.LinkInfo.Equals(device.LinkInfo));
                this.m_Devices.Add(device);
            }

            this.OnNewDeviceDetected?.Invoke(this, new DeviceDetectedEventArgs(device));
        }

        public void SwitchView(InventoryView view)
        {
            this.ActiveView = view;
            this.ViewChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace torneTec.HostCoreServer
{
    using System;
    using System.Collections.Generic;
    using torneTec.HostCoreServer.DeviceListProvider;
    using torneTec.HostCoreServer.DownloadManagement;
    using torneTec.InterfaceDefinitions.PlatformManagement;

    // Puts the host core server's objects for SCALEXIO systems into the host's object factory.
    public static class ScalexioServer
    {
        public static DeviceList Install(IDictionary<string, Func<object>> hostObjects)
        {
            var devices = new DeviceList();
            var downloadManagers = new DownloadManagerFactory(devices);
            hostObjects[ObjectFactoryTypeNames.DeviceListProviderSingleton] = () => devices;
            hostObjects[ObjectFactoryTypeNames.DownloadManagerFactory] = () => downloadManagers;
            hostObjects[ObjectFactoryTypeNames.DownloadManagementMessageComparisonVisitor] = () => new MessageTopologyComparer();
            hostObjects["SdfParserProvider"] = () => new SdfParser();
            return devices;
        }
    }
}

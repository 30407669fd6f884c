// Stand-in for the maker's torneTec.HostCoreServer.DeviceListProvider (with .ComAccess and .Constants; not served by any registry): only what CoreAdapter calls.
using System;
using System.Collections.Generic;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums;

namespace torneTec.HostCoreServer.DeviceListProvider
{
    public enum InventoryView
    {
        HardwareView,
        NetworkView
    }

    public interface IDeviceLinkInfo
    {
    }

    public sealed class Ipv4Info : IDeviceLinkInfo, ComAccess.IIpv4Info
    {
        public Ipv4Info(string addressText)
        {
            this.AddressText = addressText;
            this.IpAddress = BitConverter.ToUInt32(System.Net.IPAddress.Parse(addressText).GetAddressBytes(), 0);
        }

        public string AddressText { get; }

        public uint IpAddress { get; }

        public override bool Equals(object obj)
        {
            return obj is Ipv4Info other && other.IpAddress == this.IpAddress;
        }

        public override int GetHashCode()
        {
            return (int)this.IpAddress;
        }
    }

    public interface IHardwareItem
    {
        string Name { get; }
        string Type { get; }
        string Slot { get; }
        uint Layer { get; }
        string DSNumber { get; }
        bool UpdateRequired { get; }
        IHardwareItem Parent { get; }
        IList<IHardwareItem> Children { get; }
        event EventHandler NameChanged;
        event EventHandler<ChildrenModifiedEventArgs> ChildrenModified;
        void WriteConfiguration();
    }

    public class ChildrenModifiedEventArgs : EventArgs
    {
        public ChildrenModifiedEventArgs(IList<IHardwareItem> newChildren, IList<IHardwareItem> removedChildren)
        {
            this.NewChildren = newChildren;
            this.RemovedChildren = removedChildren;
        }

        public IList<IHardwareItem> NewChildren { get; }

        public IList<IHardwareItem> RemovedChildren { get; }
    }

    public interface IDiagnosisInfo
    {
        bool DiagnosePossible { get; }
        bool Prio2Possible { get; }
        bool Prio2Disabled { get; }
    }

    public interface IDiagnosticEntry
    {
        DiagnosticTriggerStatus State { get; }
        int ErrorCode { get; }
        string Message { get; }
        IHardwareItem Parent { get; }
    }

    public class DiagnosisEventArgs : EventArgs
    {
    }

    public interface IHWDiagnosis : IHardwareItem
    {
        IDiagnosisInfo DiagnosisInfo { get; }
        IEnumerable<IDiagnosticEntry> DiagnosticEntries { get; }
        event EventHandler<DiagnosisEventArgs> HWDiagnosis;
        IDictionary<IDiagnosticEntry, DiagnosisType> GetVirtualDiagnosisEntries();
        void SetDiagnosis(bool prio2Enabled);
        void ResetModule();
        void ResetAllModules();
        void ClearAcknowlegedMessage(IDiagnosticEntry entry);
        void ChangeWriteAccessTo(bool readOnly);
    }

    public interface ICommonDeviceHandle : IDisposable
    {
        IDeviceLinkInfo LinkInfo { get; }
        IHardwareItem Inventory { get; }
        uint SerialNumber { get; }
        object Owner { get; }
        event EventHandler OnSystemInvisible;
    }

    public interface IHilDeviceHandle : ICommonDeviceHandle
    {
        string BoardName { get; }
        string MacAddress { get; }
        string AliasName { get; }
    }

    public interface IRpDeviceHandle : ICommonDeviceHandle
    {
        event EventHandler OnProcessorModeChanged;
        int ReadProcessorMode();
        RpAccessRestriction GetAccessRestriction();
        void EnterRunMode();
        void EnterIdleMode();
    }

    public class DeviceDetectedEventArgs : EventArgs
    {
        public DeviceDetectedEventArgs(ICommonDeviceHandle deviceHandle)
        {
            this.DeviceHandle = deviceHandle;
        }

        public ICommonDeviceHandle DeviceHandle { get; }
    }

    public interface IDeviceListProvider
    {
        InventoryView ActiveView { get; }
        event EventHandler<DeviceDetectedEventArgs> OnNewDeviceDetected;
        event EventHandler ViewChanged;
        ICommonDeviceHandle FindDeviceHandle(IDeviceLinkInfo link);
    }

    public interface IDeviceListProviderSingleton
    {
        IDeviceListProvider Instance { get; }
    }
}

namespace torneTec.HostCoreServer.DeviceListProvider.ComAccess
{
    public interface IIpv4Info
    {
        string AddressText { get; }
    }
}

namespace torneTec.HostCoreServer.DeviceListProvider.Constants
{
    public static class PlatformManagementHelpIDs
    {
        public const int IDS_HELP_DIAGNOSTICDIALOG = 1;
    }
}

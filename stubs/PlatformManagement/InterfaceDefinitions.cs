// Stand-in for the maker's torneTec.InterfaceDefinitions.PlatformManagement (+ .Categorization, .Assignment, .Internal,
// .PlatformInterfaces), the Platform Manager host's interfaces (not served by any registry): only what CoreAdapter calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using torneTec.PlatformManagement.Automation;

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    // The host's feature manager handed to BasePlatform.Create.
    public interface IFeatureManager
    {
        object GetSTAInvoker();
        object GetFeature(string name);
        object GetPlatformObjectAccess();
        void DisplayHelpMessage(string helpFile, int helpId, IntPtr ownerHandle);
    }

    public interface IObjectFactory
    {
        T CreateFromQualifiedName<T>(string qualifiedName, bool throwOnError = false) where T : class;
    }

    public static class ObjectFactoryTypeNames
    {
        public const string DeviceListProviderSingleton = "torneTec.HostCoreServer.DeviceListProvider.IDeviceListProviderSingleton";
        public const string DownloadManagerFactory = "torneTec.HostCoreServer.DownloadManagement.IDownloadManagerFactory";
        public const string DownloadManagementMessageComparisonVisitor = "torneTec.HostCoreServer.DownloadManagement.IMessageTopologyComparer";
        public const string ServiceProvider = "torneTec.Common.ServiceProviderInterfaces.ISpServiceProvider";
        public const string FileDialogWrapper = "torneTec.Common.DSCFileDialogWrapper";
    }

    public static class PlatformManagementConstants
    {
        public const int s_PlatformManagement = 6;
        public const string s_ManagedByPlatform = "PlatformManagement";
        public const string s_FeatureProviderPropertyPages = "PropertyPagesProvider";
        public const string UpdateFirmwareProvider = "UpdateFirmwareProvider";

        public static string GetComponentName()
        {
            return "Platform Management";
        }
    }

    public interface IPlatformObjectManager
    {
        void DestroyPlatform(string platformName);
    }

    public interface IPlatformIconProvider
    {
        Image GetMenuIcon(int index);
    }

    // A node of a platform's tree, as the host shows it with its context menu.
    public interface IPlatformNode
    {
        string Name { get; }
        string Text { get; }
        int ActiveIcon { get; }
        int Overlay { get; }
        IEnumerable<IPlatformNode> Children { get; }
        IEnumerable<IPlatformMenuItem> MenuItems { get; }
    }

    public interface IPlatformMenuItem
    {
        string DisplayText { get; }
        bool Enabled { get; }
        IEnumerable<IPlatformMenuItem> SubItems { get; }
        object Invoke(object parameter);
    }

    public interface IPlatformTree
    {
        IPlatformNode Root { get; }
    }

    public interface IPlatformObject
    {
        bool Create(object featureManager, object configuration);
        bool PoActive { get; set; }
        string PoName { get; set; }
        string PoDisplayName { get; set; }
        string PoExperimentName { get; set; }
        object PoInternalInterfaces { get; }
        PlatformType ProvidedPlatformType { get; }
        object[] ProvideWizardPages(WizardPurpose purpose, int commandID);
        ErrorStates VerifyConfiguration();
    }

    public interface IPlaformObjectEvents
    {
        event EventHandler<PlatformDirtyEventArgs> OnPlatformDirty;
        event EventHandler<EventArgs> OnRecreate;
        event EventHandler<EventArgs> OnUpdate;
        event EventHandler<UpdatePlatformEventArgs> OnUpdateNode;
        event EventHandler<PlatformTreeEventArgs> OnCreatePlatformTree;
        event EventHandler<PlatformTreeEventArgs> OnRemovePlatformTree;
    }

    public interface IBasePlatform
    {
        void Connect();
        void Disconnect();
    }

    public interface IPlatformInformation
    {
        object GetPlatformInformation(PlatformInformation poInformation);
        bool HasPlatformInformation(PlatformInformation poInformation);
    }

    public interface IDevicePreferences
    {
        object GetDevicePreferencesDialog();
        string GetDeviceName();
        void CommitDevicePreferences();
        void CancelDevicePreferences();
    }

    public interface IPlatformTreeItem
    {
        object GetTreeItem(string selectedNode, out bool bReadonly);
        object GetConfigTreeItem(string selectedNode, out bool bReadonly);
        object GetTreeItemParent(object treeItem);
        void ConfigurationIsDirty(object sender, object arguments);
    }

    public interface IPlatformRegistrationInfo
    {
    }

    public interface IPlatformRegisterInfo : IPlatformRegistrationInfo
    {
        string Name { get; set; }
        string DisplayName { get; set; }
        string PlatformType { get; set; }
        string SerialNumber { get; set; }
        string BoardName { get; set; }
        string AliasName { get; set; }
        string IPAddress { get; set; }
        InterfaceConnectionType ConnectionType { get; set; }
    }

    // A node changed: either the node itself (with or without its children) or, by name, its text.
    public class UpdatePlatformEventArgs : EventArgs
    {
        public UpdatePlatformEventArgs(IPlatformNode node, bool updateChildren)
        {
            this.Node = node;
            this.UpdateChildren = updateChildren;
        }

        public UpdatePlatformEventArgs(string oldText, string nodeName)
        {
            this.OldText = oldText;
            this.NodeName = nodeName;
        }

        public IPlatformNode Node { get; }

        public bool UpdateChildren { get; }

        public string OldText { get; }

        public string NodeName { get; }
    }

    public class PlatformTreeEventArgs : EventArgs
    {
    }

    public class PlatformDirtyEventArgs : EventArgs
    {
    }

    public enum PlatformProperty
    {
        PlatformType,
        ConnectionType,
        ConnectionState,
        IpAddress,
        NickName,
        SerialNumber,
        ProductName
    }

    public enum PlatformStates
    {
        Connection
    }

    public enum PlatformInformation
    {
        InterfaceAdapterType,
        PlatformName,
        PlatformType,
        PlatformStateIcon,
        PlatformStateOverlay,
        IpAddress,
        SerialNumber,
        ProductName,
        CoreType,
        TreeIcon,
        TreeOverlayIcon
    }

    public enum WizardPurpose
    {
    }

    public enum ErrorStates
    {
        NoError
    }
}

namespace torneTec.InterfaceDefinitions.PlatformManagement.Categorization
{
    using System.Collections.Generic;

    // Orders the children of a platform tree node.
    public delegate IEnumerable<T> ChildNodesSort<T>(T parent, IEnumerable<T> children);
}

namespace torneTec.InterfaceDefinitions.PlatformManagement.Assignment
{
    using torneTec.PlatformManagement.Automation;

    public interface IAssignmentInfo
    {
        AssignmentMode Mode { get; }
        IPlatformRegisterInfo RegisterInfo { get; }
    }

    public interface IPlatformRegister
    {
        IPlatformRegisterInfo RegisterInfo { get; }
        IAssignmentInfo AssignmentInfo { get; }
        void Register(IPlatformRegisterInfo registerInfo);
    }
}

namespace torneTec.InterfaceDefinitions.PlatformManagement.Internal
{
    public interface IPropertyPagesProvider
    {
        string dialogTitle { get; set; }
        void ShowModalPropertyPages(object platform, string nodeName);
    }

    public interface IUpdateFirmwareProvider
    {
        void UpdateFirmware(object platform);
    }
}

namespace torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces
{
    using System;
    using System.Collections.Generic;

    [Flags]
    public enum LoadOption
    {
        ReuseAlreadyLoaded = 1,
        Restart = 2
    }

    public interface IRealTimeApplication
    {
        string Name { get; }
    }

    public interface IRealTimeApplications : IEnumerable<IRealTimeApplication>
    {
        int Count { get; }
    }

    public interface IControllableRealTimeApplication : IRealTimeApplication
    {
        ulong ID { get; }
        bool Start();
        bool Stop();
        bool Unload();
    }

    public interface IControllableRealTimeApplication2 : IControllableRealTimeApplication
    {
        IEnumerable<IRealTimeApplicationPart> ApplicationParts { get; }
        IRealTimeApplicationParts RealTimeApplicationParts { get; }
    }

    public interface IRealTimeApplicationPart
    {
        ulong ID { get; }
        string Name { get; }
    }

    public interface IRealTimeApplicationParts : IEnumerable<IRealTimeApplicationPart>
    {
        int Count { get; }
    }

    public interface IRTApplicationSupportingPlatform
    {
        IRealTimeApplication LoadRTApplication(string applicationFullPath, LoadOption options);
        IRealTimeApplications RTApplications { get; }
    }

    public interface IDeviceHandleSupportingPlatform
    {
        IntPtr DeviceHandle { get; }
    }
}

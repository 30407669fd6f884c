using System;
using System.Collections.Generic;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.Common.MessageHandler.MessageWrapper;
using torneTec.HostCoreServer.DeviceListProvider;
using torneTec.HostCoreServer.DownloadManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.Foundation.PlatformNodes;

namespace torneTec.PlatformManagement.CoreAdapter
{
    /// <summary>
    /// Node of the device tree: a core hardware item or a real-time application with its module type, icons,
    /// diagnosis state and context menu, as the adapter configuration and the platform define them
    /// </summary>
    internal class CoreAdapterDeviceNode : CoreAdapterBasicNode, IPlatformNode
    {
        /// <summary>
        /// Module type given to items the adapter configuration does not know
        /// </summary>
        private const string DefaultType = "Default";

        /// <summary>
        /// Message wrapper that reports errors of the RapidPro nodes
        /// </summary>
        private readonly MessageWrapper messageWrapper;

        /// <summary>
        /// Initializes a new node of a core hardware item; <see cref="Create"/> completes it.
        /// </summary>
        /// <param name="item">the core hardware item</param>
        /// <param name="name">unique name of the node</param>
        /// <param name="text">text shown for the node</param>
        /// <param name="parent">parent node</param>
        /// <param name="id">id of the node</param>
        /// <param name="slot">slot of the item, -1 if none (the slot text comes with the item)</param>
        public CoreAdapterDeviceNode(IHardwareItem item, string name, string text, CoreAdapterDeviceNode parent, int id, int slot)
            : this(name, text, parent, id)
        {
            // Only the item is set here. The type, icons, menu and diagnosis flags stay at their
            // defaults until Create runs.
            this.CoreTreeItem = item;
        }

        /// <summary>
        /// Initializes a new node of a real-time application; <see cref="Create"/> completes it.
        /// </summary>
        /// <param name="application">the real-time application</param>
        /// <param name="name">unique name of the node</param>
        /// <param name="text">text shown for the node</param>
        /// <param name="parent">parent node</param>
        /// <param name="id">id of the node</param>
        /// <param name="slot">slot of the item, -1 if none</param>
        public CoreAdapterDeviceNode(IApplication application, string name, string text, CoreAdapterDeviceNode parent, int id, int slot)
            : this(name, text, parent, id)
        {
            this.ApplicationItem = application;
        }

        /// <summary>
        /// Initializes a new, complete node of a RapidPro hardware item: type, icons, expansion, default command and
        /// diagnosis flags come from the adapter configuration and the item.
        /// </summary>
        /// <param name="item">the core hardware item, null for the root</param>
        /// <param name="name">name of the node; the device (rack) node is named Device_deviceId_id</param>
        /// <param name="text">text shown for the node</param>
        /// <param name="parent">parent node</param>
        /// <param name="id">id of the node</param>
        /// <param name="icon">icon of the node, -1 for the icon of its module type</param>
        /// <param name="xmlParser">parser of the adapter configuration</param>
        /// <param name="deviceId">id of the device</param>
        /// <param name="messageWrapper">message wrapper reporting errors</param>
        internal CoreAdapterDeviceNode(IHardwareItem item, string name, string text, CoreAdapterDeviceNode parent, int id, int icon,
            CoreAdapterXML xmlParser, int deviceId, MessageWrapper messageWrapper)
            : this(name, text, parent, id)
        {
            this.CoreTreeItem = item;
            this.messageWrapper = messageWrapper;
            // With a parser, the type comes from the configuration's lookup of the item's core
            // type. The root has no item and passes an empty key. Without a parser, the type is
            // the default.
            this.Type = xmlParser != null ? xmlParser.GetTypeByCoreNodeType(item != null ? item.Type : string.Empty) : DefaultType;
            // The device (rack) node is renamed so it can be found by device and id. For deviceId
            // 3 and id 7 the name becomes "Device_3_7". UniqueName keeps the name given.
            if (this.Type == "Device")
            {
                this.Name = string.Concat("Device_", deviceId.ToString(), "_", id.ToString());
            }

            // This must follow the type lookup, because the icons, expansion and default command
            // are read by type.
            this.ReadConfiguration(xmlParser);
            // An explicit icon overrides the type's icon. This only works after ReadConfiguration,
            // which would otherwise overwrite it.
            if (icon != -1)
            {
                this.Icon = icon;
            }

            // ActiveIcon copies the final icon, so it includes any override.
            this.ActiveIcon = this.Icon;
            // This runs after messageWrapper is set, so read errors are reported.
            this.ReadDiagnosisInfo();
        }

        /// <summary>
        /// Initializes a new node without an item
        /// </summary>
        /// <param name="name">unique name of the node</param>
        /// <param name="text">text shown for the node</param>
        /// <param name="parent">parent node</param>
        /// <param name="id">id of the node</param>
        internal CoreAdapterDeviceNode(string name, string text, CoreAdapterDeviceNode parent, int id)
        {
            this.Name = name;
            // UniqueName is fixed here. Later renames (the device naming above, SetNodeName)
            // change only Name.
            this.UniqueName = name;
            this.Text = text;
            this.Parent = parent;
            this.Id = id;
            this.Type = DefaultType;
            // Overlay -1 and DefaultMethodCmdID -1 mean "none" until the configuration sets them.
            this.Overlay = -1;
            this.DefaultMethodCmdID = -1;
            this.FirmwareOK = true;
            // Every constructor chains here, so Children and MenuItems are never null. The child
            // diagnosis flags and the tree searches rely on this.
            this.Children = new List<CoreAdapterDeviceNode>();
            this.MenuItems = new List<PlatformMenuItem<PlatformManagerCoreAdapterContextMenuNode>>();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the unique name of the node, the name the host passes back
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the name the node was created with: for an I/O board its unique I/O platform name
        /// </summary>
        public string UniqueName { get; private set; }

        /// <summary>
        /// Gets the module type of the node (from the adapter configuration)
        /// </summary>
        public string Type { get; private set; }

        /// <summary>
        /// Gets or sets the parent node
        /// </summary>
        public CoreAdapterDeviceNode Parent { get; set; }

        /// <summary>
        /// Gets the child nodes
        /// </summary>
        public List<CoreAdapterDeviceNode> Children { get; private set; }

        /// <summary>
        /// Gets the core hardware item of the node, null for an application
        /// </summary>
        public IHardwareItem CoreTreeItem { get; private set; }

        /// <summary>
        /// Gets the real-time application of the node, null for a hardware item
        /// </summary>
        public IApplication ApplicationItem { get; private set; }

        /// <summary>
        /// Gets the core object of the node: its hardware item or application
        /// </summary>
        public object CoreObject
        {
            // The cast gives both operands of ?? a common type. The hardware item is returned when
            // set, otherwise the application, or null.
            get { return (object)this.CoreTreeItem ?? this.ApplicationItem; }
        }

        /// <summary>
        /// Gets or sets the icon of the module type
        /// </summary>
        public int Icon { get; set; }

        /// <summary>
        /// Gets or sets the icon shown for the node
        /// </summary>
        public int ActiveIcon { get; set; }

        /// <summary>
        /// Gets or sets the alternative icon (shutdown module, loaded application)
        /// </summary>
        public int AlternativeIconA { get; set; }

        /// <summary>
        /// Gets or sets the state overlay, -1 for none
        /// </summary>
        public int Overlay { get; set; }

        /// <summary>
        /// Gets or sets the diagnosis status of the node's own module
        /// </summary>
        public DiagnosticStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the diagnosis status caused by other modules
        /// </summary>
        public DiagnosticStatus StatusForeign { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the firmware is up to date
        /// </summary>
        public bool FirmwareOK { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the node is shown expanded
        /// </summary>
        public bool IsExpanded { get; set; }

        /// <summary>
        /// Gets or sets the command id of the default menu command, -1 for none
        /// </summary>
        public int DefaultMethodCmdID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the module supports diagnosis
        /// </summary>
        public bool HasDiagnosis { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the module supports priority 2 diagnosis
        /// </summary>
        public bool HasPrio2Diagnosis { get; set; }

        /// <summary>
        /// Gets a value indicating whether a module below the node supports diagnosis
        /// </summary>
        public bool ChildHasDiagnosis
        {
            // This walks the whole subtree on every read and is false for a node without children.
            get { return this.Children.Exists(child => child.HasDiagnosis || child.ChildHasDiagnosis); }
        }

        /// <summary>
        /// Gets a value indicating whether a module below the node supports priority 2 diagnosis
        /// </summary>
        public bool ChildHasPrio2Diagnosis
        {
            get { return this.Children.Exists(child => child.HasPrio2Diagnosis || child.ChildHasPrio2Diagnosis); }
        }

        /// <summary>
        /// Gets the context menu of the node, one item per menu node of its module type
        /// </summary>
        public List<PlatformMenuItem<PlatformManagerCoreAdapterContextMenuNode>> MenuItems { get; private set; }

        /// <summary>
        /// Gets the child nodes, as the host shows them
        /// </summary>
        IEnumerable<IPlatformNode> IPlatformNode.Children
        {
            // This returns the live list rather than a copy, so later AddChild calls show through
            // it.
            get { return this.Children; }
        }

        /// <summary>
        /// Gets the context menu, as the host shows it
        /// </summary>
        IEnumerable<IPlatformMenuItem> IPlatformNode.MenuItems
        {
            get { return this.MenuItems; }
        }

        #endregion Properties

        /// <summary>
        /// Completes the node: asks the platform and its configuration for the type, name, icons, expansion, default
        /// command, diagnosis flags and context menu of the node.
        /// </summary>
        /// <param name="platform">the platform of the node</param>
        public void Create(CoreAdapterBase platform)
        {
            CoreAdapterXML xmlParser = platform.XmlParser;
            string typeString = platform.GetNodeType(this);
            // An application node for which the platform gives no type falls back to the
            // "Application" lookup key.
            if (string.IsNullOrEmpty(typeString) && this.ApplicationItem != null)
            {
                typeString = "Application";
            }

            // A null type string becomes empty, so the lookup never receives null.
            this.Type = xmlParser != null ? xmlParser.GetTypeByCoreNodeType(typeString ?? string.Empty) : DefaultType;
            // The platform's naming and type-id calls take the type just resolved, so they must
            // follow the lookup.
            platform.SetNodeName(this, this.Type);
            platform.SetNodeTypeId(this, typeString, this.Type);
            this.ReadConfiguration(xmlParser);
            // The platform may supply the diagnosis flags itself. Only when it reports false are
            // they read from the item.
            if (!platform.SetDiagnosesInfo(this))
            {
                this.ReadDiagnosisInfo();
            }

            // When the platform does not set the active icon, the type's icon read just above is
            // used.
            if (!platform.SetActiveIcon(this, this.Type))
            {
                this.ActiveIcon = this.Icon;
            }

            // Create may run again on the same node, and clearing keeps the menu from collecting
            // duplicate items.
            this.MenuItems.Clear();
            // A menu is built only when the configuration document is loaded.
            if (xmlParser != null && xmlParser.Doc != null)
            {
                CoreAdapterContextMenuTree menuTree = platform.GetContextMenuTreeFromNode(this);
                if (menuTree != null)
                {
                    this.AddMenuItems(platform, menuTree.Root, this.MenuItems);
                }
            }
        }

        /// <summary>
        /// Adds a child node
        /// </summary>
        /// <param name="child">node to add</param>
        public void AddChild(CoreAdapterDeviceNode child)
        {
            // Only Parent is set. The child is not removed from the Children of any former parent.
            child.Parent = this;
            this.Children.Add(child);
        }

        /// <summary>
        /// Reads the icons, the expansion state and the default command of the module type
        /// </summary>
        /// <param name="xmlParser">parser of the adapter configuration</param>
        private void ReadConfiguration(CoreAdapterXML xmlParser)
        {
            if (xmlParser != null)
            {
                int[] icons = xmlParser.GetIconsByType(this.Type);
                // The configuration must return at least two icons per type, or the index throws.
                this.Icon = icons[0];
                this.AlternativeIconA = icons[1];
                this.IsExpanded = xmlParser.GetExpansionStateByType(this.Type);
                this.DefaultMethodCmdID = xmlParser.GetDefaultMethodByType(this.Type);
            }
        }

        /// <summary>
        /// Reads the diagnosis flags from the item
        /// </summary>
        private void ReadDiagnosisInfo()
        {
            // This is null when there is no item or the item has no diagnosis. The flags then keep
            // their values (false unless set earlier).
            IHWDiagnosis diagnosis = this.CoreTreeItem as IHWDiagnosis;
            try
            {
                if (diagnosis != null && diagnosis.DiagnosisInfo != null)
                {
                    this.HasDiagnosis = diagnosis.DiagnosisInfo.DiagnosePossible;
                    // Priority 2 diagnosis counts only when diagnosis itself is possible.
                    this.HasPrio2Diagnosis = this.HasDiagnosis && diagnosis.DiagnosisInfo.Prio2Possible;
                }
            }
            catch (SystemException ex)
            {
                // Nodes built without a message wrapper drop the error silently.
                if (this.messageWrapper != null)
                {
                    this.messageWrapper.Submit(new Messages.Error_Internal_Exception(ex.Message));
                }
            }
        }

        /// <summary>
        /// Adds one menu item per child of the menu node, with the functors the platform sets, recursively
        /// </summary>
        /// <param name="platform">the platform of the node</param>
        /// <param name="menuNode">menu node whose children are added</param>
        /// <param name="items">list receiving the menu items</param>
        private void AddMenuItems(CoreAdapterBase platform, PlatformManagerCoreAdapterContextMenuNode menuNode,
            List<PlatformMenuItem<PlatformManagerCoreAdapterContextMenuNode>> items)
        {
            // The menu node itself is not added, only its children. Leaves end up with empty
            // SubItems.
            foreach (PlatformManagerCoreAdapterContextMenuNode child in menuNode.Children)
            {
                PlatformMenuItem<PlatformManagerCoreAdapterContextMenuNode> item = new PlatformMenuItem<PlatformManagerCoreAdapterContextMenuNode>(child);
                // Functors are set before recursing, and the item is added only after its
                // sub-items are filled.
                platform.SetContextMenuItemFunctors(this, item, child);
                this.AddMenuItems(platform, child, item.SubItems);
                items.Add(item);
            }
        }
    }
}

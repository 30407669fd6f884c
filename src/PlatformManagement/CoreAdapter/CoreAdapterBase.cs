using System;
using System.Resources;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using torneTec.HostCoreServer.DeviceListProvider;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.Categorization;
using torneTec.PlatformManagement.Foundation.PlatformNodes;
using torneTec.PlatformManagement.PlatformObjects;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformManagement.CoreAdapter.Resources;

namespace torneTec.PlatformManagement.CoreAdapter
{
    /// <summary>
    /// Base class for a PlatformObject testcell device
    /// </summary>
    public abstract class CoreAdapterBase : BasePlatform,
                                            IDevicePreferences,
                                            IPlatformTreeItem,
                                            IPlaformObjectEvents,
                                            IBasePlatform,
                                            IPlatformInformation

    {
        /// <summary>
        /// HResult indicating that the object has been disconnected from its clients
        /// </summary>
        private const int RPC_E_DISCONNECTED = unchecked((int)0x80010108);

        #region Static Members

        /// <summary>
        /// The <see cref="IPlatformIconProvider"/> responsible for providing all
        /// Icons of all PlatformObjects.
        /// </summary>
        protected static IPlatformIconProvider g_iconProvider = null;

        /// <summary>
        /// Instance of the XMLParser
        /// </summary>
        internal static CoreAdapterXML g_XmlParser;

        #endregion

        /// <summary>
        /// Device name
        /// </summary>
        protected string m_PlatformObjectName;

        /// <summary>
        /// ID of the device
        /// </summary>
        protected int m_DeviceID;

        /// <summary>
        /// Device tree containing the device and its children
        /// </summary>
        protected CoreAdapterDeviceTree m_DeviceTree;

        /// <summary>
        /// Caches the object factory.
        /// </summary>
        protected IObjectFactory m_ObjFactory;

        /// <summary>
        /// Null until Create succeeds with a loaded XML document; GetContextMenuTreeFromNode needs
        /// it to be set.
        /// </summary>
        private List<CoreAdapterContextMenuTree> m_ContextTrees;

        /// <summary>
        /// Holds the STAInvoker object of the platform manager
        /// </summary>
        private torneTec.Common.Automation.STAInvoker staInvoker = null;

        /// <summary>
        /// Indicates whether the platform tree has to be refreshed
        /// </summary>
        protected bool recreate = true;

        /// <summary>
        /// object for the lock of the platform
        /// </summary>
        protected readonly Object lockObject = new Object();

        /// <summary>
        /// Constructor of CoreAdapter
        /// </summary>
        /// <param name="platformName">Device name</param>
        /// <param name="ID">Device ID</param>
        public CoreAdapterBase(string platformName, int ID)
        {
            m_PlatformObjectName = platformName;
            m_DeviceID = ID;
            // The tree receives this object while a derived constructor has not run yet, so it
            // must not rely on derived state here.
            m_DeviceTree = new CoreAdapterDeviceTree(this);
        }

        /// <summary>
        /// Gets the submodule number
        /// </summary>
        /// <returns></returns>
        protected override int GetSubModuleNumber()
        {
            // int.Parse throws FormatException if the resource text is not an integer.
            return int.Parse(Contents.SUB_MODUL_NUMBER);
        }

        /// <summary>
        /// Creates an instance of the PlatformObject
        /// </summary>
        /// <param name="featureManager"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        public override bool Create(Object featureManager, object configuration)
        {
            // The rest runs only when the base Create succeeds; after a failed Create STAInvoker
            // stays null.
            bool bRet = base.Create(featureManager, configuration);

            if (bRet)
            {
                // The "as" cast leaves staInvoker null if the feature manager supplies another
                // type.
                staInvoker = base.FeatureManager.GetSTAInvoker() as torneTec.Common.Automation.STAInvoker;

                // The parser is static and shared by all adapters; the first Create builds it and
                // later ones reuse it.
                if (g_XmlParser == null)
                {
                    g_XmlParser = new CoreAdapterXML(Contents.PlatformManagementCoreAdapter);
                }

                if (g_XmlParser.Doc != null)
                {
                    // Every instance builds its own context trees from the shared parser.
                    m_ContextTrees = CoreAdapterContextMenuTree.InitContextTrees(g_XmlParser);
                }
                                
                // Shared by all instances; if the lookup yields null, the next Create tries again.
                if (g_iconProvider == null)
                {
                    g_iconProvider = base.FeatureManager.GetFeature("PlatformIcons") as IPlatformIconProvider;
                }

                // Null when the feature manager does not implement IObjectFactory.
                m_ObjFactory = this.FeatureManager as IObjectFactory;
            }

            return bRet;
        }

        /// <summary>
        /// Provides a custom dialog containing device specific preferences.
        /// </summary>
        /// <returns>A valid dialog or null.</returns>
        public virtual object GetDevicePreferencesDialog()
        {
            return null;
        }

        /// <summary>
        /// Device ID
        /// </summary>
        public int DeviceID
        {
            get { return m_DeviceID; }
        }

        /// <summary>
        /// Gets a xml parser
        /// </summary>
        internal CoreAdapterXML XmlParser
        {
            get { return g_XmlParser; }
        }

        /// <summary>
        /// Exposes the IPlatformIconProvider interface.
        /// </summary>
        public IPlatformIconProvider IconProvider
        {
            get
            {
                return g_iconProvider;
            }
        }

        /// <summary>
        /// Checks if the PlatformObject is not disposed and is a
        /// valid COM PlatformObject
        /// </summary>
        public void CheckCOMPlatformObjectValid()
        {
            if (this.Disposed)
            {
                // The HRESULT RPC_E_DISCONNECTED makes COM clients see a disconnected-object error
                // instead of a generic failure.
                throw new System.Runtime.InteropServices.COMException(Contents.IDS_INVALID_OBJECT, RPC_E_DISCONNECTED);
            }
        }

        /// <summary>
        /// Gets the STAInvoker object of the platform manager.
        /// </summary>
        public torneTec.Common.Automation.STAInvoker STAInvoker
        {
            // Null until a successful Create.
            get { return this.staInvoker; }
        }

        /// <summary>
        /// Sets the node name
        /// </summary>
        /// <param name="node"> The node</param>
        /// <param name="typeString">type string of the node</param>
        internal virtual bool SetNodeName(CoreAdapterDeviceNode node, string typeString)
        {
            // The base implementation handles nothing and returns false; derived adapters override
            // it for their node types.
            return false;
        }

        /// <summary>
        /// Sets the node typeid
        /// </summary>
        /// <param name="node">The node</param>
        /// <param name="typeString">typeString of the node</param>
        /// <param name="normalizedName">normalized name of the node</param>
        internal virtual bool SetNodeTypeId(CoreAdapterDeviceNode node, string typeString, string normalizedName)
        {
            return false;
        }

        /// <summary>
        /// Sets the diagnostic info
        /// </summary>
        /// <param name="node">The node</param>
        internal virtual bool SetDiagnosesInfo(CoreAdapterDeviceNode node)
        {
            return false;
        }

        /// <summary>
        /// Gets the node type
        /// </summary>
        /// <param name="node">node to determin the type</param>
        internal abstract string GetNodeType(CoreAdapterDeviceNode node);

        /// <summary>
        /// Sets the active icon the node type
        /// </summary>
        /// <param name="node">node to set icon</param>
        /// <param name="typeString">typestream of the node (used to get
        /// the right icon type)</param>
        internal virtual bool SetActiveIcon(CoreAdapterDeviceNode node, string typeString)
        {
            return false;
        }

        /// <summary>
        /// Gets the According context menu tree from the node
        /// </summary>
        /// <param name="node">node to get the according context menu tree</param>
        internal virtual CoreAdapterContextMenuTree GetContextMenuTreeFromNode(CoreAdapterDeviceNode node)
        {
            int pos = 0;
            // Linear search by ModuleType; with duplicate module types the first tree wins.
            while (pos < m_ContextTrees.Count && !m_ContextTrees[pos].ModuleType.Equals(node.Type))
            {
                pos++;
            }

            // pos equal to Count means no tree matched, and null is returned.
            if (pos < m_ContextTrees.Count && m_ContextTrees[pos].ModuleType.Equals(node.Type))
            {
                return m_ContextTrees[pos];
            }

            return null;
        }

        /// <summary>
        /// Sets the menu item functor according to the item type
        /// <param name="node">The node, which's context menu the item belongs to</param>
        /// <param name="item">The menu item</param>
        /// <param name="menuNode">The menu node</param>
        /// </summary>
        internal abstract void SetContextMenuItemFunctors(CoreAdapterDeviceNode node,
                                                          PlatformMenuItem<PlatformManagerCoreAdapterContextMenuNode>
                                                              item, PlatformManagerCoreAdapterContextMenuNode menuNode);

        /// <summary>
        /// Returns the system root
        /// </summary>
        public abstract Object SystemRoot { get; }

        /// <summary>
        /// The device tree of the device
        /// </summary>
        internal CoreAdapterDeviceTree DeviceTree
        {
            get { return m_DeviceTree; }
        }

        /// <summary>
        /// Provides an inner representation of the given node.
        /// </summary>
        /// <param name="selectedNode">platform object node</param>
        /// <param name="bReadonly">determines if the node is read only</param>
        public virtual Object GetConfigTreeItem(string selectedNode, out bool bReadonly)
        {
            // The base offers no config item and reports it as writable.
            bReadonly = false;
            return null;
        }

        /// <summary>
        /// Provides an inner representation of the given node.
        /// </summary>
        /// <param name="selectedNode">platform manager node</param>
        /// <param name="bReadonly">determines if the node is read only</param>
        public virtual Object GetTreeItem(string selectedNode, out bool bReadonly)
        {
            bReadonly = false;

            // The name is searched from the root; an unknown name gives null.
            CoreAdapterDeviceNode node = m_DeviceTree.SearchNode(selectedNode, m_DeviceTree.Root);
            if (node != null)
            {
                return node.CoreObject;
            }

            return null;
        }

        /// <summary>
        /// Callback that informs the PlatformObject of that its configuration has been changed.
        /// </summary>
        /// <param name="sender">Informs the PlatformObject about the sender.</param>
        /// <param name="arguments"> An optional parameter, depending on the sender.
        /// For example when passing ProjectSaveCmd, this param contains the name of the
        /// project file</param>
        public virtual void ConfigurationIsDirty(Object sender, Object arguments)
        {

        }

        /// <summary>
        /// Gets the parent of the given node
        /// </summary>
        /// <param name="TreeItem">node to get the parent of</param>
        /// <returns></returns>
        public Object GetTreeItemParent(Object TreeItem)
        {
            Object result = null;

            IHardwareItem child = TreeItem as IHardwareItem;

            // Items that are not IHardwareItem, including null, have no parent.
            if (child != null)
            {
                result = child.Parent;
            }

            return result;
        }

        #region Properties (PlatformObject)

        /// <summary>
        /// Gets or sets the name of the PlatformObject.
        /// </summary>
        public override string PoName
        {
            get { return m_PlatformObjectName; }
            set { m_PlatformObjectName = value; }
        }

        /// <summary>
        /// Gets or sets the display name of the PlatformObject.
        /// </summary>
        public override string PoDisplayName
        {
            // The display name always comes from GetDeviceName; the setter discards the value.
            get { return GetDeviceName(); }
            set
            {
            }
        }

        /// <summary>
        /// Gets or sets the experiment name of the PlatformObject.
        /// </summary>
        public override string PoExperimentName
        {
            // The experiment name always equals PoName; the setter discards the value.
            get { return PoName; }
            set
            {
            }
        }

        /// <summary>
        /// Returns the InternalInterface of a PlatformObject.
        /// </summary>
        public override Object PoInternalInterfaces
        {
            get { return this; }
        }

        /// <summary>
        /// Details PlatformObject to provide wizard pages.
        /// </summary>
        /// <param name="purpose">the mode (create, change, ...) in which the PO shall be
        /// Passed to the PlatformObject in order to provide proper content.</param>
        /// <param name="commandID">specifies the menu item from which the wizard was started,
        /// Main point of interest is the discrimination between
        /// 'global' and 'local' properties.
        /// In case of a global wizard it is not guaranteed that
        /// the wizard is called at page selection changed events
        /// (If at all the wizard will be closed OK or cancel after an OK).
        /// This depends on the observers, being not in the scope of the wizard implementor.
        /// Between OnShow and OnHeide events the implementor of a wizard has to be aware of any change to any PO's internal structure,
        /// named wizards shall not be deleted or be left invalid during these times</param>
        /// <returns>A list of wizard pages in the order to be shown.
        /// In case of a program failure the implementer should return null
        /// instead of a partial wizard</returns>
        public override Object[] ProvideWizardPages(WizardPurpose purpose, int commandID)
        {
            // The adapter itself is the only page, whatever the purpose or command.
            Object[] wizardPages = { this };
            return wizardPages;
        }

        /// <summary>
        /// Sorts the child nodes of the device
        /// </summary>
        public override ChildNodesSort<IPlatformNode> ChildNodesSorter
        {
            get
            {
                return (IPlatformNode parent, IEnumerable<IPlatformNode> children) =>
                {
                    // Children are returned in the order given; no sorting takes place.
                    return children;
                };
            }
        }

        /// <summary>
        /// Gets the platform tree of the device.
        /// </summary>
        public override IPlatformTree PlatformTree
        {
            get { return m_DeviceTree; }
        }

        /// <summary>
        /// <para> Checks if the CoreAdapter has been newly generated or not. </para>
        /// <para> If the CoreAdapter has been newly generated, then the PlatformTreeView gets refreshed. </para>
        /// <para> If the CoreAdapter has not been newly generated, then the PlatformTreeView does not get refreshed. </para>
        /// </summary>
        /// <returns>Whether the PlatformTree needs refreshing</returns>
        public override bool RefreshPlatformTree()
        {
            if (recreate == true)
            {
                // Cleared before returning, so only the first call after recreate is set reports
                // true; later calls report false until recreate is set again.
                recreate = false;
                return true;
            }

            return false;
        }

        #endregion

        #region Methods (IPlatformObject)

        /// <summary>
        /// Connects the device
        /// </summary>
        public void Connect()
        {
        }

        /// <summary>
        /// Disconnects the device
        /// </summary>
        public void Disconnect()
        {
        }

        /// <summary>
        /// Gets the corresponding device object to a given name and type.<para/>
        /// Note, that all <paramref name="name"/> equal names or types must be handled equally as a there must be no more than a single platform object instance.<para/>
        /// Here i.e. you have to return the same COM object for equal names.
        /// </summary>
        public object GetPlatformObjectByName(string name, string type)
        {
            // Name and type are ignored; every call returns this instance, which keeps a single
            // object per name.
            return this;
        }

        /// <summary>
        /// Gets an object representing a property of the platform. The property
        /// is specified by the parameter <paramref name="state"/>. Each property
        /// must be available in the string or numeric format. The string format
        /// is retrieved when the <paramref name="state"/> equals
        /// <see cref="PlatformStates.String"/>, otherwise the numeric format is
        /// retrieved. The caller, which sends the request to retrieve the property
        /// and not the PlatformObject itself, is responsible to know the requested
        /// format.
        /// </summary>
        /// <remarks>In order to not break the COM communication no exception must be
        /// thrown from within this method to its caller.</remarks>
        /// <param name="state">determines which property of the platform has to be returned</param>
        /// <returns>the value of the property specified by the parameter state. If the
        /// platform does not support a property which might be queried, null must be
        /// returned.</returns>
        public object GetPlatformState(PlatformStates state)
        {
            switch (state)
            {
                case PlatformStates.Connection:
                    // Connection is always reported as Disconnected; every other state is null,
                    // which the contract allows for unsupported states.
                    return ConnectionState.Disconnected;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Handles the device ressources
        /// </summary>
        /// <param name="manageResources"></param>
        public void HandleRessources(bool manageResources)
        {
            
        }

        /// <summary>
        /// Gets the capabilities of the platform.<para/>
        /// </summary>
        public Capabilities PoCapabilities
        {
            get
            {
                // This adapter declares no capabilities.
                return Capabilities.None;
            }
        }//PoCapabilities

        /// <summary>
        /// Queries platform object interfaces for the given object ID, returning null if no such interface exists.<para/>
        /// This is a HCO intern method and calls the abstract InternalQueryInterfaceSupport in order for the HCO objects,
        /// to use a similar interface as the existing used by DSFramework QueryInterface method for providing centralized RTTI informations.<para/>
        /// </summary>
        /// <param name="GUID">A <see cref="System.Guid"/> for calls from c++, that can be converted to an COM iid
        /// or a HTypeHandle for calls from .net languages.</param>
        /// <param name="result">the result of the interface query
        /// e.g. interface pointer or a bool value.</param>
        /// <returns>Returns true, when the GUID (or the equvivalent COM iid / HTypeHandle) is a supported interface
        /// and false, when given interface is not supported.</returns>
        public bool QueryInterfaceSupport(System.Guid GUID, out object result)
        {
            // No interface is supported, so result is always null.
            result = null;
            return false;
        }//QueryInterfaceSupport

        /// <summary>
        /// Sets a device property, which may besupported or not by the device.
        /// The device itself shall take of ressources, if the device isn't connected.
        /// </summary>
        /// <param name="state">determines which property of the platform has to be
        ///     set with the parameter <paramref name="stateValue"/></param>
        /// <param name="stateValue">specifies the new value of the property</param>
        public void SetPlatformState(PlatformStates state, object stateValue)
        {

        }

        #endregion

        #region Methods (BasePlatform)

        /// <summary>
        /// Removes the property of the device based on its property type.
        /// </summary>
        /// <param name="propertyType">this parameter specifies which property of the device
        /// shall be removed by the platform manager,
        /// for detailed information see the <see cref="PlatformProperty"/></param>
        /// <returns>determines whether the call was successfull or not</returns>
        public override bool RemoveProperty(PlatformProperty propertyType)
        {
            // Property changes are not supported; this always returns false.
            return false;
        }

        /// <summary>
        /// Sets the property of the device based on its property type.
        /// </summary>
        /// <param name="propertyType">this parameter specifies which property of a device
        /// shall be altered by the platform manager,
        /// for detailed information, see the <see cref="PlatformProperty"/></param>
        /// <param name="property">this parameter specifies the new value</param>
        /// <returns>determines, whether the call was successfull or not</returns>
        public override bool SetProperty(PlatformProperty propertyType, object property)
        {
            return false;
        }

        /// <summary>
        /// Adds the property to the device
        /// </summary>
        /// <param name="propertyType">this parameter specifies which property of a device
        /// shall be added by the platform manager,
        /// for detailed information, see the <see cref="PlatformProperty"/></param>
        /// <param name="property">this parameter specifies the new value</param>
        /// <returns>determines whether the call was successfull or not</returns>
        public override bool AddProperty(PlatformProperty propertyType, object property)
        {
            return false;
        }

        /// <summary>
        /// Gets the platform information for the given platform object property
        /// which are used for the view of the device
        /// </summary>
        /// <param name="poInformation">requested property</param>
        /// <returns>object with requested information </returns>
        public virtual object GetPlatformInformation(PlatformInformation poInformation)
        {
            object result;
            CoreAdapterDeviceNode node;
            switch (poInformation)
            {
                    #region PlatformInformation
                    // see BasePlatform.cs
                case PlatformInformation.InterfaceAdapterType:
                    // The interface adapter type is always Detached.
                    result = InterfaceConnectionType.Detached;
                    break;
                case PlatformInformation.PlatformName:
                    result = PoName;
                    break;
                case PlatformInformation.PlatformType:
                    result = this.ProvidedPlatformType;
                    break;
                    #endregion
                case PlatformInformation.PlatformStateOverlay:
                    // Both state values come from the node named "Device"; the resource offset is
                    // added to its Overlay, so an overlay of 2 with an offset of 10 gives 12.
                    node = m_DeviceTree.SearchNode("Device", m_DeviceTree.Root);
                    if (node != null)
                    {
                        // int.Parse throws FormatException if the offset resource is not an
                        // integer.
                        result = node.Overlay + int.Parse(Contents.State_Icons_Offset);
                    }
                    else
                    {
                        // Without a Device node the overlay is -1.
                        result = -1;
                    }
                    break;
                case PlatformInformation.PlatformStateIcon:
                    node = m_DeviceTree.SearchNode("Device", m_DeviceTree.Root);
                    if (node != null)
                    {
                        // Same scheme as the overlay, using the icon offset resource.
                        result = node.ActiveIcon + int.Parse(Contents.Icons_Offset);
                    }
                    else
                    {
                        result = 31;
                    }
                    break;
                default:
                    result = null;
                    break;
            };
            return result;
        }

        /// <summary>
        /// Determines, wether the device is able to give a requested information
        /// </summary>
        /// <param name="poInformation">requested property</param>
        /// <returns>determines, whether information is available</returns>
        public virtual bool HasPlatformInformation(PlatformInformation poInformation)
        {
            // This list must match the cases for which GetPlatformInformation returns a value; a
            // case added to one needs adding to the other.
            switch (poInformation)
            {
                    // see BasePlatform.cs
                case PlatformInformation.InterfaceAdapterType:
                case PlatformInformation.PlatformName:
                case PlatformInformation.PlatformType:
                case PlatformInformation.PlatformStateIcon:
                case PlatformInformation.PlatformStateOverlay:
                    return true;
                default:
                    return false;
            };
        }

        /// <summary>
        /// No serialization method needed
        /// </summary>
        /// <param name="stream"></param>
        public override bool Serialize(object stream)
        {
            // Nothing is persisted; this always returns false.
            return false;
        }

        /// <summary>
        /// No deserialization method needed
        /// </summary>
        /// <param name="stream"></param>
        public override bool Deserialize(object stream)
        {
            return false;
        }

        /// <summary>
        /// Returns the platform name
        /// </summary>
        public override string PlatformName
        {
            get
            {
                return PoName;
            }
        }

        /// <summary>
        /// Returns the platform registration info
        /// </summary>
        public override IPlatformRegistrationInfo RegistrationInfo
        {
            get
            {
                // The adapter supplies no registration info.
                return null;
            }
        }

        /// <summary>
        /// Returns the platform type
        /// </summary>
        public override PlatformType PlatformType
        {
            get { return this.ProvidedPlatformType; }
        }

        #endregion
        /// <summary>
        /// The Dispose method, gets called after unRegister Method.
        /// May required for internal cleanup if finalizers are used, destroy
        /// single objects here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Makes Dispose safe to call more than once once the base has set Disposed.
            if (this.Disposed)
            {
                return;
            }

            // The device tree is disposed only on an explicit Dispose, never from a finalizer,
            // where other managed objects must not be touched.
            if (disposing)
            {
                if (m_DeviceTree != null)
                {
                    m_DeviceTree.Dispose();
                    // DeviceTree and PlatformTree return null from here on.
                    m_DeviceTree = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets the name of the device
        /// </summary>
        /// <returns>name of the device</returns>
        public abstract string GetDeviceName();

        /// <summary>
        /// Cancels any change applied to the device after last commit.
        /// </summary>
        public abstract void CancelDevicePreferences();

        /// <summary>
        /// Commits any change applied to the device after last commit.
        /// </summary>
        public abstract void CommitDevicePreferences();
    }

}

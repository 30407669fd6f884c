/*
 * Adapts a hardware device to the platform-management tree and a COM automation interface. Create,
 * called after either constructor, builds a CoreAdapterDeviceTree from the device handle's
 * inventory and attaches to the message dispatcher in the background, or, given only a device
 * link, waits until the device list provider reports that device. Inventory, view and
 * application-state events keep board and application nodes current and raise OnUpdateNode,
 * OnUpdate or OnRecreate. Load, start, stop and unload use a lazily created download manager,
 * whose steering queries get dialogs or, under automation, stored flags. lockObject guards the
 * tree, m_DownloadManagerLockObject the manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using torneTec.CmnDSFilterManagerInterfacesLib2;
using torneTec.Common;
using torneTec.Common.Automation;
using torneTec.Common.CmnDSMessageDispatchServer2;
using torneTec.Common.Configuration;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using torneTec.Common.MessageHandler;
using torneTec.Common.MessageHandler.DotNetAdapter;
using torneTec.Common.MessageHandler.MessageWrapper;
using torneTec.Common.ServiceProviderInterfaces;
using torneTec.HostCoreServer.DeviceListProvider;
using torneTec.HostCoreServer.DownloadManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
using torneTec.InterfaceDefinitions.PlatformManagement.Assignment;
using torneTec.InterfaceDefinitions.PlatformManagement.Internal;
using torneTec.PlatformManagement.Foundation;
using torneTec.PlatformManagement.Foundation.PlatformNodes;
using torneTec.PlatformManagement.Foundation.PlatformNodes.Filters;
using torneTec.PlatformManagement.Foundation.Utils;
using torneTec.PlatformManagement.CoreAdapter.Automation;
using torneTec.PlatformManagement.CoreAdapter.Resources;
using torneTec.PlatformManagement.CoreAdapter.Messages;
using Ipc = torneTec.HostCoreServer.DeviceListProvider;
using Pmcam = torneTec.PlatformManagement.CoreAdapter.Messages;
using PmAutomation = torneTec.PlatformManagement.Automation;
using DownloadManagement = torneTec.HostCoreServer.DownloadManagement;
using PlatformInterfaces = torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;

namespace torneTec.PlatformManagement.CoreAdapter
{
    /// <summary>
    /// The generic HILAdapter for MicroLabBox HIL,  HIL API S20/40/60/60 HIL API.
    /// The Adapter accesses the Core via HIL Core API.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDispatch)]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform))]
    public sealed class HILAdapter : CoreAdapterBase, ISteerer, IBasePlatform, IPlatformInformation, IPlatformRegister,
        torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform,
        IRTApplicationSupportingPlatform, IDeviceHandleSupportingPlatform
    {
        /// <summary>
        ///  This class is used to create unique names for I/O platforms.
        /// </summary>
        private sealed class IOPlatformNameFactory
        {
            /// <summary>
            /// Builds "ds" plus the item's DSNumber and, while that name is taken, tries the base
            /// name with suffixes _2, _3 and so on, then records the result. Example: three boards
            /// with DSNumber 4 get "ds4", "ds4_2" and "ds4_3". Names stay taken until ResetNames,
            /// so a second call for the same item yields a new name rather than the first one.
            /// </summary>
            public string GetUniqueName(Ipc::IHardwareItem hardwareItem)
            {
                string baseIOPlatformName = "ds" + hardwareItem.DSNumber;
                string uniqueIOPlatformName = baseIOPlatformName;
                int index = 2;
                // Checking and adding under one lock keeps two callers with the same DSNumber from
                // both receiving the same name; BuildDeviceTree, AddNode and the ChildrenModified
                // handler all reach this method.
                lock (uniqueIOPlatformNames)
                {
                    while (uniqueIOPlatformNames.Contains(uniqueIOPlatformName))
                    {
                        uniqueIOPlatformName = string.Format("{0}_{1}", baseIOPlatformName, index++);
                    }
                    uniqueIOPlatformNames.Add(uniqueIOPlatformName);
                }
                return uniqueIOPlatformName;
            }

            /// <summary>
            /// InitDeviceTree clears the set before rebuilding, so a rebuilt tree names its boards
            /// from the bare "ds" names again instead of continuing the old suffixes.
            /// </summary>
            public void ResetNames()
            {
                lock (uniqueIOPlatformNames)
                {
                    uniqueIOPlatformNames.Clear();
                }
            }

            /// <summary>
            /// Parses the text case-insensitively into the automation I/O platform type; Enum.Parse
            /// throws ArgumentException for a name that is not a member and ArgumentNullException
            /// for null.
            /// </summary>
            public PmAutomation.IOPlatformType
                GetIOPlatformTypeFromString(string ioPlatformType)
            {
                return (PmAutomation.IOPlatformType)Enum.Parse(
                    typeof(PmAutomation.IOPlatformType), ioPlatformType, true);
            }

            /// <summary>
            /// A set of unique names for I/O platforms.
            /// </summary>
            private System.Collections.Generic.HashSet<string> uniqueIOPlatformNames = new System.Collections.Generic.HashSet<string>();
        }
        /// <summary>
        /// A synchronization object used for accessing m_SteeredDownloadManager.<para/>
        /// This object improves performance of app loading. When an app is loaded, an instance of
        /// IDownloadManager is getting created, which is time consuming. So after loading an app
        /// the object for IDownloadManager is kept so as to use it in further loading app calls.
        /// </summary>
        private readonly object m_DownloadManagerLockObject = new object();

        /// <summary>
        ///  Indicates ignoying hardware view/ network view compatibility in DSNetwork properties according to given configuration.
        /// </summary>
        private bool m_DownloadIgnoreCompatibility;

        /// <summary>
        ///  Indicates ignoying resource conflict  according to given configuration.
        /// </summary>
        private bool m_DownloadIgnoreResouceConflict;

        /// <summary>
        /// Indicates ignoying already running test application  according to given configuration.
        /// </summary>
        private bool m_DownloadIgnoreApplicationRunning;

        /// <summary>
        /// Indicates defined behavior for handling compatibility messages during download.
        /// </summary>
        private DownloadManagement.DownloadProceeding m_CompatibilityBehavior;

        // string SystemName which stores the System Name
        private string m_SystemName = "";

        /// <summary>
        /// Identification Information used for the IPmSCALEXIOIdentificationInformation interface
        /// </summary>
        private SCALEXIOIdentificationInformation pmIdentificationInfo;

        /// <summary>
        /// Connection Settings Information used for the IPmSCALEXIOConnectionSettings interface
        /// </summary>
        private SCALEXIOPlatformConnectionSettings pmConnectionSettings;

        /// <summary>
        /// IOPlatforms collection used for the IPmSCALEXIOIOPlatforms interface
        /// </summary>
        private IOPlatforms pmIOPlatforms;

        /// <summary>
        /// A name factory for creating unique names for I/O platforms.
        /// </summary>
        private IOPlatformNameFactory ioPlatformNameFac;

        /// <summary>
        /// Node of the hardware item whose Type is "CN", set by BuildDeviceTree or AddNode.
        /// Application nodes are inserted under it and its Overlay and ActiveIcon feed the tree
        /// icons in GetPlatformInformation; it is null while no inventory could be read, and the
        /// application state handler then ignores events.
        /// </summary>
        private CoreAdapterDeviceNode m_CNNode;
        /// <summary>
        /// Filter id returned by AdviseByIp; -1 means no advise succeeded, and Dispose calls
        /// Unadvise only for other values.
        /// </summary>
        private int m_FilterID;
        /// <summary>
        /// COM filter manager obtained from the service provider; Dispose removes the filter and
        /// releases the COM reference.
        /// </summary>
        private IDSFilterManager m_FilterManager;
        /// <summary>
        /// Device handle in use: given to the first constructor, or set once the device list
        /// provider reports the device matching m_DeviceLink. While it is null the identification
        /// getters return null and no tree can be built.
        /// </summary>
        private IHilDeviceHandle m_DeviceHandleToUse;
        /// <summary>
        /// Preferences panel built in Create, holding the single auto-start checkbox that the
        /// Cancel and Commit preference methods look up.
        /// </summary>
        private DevicePreferencesControl m_DevicePrefCtrl;
        /// <summary>
        /// COM message dispatcher created on the attach thread; released and set to null in
        /// Dispose.
        /// </summary>
        private MessageDispatcherClass m_MessageDispatcher;

        /// <summary>
        /// Device link to be used for verifying, if the newly detected device is the same device,
        /// to which MPM was assigned.
        /// </summary>
        private IDeviceLinkInfo m_DeviceLink;

        /// <summary>
        /// Backing field of MsgTopologyComparer, filled on first read.
        /// </summary>
        private IMessageTopologyComparer m_MessageTopologyComparer;

        /// <summary>
        /// Handle to Core device.
        /// </summary>
        private IDownloadManager m_SteeredDownloadManager;

        /// <summary>
        /// The automation object last handed out for a loaded application. It listens to the download manager
        /// until its application is unloaded, so it is handed out again rather than a new one for each request.
        /// </summary>
        private ControllableRealTimeApplication m_ControllableRta;

        /// <summary>
        /// Holds the application last reported through the "ApplicationAlreadyLoaded" steering
        /// query.
        /// </summary>
        private IApplication temp_duplicateApplication = null;

        /// <summary>
        /// Signature of UpdateProgressbar, so it can be passed to Control.Invoke and run on the
        /// progress provider's UI thread.
        /// </summary>
        private delegate void ProgressDelegater(ProgressEventArgs e);
        /// <summary>
        /// Bound to UpdateProgressbar in Create and cleared in Dispose.
        /// </summary>
        private ProgressDelegater ShowProgressDelegate;
        /// <summary>
        /// Progress bar feature fetched in Create; null when the feature manager does not offer it,
        /// and then no progress is shown.
        /// </summary>
        private ISimpleProgressProvider m_ProgressProvider = null;
        /// <summary>
        /// Feature that maps an SDF file to its application path; TryGetRTAPath, the loaded and
        /// running queries and GetApplicationId depend on it.
        /// </summary>
        private ISdfParser m_SdfParser = null;

        /// <summary>
        /// Low-level connection handle created lazily by the DeviceHandle getter; IntPtr.Zero means
        /// none exists yet, otherwise Dispose deletes it.
        /// </summary>
        private IntPtr m_lowLevelDeviceHandle = IntPtr.Zero;
        /// <summary>
        /// Provider singleton from the object factory; source of the device handle lookup,
        /// ViewChanged and OnNewDeviceDetected.
        /// </summary>
        private IDeviceListProvider m_DeviceListProvider = null;

        /// <summary>
        /// Original text of the CN node, captured before that text is replaced with the platform
        /// name and IP.
        /// </summary>
        private string m_BoardType;

        /// <summary>
        /// Start folder of the load dialog; Create replaces this current-directory default with the
        /// environment's settings path when an accessor is available.
        /// </summary>
        private string appSettingsPath = System.Environment.CurrentDirectory;

        /// <summary>
        /// Marshals the explicit automation members onto its thread when they are called from
        /// elsewhere.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Handler lists behind OnRecreate, OnUpdate and OnUpdateNode; they are only changed
        /// through the compare-exchange loops in the event accessors.
        /// </summary>
        private EventHandler<EventArgs> m_RecreateEvent;
        private EventHandler<EventArgs> m_UpdateEvent;
        private EventHandler<UpdatePlatformEventArgs> m_UpdateNodeEvent;

        /// <summary>
        /// Creates the comparer from the object factory on first read. If m_ObjFactory is null or
        /// creation yields null, the getter returns null and tries again on the next read; a value
        /// assigned through the setter is returned as is.
        /// </summary>
        private IMessageTopologyComparer MsgTopologyComparer
        {
            get
            {
                if (m_MessageTopologyComparer == null && m_ObjFactory != null)
                {
                    m_MessageTopologyComparer = m_ObjFactory.CreateFromQualifiedName<IMessageTopologyComparer>(ObjectFactoryTypeNames.DownloadManagementMessageComparisonVisitor, false);
                }
                return m_MessageTopologyComparer;
            }
            set
            {
                m_MessageTopologyComparer = value;
            }
        }

        /// <summary>
        /// Used when the device is already known. A null handle throws; the tree itself is built
        /// later by Create. m_PlatformName is emptied here and filled by BuildDeviceTree with the
        /// CN item's name.
        /// </summary>
        public HILAdapter(IHilDeviceHandle handle, string platformName, int ID)
            : base(platformName, ID)
        {
            if (null == handle)
            {
                throw new System.ArgumentNullException("handle");
            }
            m_PlatformName = string.Empty;
            m_DeviceHandleToUse = handle;
        }

        /// <summary>
        /// Used when only the link is known and the device may not yet be present; Create then
        /// waits for OnNewDeviceDetected instead of building the tree.
        /// </summary>
        public HILAdapter(IDeviceLinkInfo deviceLink, string platformName, int ID)
            : base(platformName, ID)
        {
            if (null == deviceLink)
            {
                throw new System.ArgumentNullException("DeviceLink");
            }
            m_DeviceLink = deviceLink;
            m_PlatformName = string.Empty;

            // If the base constructor produced a device tree with a root, that root gets the
            // switchboard icon.
            if ((null != m_DeviceTree) && (null != m_DeviceTree.Root))
            {
                m_DeviceTree.Root.ActiveIcon = (int)TreeIcons.TREE_ICON_SWITCHBOARD;
            }

        }

        #region IBasePlatform

        /// <summary>
        /// The IBasePlatform connection calls do nothing here, whereas the public Connect and
        /// Disconnect further down throw COMException.
        /// </summary>
        void IBasePlatform.Connect()
        {

        }

        void IBasePlatform.Disconnect()
        {

        }

        /// <summary>
        /// Returns a download manager object from Core.
        /// </summary>
        private IDownloadManager GetDownloadManager()
        {
            // After disposal no manager is returned, so late callers get null instead of a
            // disposed object.
            if (Disposed) return null;
            // Creating under the lock means concurrent first callers share one manager and its two
            // event handlers are attached once. If creation failed, the field stays null and the
            // next call tries again.
            lock (m_DownloadManagerLockObject)
            {
                if (m_SteeredDownloadManager == null)
                    this.InitializeDownloadManagement();
            }
            return m_SteeredDownloadManager;
        }

        private void InitializeDownloadManagement()
        {
            // Only called from GetDownloadManager while m_DownloadManagerLockObject is held.
            try
            {
                if (m_SteeredDownloadManager == null)
                {
                    IDeviceLinkInfo deviceLink;
                    // The handle's link info takes precedence; m_DeviceLink is the fallback before
                    // the device has been detected.
                    if (m_DeviceHandleToUse != null)
                    {
                        deviceLink = m_DeviceHandleToUse.LinkInfo;
                    }
                    else
                    {
                        deviceLink = m_DeviceLink;
                    }

                    if (deviceLink != null)
                    {
                        // With no link or no factory the manager stays null, and every download
                        // path then reports failure.
                        IDownloadManagerFactory dwFactory = m_ObjFactory.CreateFromQualifiedName<IDownloadManagerFactory>(ObjectFactoryTypeNames.DownloadManagerFactory, false);
                        if (dwFactory != null)
                        {
                            m_SteeredDownloadManager = dwFactory.GetDownloadManager(deviceLink);
                        }
                    }

                    if (m_SteeredDownloadManager != null)
                    {
                        // Dispose removes exactly these handlers before disposing the manager;
                        // removal with a new delegate instance works because delegates compare
                        // equal by target and method.
                        m_SteeredDownloadManager.ApplicationStateChanged += new EventHandler<DownloadManagement.ApplicationEventArgs>(m_SteeredDownloadManager_ApplicationStateChanged);
                        m_SteeredDownloadManager.DownloadProgressed += new System.EventHandler<DownloadManagement.DownloadProgressEventArgs>(m_SteeredDownloadManager_DownloadProgressed);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported as an internal error message and leaves
                // m_SteeredDownloadManager null.
                this.MessageWrapper.Submit(new Messages.Error_Internal_Exception(ex.Message));
                return;
            }
        }
        #endregion

        #region IDevice

        /// <summary>
        /// A method performing platform initialization and should be invoked after instance creation
        /// </summary>
        /// <param name="featureManager">a feature manager from which the adapter can request other features</param>
        /// <param name="configuration">the name of the core to which the adapter should connect</param>
        /// <returns></returns>
        public override bool Create(object featureManager, object configuration)
        {
            //configuration can also be null or empty, we do not care at platform level 
            base.Create(featureManager, configuration);
            // InitDeviceTree, BuildDeviceTree and AddNode use this factory, so none of them may
            // run before Create.
            ioPlatformNameFac = new IOPlatformNameFactory();
            ShowProgressDelegate = new ProgressDelegater(UpdateProgressbar);

            // The panel is 170 by 60 pixels and borderless, with one checkbox docked to its top.
            m_DevicePrefCtrl = new DevicePreferencesControl();
            m_DevicePrefCtrl.Control.CreateControl();
            m_DevicePrefCtrl.Control.BorderStyle = BorderStyle.None;
            m_DevicePrefCtrl.Control.SetBounds(0, 0, 170, 60);

            // The name "Checkbox_IOCircuit" is the key CancelDevicePreferences and
            // CommitDevicePreferences search for; the box starts with the stored preference value.
            CheckBox chkIO = new CheckBox();
            chkIO.Dock = DockStyle.Top;
            chkIO.Name = "Checkbox_IOCircuit";
            chkIO.Text = Contents.ID_DevicePrefrences_AutoStartCheckbox_Text;
            chkIO.AutoCheck = true;
            chkIO.Checked = m_DevicePrefCtrl.Check_IOCircuit;
            m_DevicePrefCtrl.Control.Controls.Add(chkIO);

            IDeviceListProviderSingleton instanceSingleton = null;
            // If the singleton cannot be created, m_DeviceListProvider stays null.
            instanceSingleton = m_ObjFactory.CreateFromQualifiedName<IDeviceListProviderSingleton>(ObjectFactoryTypeNames.DeviceListProviderSingleton, false);
            if (instanceSingleton != null)
            {
                m_DeviceListProvider = instanceSingleton.Instance;
            }

            // Features are fetched only if not already set; both stay null when the feature
            // manager does not offer them.
            if (m_ProgressProvider == null)
                m_ProgressProvider = this.FeatureManager.GetFeature("ProgressbarProvider") as ISimpleProgressProvider;

            if(m_SdfParser==null)
                m_SdfParser = this.FeatureManager.GetFeature("SdfParserProvider") as ISdfParser;

            // Known handle: watch for the system disappearing, build the tree now, attach to the
            // dispatch server in the background and rebuild on view changes. Without a handle the
            // adapter only waits for detection; m_DeviceListProvider_OnNewDeviceDetected performs
            // the same steps later.
            if (null != m_DeviceHandleToUse)
            {
                m_DeviceHandleToUse.OnSystemInvisible += handle_OnSystemInvisible;
                this.InitDeviceTree();
                ThreadStart ts = new ThreadStart(AttachToMessageDispatchServer);
                // The attach runs on its own thread, so Create returns before the COM registration
                // finishes; AttachToMessageDispatchServer takes lockObject and rechecks the handle
                // because Dispose may already have run.
                Thread thr = new Thread(ts);
                thr.Start();

                m_DeviceListProvider.ViewChanged += new EventHandler(m_DeviceListProvider_ViewChanged);
            }
            else
            {
                this.m_DeviceListProvider.OnNewDeviceDetected += m_DeviceListProvider_OnNewDeviceDetected;
            }

            // The settings path replaces the current-directory default only when the environment
            // accessor service is present.
            IEnvironmentAccessor environment = ServiceProviderAccess.GetType<IEnvironmentAccessor>();
            if (null != environment)
                appSettingsPath = environment.ApplicationSettingsPath;
            // Returns true whatever the outcome of the steps above.
            return true;
        }

        private void AttachToMessageDispatchServer()
        {
            lock (lockObject)
            {
                // Dispose may have run first: it releases what this creates under the same lock
                if (m_DeviceHandleToUse == null)
                {
                    return;
                }

                // Fields are reset first so a failed attach leaves m_FilterManager and
                // m_MessageDispatcher null and m_FilterID at -1, which Dispose treats as nothing
                // to release.
                ISpServiceProvider serviceProvider = m_ObjFactory.CreateFromQualifiedName<ISpServiceProvider>(ObjectFactoryTypeNames.ServiceProvider, false);
                m_FilterManager = null;
                m_MessageDispatcher = null;
                m_FilterID = -1;
                try
                {
                    m_MessageDispatcher = new MessageDispatcherClass();
                    if (null != m_MessageDispatcher)
                    {
                        // The link's IPv4 address is passed to AdviseByIp as an int to obtain a
                        // filter id for this device.
                        Ipc.Ipv4Info ipInfo = m_DeviceHandleToUse.LinkInfo as Ipc.Ipv4Info;
                        try
                        {
                            m_MessageDispatcher.AdviseByIp((int)ipInfo.IpAddress, out m_FilterID);
                            // Only a real filter id is handed to the filter manager, which is
                            // looked up by the GUID of the IDSFilterManager interface.
                            if (m_FilterID != -1)
                            {
                                Guid idOfFilterManager = typeof(IDSFilterManager).GUID;

                                if (!Guid.Empty.Equals(idOfFilterManager) && (serviceProvider != null))
                                {
                                    try
                                    {
                                        // A SystemException from the service lookup is swallowed,
                                        // leaving m_FilterManager null while m_FilterID is still
                                        // kept for Unadvise.
                                        object obj = serviceProvider.GetService(idOfFilterManager);
                                        if (obj != null)
                                        {
                                            m_FilterManager = obj as IDSFilterManager;
                                            if (null != m_FilterManager)
                                            {
                                                m_FilterManager.AddFilter(m_FilterID);
                                            }
                                        }

                                    }
                                    catch (System.SystemException)
                                    {
                                    }
                                }
                            }
                        }
                        catch (System.Runtime.InteropServices.COMException)
                        {
                            //error referring IP address which is not supported by filter manager
                        }
                    }
                }
                //couldn't find the MessageDispatch object at the localhost
                catch (System.Runtime.InteropServices.COMException)
                {
                }
            }
        }

        /// <summary>
        /// Shows one application under the CN node: an existing node for the same application is
        /// only refreshed, otherwise any other "Application" node is removed first and a new node
        /// is built. Its icon and overlay follow the application state, it is inserted at index 0
        /// so it sits above the boards, and OnUpdateNode is raised for it.
        /// </summary>
        private void AddRTANode(IApplication appItem)
        {
            CoreAdapterDeviceNode node = GetRTANode(appItem);
            if(node != null)
            {
                UpdateRTANode(appItem);
                return;
            }

            if(HasRTANode())
            {
                RemoveRTANode();
            }

            CoreAdapterDeviceNode appNode = AddNode(appItem);
            if(appNode != null)
            {
                // Same state mapping as UpdateRTANode; keep both in step. Loaded uses
                // AlternativeIconA with the stopped overlay, Running the normal icon with the
                // running overlay, Stopped and Unloaded the normal icon with their own overlays;
                // other states keep what Create set.
                switch(appItem.State)
                {
                    case SimulationState.Loaded:
                        appNode.ActiveIcon = appNode.AlternativeIconA;
                        appNode.Overlay = (int)TreeStateIndicators.TREE_OVERLAY_STOPPED;
                        break;
                    case SimulationState.Running:
                        appNode.ActiveIcon = appNode.Icon;
                        appNode.Overlay = (int)TreeStateIndicators.TREE_OVERLAY_RUNNING;
                        break;
                    case SimulationState.Stopped:
                        appNode.ActiveIcon = appNode.Icon;
                        appNode.Overlay = (int)TreeStateIndicators.TREE_OVERLAY_STOPPED;
                        break;
                    case SimulationState.Unloaded:
                        appNode.ActiveIcon = appNode.Icon;
                        appNode.Overlay = (int)TreeStateIndicators.TREE_OVERLAY_UNLOADED;
                        break;
                }

                m_CNNode.Children.Insert(0, appNode);
                try
                {
                    // A SystemException thrown by an OnUpdateNode subscriber is swallowed, so the
                    // node stays inserted even if a listener fails.
                    OnUpdateNodeEvent(new UpdatePlatformEventArgs(appNode, true));
                }
                catch (System.SystemException)
                {
                }

            }
        }

        private void OnRecreateEvent()
        {
            // The base recreate flag is set before listeners run. Each subscriber is started
            // separately with BeginInvoke, so this returns without waiting and one slow or failing
            // handler does not hold up the others.
            recreate = true;
            EventHandler<System.EventArgs> handler = m_RecreateEvent;
            if(handler != null)
            {
                foreach(EventHandler<System.EventArgs> item in handler.GetInvocationList())
                {
                    // The handler itself is passed as async state so ExecuteCommandOnThreadEnded
                    // can call EndInvoke on the matching delegate.
                    item.BeginInvoke(this, null, ExecuteCommandOnThreadEnded, item);
                }
            }
        }

        private void OnUpdateEvent()
        {
            // Same asynchronous fan-out as OnRecreateEvent, without setting the recreate flag.
            EventHandler<System.EventArgs> handler = m_UpdateEvent;
            if(handler != null)
            {
                foreach(EventHandler<System.EventArgs> item in handler.GetInvocationList())
                {
                    item.BeginInvoke(this, null, ExecuteCommandOnThreadEnded, item);
                }
            }
        }

        private void OnUpdateNodeEvent(UpdatePlatformEventArgs args)
        {
            // Copying to a local keeps a concurrent unsubscribe from nulling the field between the
            // check and the call. Unlike the other two events, this one is raised synchronously on
            // the calling thread.
            EventHandler<UpdatePlatformEventArgs> handler = m_UpdateNodeEvent;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void ExecuteCommandOnThreadEnded(IAsyncResult result)
        {
            // EndInvoke completes the asynchronous call and rethrows a handler's exception, which
            // is dropped here so the callback on the pool thread does not fail.
            EventHandler<System.EventArgs> handler = result.AsyncState as EventHandler<System.EventArgs>;
            try
            {
                handler.EndInvoke(result);
            }
            catch(Exception)
            {
            }
        }

        private void UpdateRTANode(IApplication appItem)
        {
            // Refreshes icon and overlay only when a node for the application exists, then raises
            // the general OnUpdate rather than OnUpdateNode; an application without a node is
            // ignored.
            CoreAdapterDeviceNode appNode = m_DeviceTree.SearchNode(appItem, m_CNNode);
            if(appNode != null)
            {
                switch(appItem.State)
                {
                    case SimulationState.Loaded:
                        appNode.ActiveIcon = appNode.AlternativeIconA;
                        appNode.Overlay = (int)TreeStateIndicators.TREE_OVERLAY_STOPPED;
                        break;
                    case SimulationState.Running:
                        appNode.ActiveIcon = appNode.Icon;
                        appNode.Overlay = (int)TreeStateIndicators.TREE_OVERLAY_RUNNING;
                        break;
                    case SimulationState.Stopped:
                        appNode.ActiveIcon = appNode.Icon;
                        appNode.Overlay = (int)TreeStateIndicators.TREE_OVERLAY_STOPPED;
                        break;
                    case SimulationState.Unloaded:
                        appNode.ActiveIcon = appNode.Icon;
                        appNode.Overlay = (int)TreeStateIndicators.TREE_OVERLAY_UNLOADED;
                        break;
                }

                try
                {
                    OnUpdateEvent();
                }
                catch (System.SystemException)
                {
                }

            }
        }

        private CoreAdapterDeviceNode GetRTANode(IApplication appItem)
        {
            // Searches below the CN node only, matching by the application object.
            return m_DeviceTree.SearchNode(appItem, m_CNNode);
        }

        private bool HasRTANode()
        {

            // True when any node of Type "Application" exists below the CN node, whichever
            // application it stands for.
            CoreAdapterDeviceNode foundNode = m_DeviceTree.SearchNodeByFilter(
                              delegate(CoreAdapterDeviceNode toCompare)
                              {
                                  return toCompare.Type == "Application";
                              }, m_CNNode
                   );

            return (foundNode != null);
        }
        private void RemoveRTANode()
        {
            // Removes the first "Application" node found and announces the change on the CN node,
            // whose child list changed.
            CoreAdapterDeviceNode foundNode = m_DeviceTree.SearchNodeByFilter(
                   delegate(CoreAdapterDeviceNode toCompare)
                   {
                       return toCompare.Type == "Application";
                   }, m_CNNode
              );

            if(foundNode != null)
            {
                m_CNNode.Children.Remove(foundNode);
                this.OnUpdateNodeEvent(new UpdatePlatformEventArgs(m_CNNode, true));
            }
        }
        private void RemoveRTANode(IApplication appItem)
        {
            // Used when the download manager reports an unload; nothing happens if the application
            // has no node.
            CoreAdapterDeviceNode appNode = m_DeviceTree.SearchNode(appItem, m_CNNode);
            if(appNode != null)
            {
                m_CNNode.Children.Remove(appNode);
                this.OnUpdateNodeEvent(new UpdatePlatformEventArgs(m_CNNode, true));
            }
        }

        private void m_SteeredDownloadManager_ApplicationStateChanged(object sender, DownloadManagement.ApplicationEventArgs e)
        {
            // Events arriving before a tree with a CN node exists are dropped; ViewChanged and
            // AddNode re-add loaded applications when the tree is rebuilt.
            if(m_CNNode == null)
                return;
            // Loaded adds a node, StateChanged refreshes it, RtaUnloaded removes it; other actions
            // are ignored.
            switch(e.Action)
            {
                case DownloadManagement.ApplicationAction.Loaded:
                    AddRTANode(e.Application);
                    break;
                case DownloadManagement.ApplicationAction.StateChanged:
                    UpdateRTANode(e.Application);
                    break;
                case DownloadManagement.ApplicationAction.RtaUnloaded:
                    RemoveRTANode(e.Application);
                    break;
            }
        }

        private void m_SteeredDownloadManager_DownloadProgressed(object sender, DownloadManagement.DownloadProgressEventArgs e)
        {
            // Maps the manager's Processing, Failed and Finished states to progress bar states
            // with the same percentage and message; Processing is also echoed to the console in
            // green. Other statuses are ignored.
            switch (e.Status)
            {
                case DownloadManagement.DownloadStatus.Processing:

                    System.Console.ForegroundColor = System.ConsoleColor.Green;
                    System.Console.WriteLine(e.Message + " " + "Progress:" + e.Progress);
                    System.Console.ResetColor();

                    ProgressEventArgs evtArgs = new ProgressEventArgs(ProgressEventArgs.DownloadStatus.Running,
                                                                      e.Progress, e.Message);

                    ProgressProviderShowProgress(evtArgs);  
                    break;

                case DownloadManagement.DownloadStatus.Failed:
                    ProgressEventArgs evtArgs1 = new ProgressEventArgs(ProgressEventArgs.DownloadStatus.Failed, 
                                                                      e.Progress, e.Message);

                    ProgressProviderShowProgress(evtArgs1);
                    break;

                case DownloadManagement.DownloadStatus.Finished:
                    ProgressEventArgs evtArgs2 = new ProgressEventArgs(ProgressEventArgs.DownloadStatus.Finished,
                                                  e.Progress, e.Message);

                    ProgressProviderShowProgress(evtArgs2);
                    break;

            }

        }

        public IDownloadManager DownloadManager
        {
            // Returns null after disposal or when no manager can be created.
            get { return this.GetDownloadManager(); }
        }

        private void ProgressProviderShowProgress(ProgressEventArgs evtArgs)
        {
            // The provider must be a Windows Forms Control, since the cast throws otherwise.
            // Invoke blocks the download thread until UpdateProgressbar has run on the control's
            // UI thread.
            if (null != m_ProgressProvider)
            {
                ((Control)m_ProgressProvider).Invoke(ShowProgressDelegate, evtArgs);
            }
        }

        /// <summary>
        /// Build the device tree recursively.
        /// </summary>
        /// <param name="currentNode">the current tree node</param>
        /// <param name="currentTreeItem">the respective core item, corresponding to the current tree node</param>
        private void BuildDeviceTree(CoreAdapterDeviceNode currentNode, Ipc.IHardwareItem currentTreeItem)
        {
            // Index of the child just added, so the recursion descends into currentNode.Children
            // at the same position; this relies on AddChild appending.
            int currentChild = 0;
            // Every node built here gets slot -1; the slot only appears in the display text.
            int intSlot = -1;
            string slotInfo = "";

            // Both handlers are attached to each item visited, root included;
            // UnregisterHardwareItemEvents walks the finished tree to detach them.
            currentTreeItem.NameChanged += this.HardwareItem_NameChanged;

            currentTreeItem.ChildrenModified += this.HardwareTreeItem_ChildrenModified;

            if (currentTreeItem.Children.Count > 0)
            {
                foreach (Ipc.IHardwareItem child in currentTreeItem.Children)
                {
                    // LatestID is advanced before use, so the node gets an id not handed out
                    // before in this tree.
                    m_DeviceTree.LatestID++;
                    CoreAdapterDeviceNode item = null;
                    // The CN item's name becomes the platform name.
                    if (child.Type.Equals("CN"))
                    {
                        m_PlatformName = child.Name;
                    }
                    string boardName = child.Name;
                    // When g_XmlParser maps the item type to "HILBoard", the display text gets a
                    // slot suffix and the node name a unique "ds" name. Example: an item "Boardx"
                    // in slot "3" with DSNumber 2 gets name "ds2" and text "Boardx (<slot label>:
                    // 3)", the label coming from IDS_Slot. Without a parser, name and text are
                    // both the item name.
                    if (null != HILAdapter.g_XmlParser)
                    {
                        if (HILAdapter.g_XmlParser.GetTypeByCoreNodeType(child.Type).Equals("HILBoard"))
                        {
                            slotInfo = " (" + Resources.Contents.IDS_Slot + ": " + child.Slot + ")";
                            boardName = ioPlatformNameFac.GetUniqueName(child);
                        }
                    }

                    item = new CoreAdapterDeviceNode(child, boardName, child.Name + slotInfo,
                                                     currentNode, m_DeviceTree.LatestID, intSlot);

                    item.Create(this);
                    // For the CN item the node is remembered, its original text saved as board
                    // type, and its text replaced with the platform object name followed by "(IP:
                    // ...)", showing "---" when no address is known.
                    if (child.Type.Equals("CN"))
                    {
                        m_CNNode = item;
                        m_BoardType = m_CNNode.Text;

                        m_CNNode.Text = m_PlatformObjectName + " (IP: " + (Address ?? "---") + ")";
                    }
                    currentNode.AddChild(item);
                    // Reset so the next sibling does not inherit a board's slot suffix.
                    slotInfo = "";
                    //root node is not available in hardwaretreeItem, which corresponds to the System Desk
                    this.BuildDeviceTree(currentNode.Children[currentChild], child);
                    currentChild++;
                }
            }
        }

        private void HardwareItem_NameChanged(object sender, EventArgs e)
        {
            // Runs under lockObject, which Dispose and the ChildrenModified handler also take, so
            // the tree is not changed from two threads at once.
            lock (this.lockObject)
            {
                Ipc.IHardwareItem hardwareItem = sender as Ipc.IHardwareItem;

                if (this.m_DeviceTree == null)
                    return;

                CoreAdapterDeviceNode node = this.m_DeviceTree.SearchNode(hardwareItem, this.m_DeviceTree.Root);

                // A renamed system item also renames the device, since GetDeviceName returns
                // m_SystemName for messages.
                if(node.Type.Equals("HilSystem"))
                {
                    m_SystemName = hardwareItem.Name;
                }

                if (node.Type.Equals("HILBoard"))
                {
                    // Board texts keep their slot suffix: the last occurrence of the suffix is
                    // found and the new name is put in front of it. Example: text "Old (<slot
                    // label>: 3)" and new name "New" give "New (<slot label>: 3)".
                    int slotInfoPos = node.Text.LastIndexOf(" (" + Resources.Contents.IDS_Slot + ": " + node.CoreTreeItem.Slot + ")");
                    string NewText = node.CoreTreeItem.Name + node.Text.Substring(slotInfoPos, node.Text.Length - slotInfoPos);
                    // OnUpdateNode with false is raised only if the text actually changed.
                    if (node.Text != NewText)
                    {
                        node.Text = NewText;
                        this.OnUpdateNodeEvent(new UpdatePlatformEventArgs(node, false));
                    }
                }
                else
                {
                    if (node.Text != node.CoreTreeItem.Name)
                    {
                        node.Text = node.CoreTreeItem.Name;
                        this.OnUpdateNodeEvent(new UpdatePlatformEventArgs(node, false));
                    }
                }
            }
        }

        /// <summary>
        /// Fill and initialize the device tree.
        /// </summary>
        private void InitDeviceTree()
        {
            // A device id of -1 disables tree building; the tree keeps its previous state.
            if (m_DeviceID == -1)
            {
                return;// No DeviceTree updates.
            }

            // Unique board names are handed out from scratch for the new tree.
            ioPlatformNameFac.ResetNames();
            Ipc.IHardwareItem hardwareItem = null;

            if (null != m_DeviceHandleToUse)
            {
                // A failing Inventory read is traced and treated as no inventory, which leads to
                // the error branch below.
                try
                {
                    hardwareItem = m_DeviceHandleToUse.Inventory;
                }
                catch (SystemException ex)
                {
                    System.Diagnostics.Trace.WriteLine("[CoreAdapter] " + ex.Message);
                }
            }

            if (null != hardwareItem)
            {
                Messages.Succ_Core_Connection coreConnected = new Messages.Succ_Core_Connection();
                this.MessageWrapper.Submit(coreConnected);
                // An existing tree object is reused and re-created with a host root.
                if (m_DeviceTree == null)
                {
                    m_DeviceTree = new CoreAdapterDeviceTree(this);
                }
                m_DeviceTree.Create(null, "Interface", "Host", -1);
                // Now add the Systemnode

                m_SystemName = hardwareItem.Name;
                // LatestID++ here is post-increment, while BuildDeviceTree increments before use:
                // with LatestID at 0 the system node gets id 0 and its first child id 2.
                CoreAdapterDeviceNode coreAdapterDeviceNode = new CoreAdapterDeviceNode(hardwareItem, hardwareItem.Name, hardwareItem.Name, m_DeviceTree.Root, m_DeviceTree.LatestID++, -1);
                coreAdapterDeviceNode.Create(this);

                m_DeviceTree.Root.AddChild(coreAdapterDeviceNode);
                // The system node just added is taken as the root's first child, where the
                // recursion starts.
                this.BuildDeviceTree(m_DeviceTree.Root.Children[0], hardwareItem);
            }
            else
            {
                // Without inventory the tree and CN node are dropped, so later handlers and the
                // icon queries see an unconnected platform, and a connection error message is
                // submitted.
                this.m_DeviceTree = null;
                m_CNNode = null;
                Messages.Error_Core_Connection coreConnectionError = new Messages.Error_Core_Connection();
                this.MessageWrapper.Submit(coreConnectionError);
            }
        }

        /// <summary>
        /// Add a core itme to the tree.
        /// </summary>
        /// <param name="nodeToAdd">the core item you want to add</param>
        private CoreAdapterDeviceNode AddNode(Ipc.IHardwareItem nodeToAdd)
        {
            // Builds the same name and slot text as BuildDeviceTree, but for items arriving later
            // through ChildrenModified; every node made here gets m_CNNode as its parent argument,
            // and the whole subtree is built recursively before being returned.
            string boardName = nodeToAdd.Name;
            string slotInfo = "";
            if (null != HILAdapter.g_XmlParser)
            {
                if (HILAdapter.g_XmlParser.GetTypeByCoreNodeType(nodeToAdd.Type).Equals("HILBoard"))
                {
                    slotInfo = " (" + Resources.Contents.IDS_Slot + ": " + nodeToAdd.Slot + ")";
                    boardName = ioPlatformNameFac.GetUniqueName(nodeToAdd);
                }
            }

            m_DeviceTree.LatestID++;

            CoreAdapterDeviceNode newNode = new CoreAdapterDeviceNode(nodeToAdd, boardName, nodeToAdd.Name + slotInfo, m_CNNode, m_DeviceTree.LatestID, -1);
            newNode.Create(this);

            // Handlers are attached so later renames and child changes of the new item are tracked
            // like those of items built at startup.
            nodeToAdd.ChildrenModified += this.HardwareTreeItem_ChildrenModified;
            nodeToAdd.NameChanged += this.HardwareItem_NameChanged;

            foreach (Ipc.IHardwareItem child in nodeToAdd.Children)
            {
                newNode.Children.Add(this.AddNode(child));
            }
            // If the CN item itself is re-added, it becomes m_CNNode and loaded applications are
            // added again; AddRTANode inserts into m_CNNode, which at this point is the new node,
            // so the application node comes along with it. SystemExceptions from this step are
            // swallowed.
            if (nodeToAdd.Type.Equals("CN"))
            {
                try
                {
                    m_CNNode = newNode;
                    m_BoardType = m_CNNode.Text;

                    m_CNNode.Text = m_PlatformObjectName + " (IP: " + (this.Address ?? "---") + ")";
                    //Add RTA node now, if exists. In the case of tree node reconstruction
                    //we want to keep the RTA node in the tree as well.
                    IEnumerable<IApplication> loadedApps = this.GetLoadedRealTimeApplications();
                    foreach (IApplication app in loadedApps)
                    {
                        this.AddRTANode(app);
                    }
                }
                catch (System.SystemException)
                {
                }
                    
            }
            return newNode;
        }

        private IEnumerable<IApplication> GetLoadedRealTimeApplications()
        {
            // Returns an empty sequence rather than null when no manager exists, so callers can
            // iterate directly.
            IDownloadManager dwManager = this.GetDownloadManager();
            if (dwManager != null)
            {
                return dwManager.GetLoadedApplications();
            }
            return new torneTec.Common.Foundation.BasicDataStructures.Enumerable.EmptyEnumerable<IApplication>();
        }

        /// <summary>
        /// Add an application to the tree
        /// </summary>
        /// <param name="nodeToAdd">the application item you want to add in to the tree</param>
        private CoreAdapterDeviceNode AddNode(IApplication nodeToAdd)
        {
            // Application nodes get no hardware event handlers; name and text are both the
            // application name, and the parent argument is the CN node.
            m_DeviceTree.LatestID++;
            CoreAdapterDeviceNode newNode = new CoreAdapterDeviceNode(nodeToAdd, nodeToAdd.Name, nodeToAdd.Name, m_CNNode, m_DeviceTree.LatestID, -1);
            newNode.Create(this);
            return newNode;
        }

        private void HardwareTreeItem_ChildrenModified(object sender, Ipc.ChildrenModifiedEventArgs e)
        {
            // Runs under lockObject, like HardwareItem_NameChanged and Dispose.
            lock (this.lockObject)
            {
                Ipc.IHardwareItem hardwareItem = sender as Ipc.IHardwareItem;

                if (this.m_DeviceTree == null)
                    return;

                if (hardwareItem != null)
                {
                    CoreAdapterDeviceNode node = this.m_DeviceTree.SearchNode(hardwareItem, this.m_DeviceTree.Root);
                    if (node != null)
                    {
                        // Removed children are looked up from the root and taken out of this
                        // node's list before the new ones are placed.
                        foreach (Ipc.IHardwareItem childItem in e.RemovedChildren)
                        {
                            CoreAdapterDeviceNode childNode = this.m_DeviceTree.SearchNode(childItem, this.m_DeviceTree.Root);
                            node.Children.Remove(childNode);
                        }
                        // New children are inserted by the number before the first comma in Slot.
                        // The scan stops before the first child with a larger number or an
                        // unparseable slot. Example: existing slots "2" and "5,1" with new slot
                        // "4" give index 1. An unparseable new slot is reported and the node
                        // appended at the end.
                        foreach (Ipc.IHardwareItem childItem in e.NewChildren)
                        {
                            int insertIndex = 0;
                            int newChildSlot = -1;
                            //Insert the new board ordered by increasing slot number
                            if (Int32.TryParse(childItem.Slot.Split(new Char[] { ',' })[0], out newChildSlot))
                            {
                                if (null != node.Children)
                                {
                                    if (node.Children.Count > 0)
                                    {
                                        int tempChildSlot = -1;
                                        for (; insertIndex < node.Children.Count; insertIndex++)
                                        {
                                            // Children without a core tree item are stepped over
                                            // and do not stop the scan.
                                            if (null != node.Children[insertIndex].CoreTreeItem)
                                            {
                                                if (Int32.TryParse(node.Children[insertIndex].CoreTreeItem.Slot.Split(new Char[] { ',' })[0], out tempChildSlot))
                                                {
                                                    if (newChildSlot < tempChildSlot)
                                                    {
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    node.Children.Insert(insertIndex, AddNode(childItem));
                                }
                            }
                            else
                            {
                                this.MessageWrapper.Submit(new Messages.Error_Internal_Exception("Boards slot information has a wrong format."));
                                node.Children.Add(AddNode(childItem));
                            }
                        }

                        // One OnUpdateNode for the parent after all removals and insertions.
                        try
                        {
                            this.OnUpdateNodeEvent(new UpdatePlatformEventArgs(node, true));
                        }
                        catch (System.SystemException)
                        {
                        }
                    }
                }
            }
        }

        private void UnregisterHardwareItemEvents(CoreAdapterDeviceNode node)
        {
            // Recursively detaches both hardware handlers from each node's core item; exceptions
            // while detaching are ignored so the walk still reaches every child.
            if (node == null) return;
            if (node.CoreTreeItem != null)
            {
                try
                {
                    node.CoreTreeItem.NameChanged -= this.HardwareItem_NameChanged;
                    node.CoreTreeItem.ChildrenModified -= this.HardwareTreeItem_ChildrenModified;
                }
                catch (System.Exception)
                {
                }
            }

            foreach (CoreAdapterDeviceNode child in node.Children)
            {
                this.UnregisterHardwareItemEvents(child);
            }
        }
        #endregion

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            // A second Dispose returns at once.
            if (Disposed) return;

            if (disposing)
            {
                // Taking the download lock makes disposal wait for a download running in one of
                // the SteeredDownloadApplication overloads, which hold the same lock for the whole
                // download.
                lock (m_DownloadManagerLockObject)
                {
                    // IDownloadManager doesn't provide the Dispose method, but in Core4.5 and Core5 both
                    // DownloadManager and DLManager are disposable. Since we are disposing of the instance
                    // of IDownloadManager, we unregister the event handlers first.
                    if (m_SteeredDownloadManager != null)
                    {
                        m_SteeredDownloadManager.ApplicationStateChanged -= new EventHandler<DownloadManagement.ApplicationEventArgs>(m_SteeredDownloadManager_ApplicationStateChanged);
                        m_SteeredDownloadManager.DownloadProgressed -= new System.EventHandler<DownloadManagement.DownloadProgressEventArgs>(m_SteeredDownloadManager_DownloadProgressed);
                        ((IDisposable)m_SteeredDownloadManager).Dispose();
                        m_SteeredDownloadManager = null;
                    }
                    // The SDF parser is dropped too, so SDF paths can no longer be resolved.
                    m_SdfParser = null;
                }

                // Second stage under lockObject, shared with AttachToMessageDispatchServer:
                // clearing m_DeviceHandleToUse here makes a late attach thread return without
                // creating COM objects.
                lock (lockObject)
                {
                    if (m_DeviceTree != null)
                    {
                        this.UnregisterHardwareItemEvents(m_DeviceTree.Root);
                    }
                    m_ProgressProvider = null;
                    ShowProgressDelegate = null;

                    // The filter is removed from the manager before the COM reference is released;
                    // after release the object must not be used.
                    if (null != m_FilterManager)
                    {
                        m_FilterManager.RemoveFilter(m_FilterID);

                        Marshal.ReleaseComObject(m_FilterManager);

                        m_FilterManager = null;
                    }

                    // Unadvise is skipped when AdviseByIp never produced an id, and its
                    // COMException is ignored so the dispatcher is still released.
                    if ((null != m_MessageDispatcher))
                    {
                        //dispose the message dispatch server 
                        if (m_FilterID != -1)
                        {
                            try
                            {
                                m_MessageDispatcher.Unadvise(m_FilterID);
                            }
                            catch (System.Runtime.InteropServices.COMException)
                            {
                            }
                        }
                        Marshal.ReleaseComObject(m_MessageDispatcher);
                        m_MessageDispatcher = null;
                    }

                    if (null != m_DeviceHandleToUse)
                    {
                        // The handle is disposed only if its Owner equals s_ManagedByPlatform;
                        // other handles are only detached.
                        m_DeviceHandleToUse.OnSystemInvisible -= handle_OnSystemInvisible;
                        //handle created from hcs,therefore hcs must release it
                        if (object.Equals(m_DeviceHandleToUse.Owner, PlatformManagementConstants.s_ManagedByPlatform))
                        {
                            ((IDisposable)m_DeviceHandleToUse).Dispose();
                        }
                        m_DeviceHandleToUse = null;
                    }

                    if (null != this.pmIOPlatforms)
                    {
                        this.pmIOPlatforms = null;
                    }
                   
 
                    m_DeviceHandleToUse = null;

                    // Both provider events are removed, whichever one Create or detection
                    // attached.
                    if (m_DeviceListProvider != null)
                    {
                        m_DeviceListProvider.ViewChanged -= new EventHandler(m_DeviceListProvider_ViewChanged);
                        m_DeviceListProvider.OnNewDeviceDetected -= m_DeviceListProvider_OnNewDeviceDetected;
                        m_DeviceListProvider = null;
                    }
                }

                // The lazily created low-level connection is deleted with the same G32 generation
                // used in the DeviceHandle getter; errors are ignored.
                if(m_lowLevelDeviceHandle != IntPtr.Zero)
                {
                    try
                    {
                        //delete low-level HW Connection
                        Ipc.LowLevelAccess.HWOperator.Communication.DeleteHWConnection(
                            new Ipc.LowLevelAccess.HWConnection(Ipc.LowLevelAccess.HWGeneration.G32, m_lowLevelDeviceHandle));
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // The base class finishes disposal in both the disposing and the finalizer case.
            base.Dispose(disposing);
        }

        #endregion

        #region public Events

        public event EventHandler<ProgressEventArgs> OnDownloadProgress;

        #endregion public Events

        #region public methods
        /// <summary>
        /// Download driven by an external steerer, used by InternalDownloadRtApplication. It can
        /// return an application already loaded from the same path instead of downloading, and
        /// returns true only for DownloadResult.Success, with the application in the out parameter.
        /// </summary>
        private bool SteeredDownloadApplication(string path, ISteerer steerer, out IApplication application)
        {
            // The download lock is held for the whole call, so Dispose and other downloads wait.
            lock (m_DownloadManagerLockObject)
            {
                application = null;
                string rtaPath = String.Empty;
                DownloadManagement.DownloadResult retResult = DownloadManagement.DownloadResult.ElsReturnCodeFail;
                // The file must exist; an SDF file is resolved to its target, and if that fails
                // rtaPath becomes empty and is still handed on.
                if (File.Exists(path)) //*.rta
                {
                    //changed: rta can also be given directly by path
                    if (!TryGetRTAPath(path, out rtaPath))
                        rtaPath = String.Empty;

                    IDownloadManager dwManager = null;
                    retResult = DownloadManagement.DownloadResult.ElsReturnCodeFail;
                    dwManager = this.GetDownloadManager();
                    if ((dwManager != null))
                    {
                        // The steerer is expected to be a DownloadSteerer, whose Options decide
                        // whether a loaded application is reused.
                        PlatformObjects.DownloadManager.DownloadSteerer downloadSteerer = steerer as PlatformObjects.DownloadManager.DownloadSteerer;
                        // never download the same app that's already loaded
                        if (downloadSteerer.Options.HasFlag(PlatformInterfaces.LoadOption.ReuseAlreadyLoaded))
                        {
                            // Example: with ReuseAlreadyLoaded and a loaded application in state
                            // Running, that application is returned with Success; if Restart is
                            // also set and the state is Unloaded, it is cleared and a new download
                            // follows.
                            application = dwManager.GetLoadedApplication(rtaPath);
                            if (application != null)
                            {
                                if (downloadSteerer.Options.HasFlag(PlatformInterfaces.LoadOption.Restart) && application.State == SimulationState.Unloaded)
                                {
                                    application = null;
                                }
                                else
                                {
                                    retResult = DownloadManagement.DownloadResult.Success;
                                }
                            }
                        }

                        // download if never loaded                            
                        if (application == null)
                        {
                            // The steerer's AutoStart answer is cast to bool and decides whether
                            // the application starts after loading.
                            bool autostart = (bool)steerer.Query("AutoStart");
                            retResult = dwManager.Download(rtaPath,
                                                           DownloadManagement.DownloadTarget.Platform,
                                                           autostart, steerer,
                                                           this.MsgTopologyComparer,
                                                           out application);
                        }
                    }
                    switch (retResult)
                    {
                        case DownloadManagement.DownloadResult.Success:
                            return true;
                        default:
                            return false;
                    }

                }
                else
                {
                    // A missing file is reported as an internal error and returns false.
                    this.MessageWrapper.Submit(new Messages.Error_Internal_Exception("Application download failed. File not found."));
                    return false;
                }
            }
        }

        /// <summary>
        /// Non-interactive download with this adapter as steerer. The flags go into fields that
        /// GetDownloadSteering returns when the manager queries this object under automation, so
        /// they are set before Download is called.
        /// </summary>
        public bool SteeredDownloadApplication(string path, bool autostart, bool ignoreResourceConflict, bool ignoreRunningApplication, DownloadManagement.DownloadProceeding compatibilityBehavior)
        {
            lock (m_DownloadManagerLockObject)
            {
                string rtaPath = String.Empty;
                DownloadManagement.DownloadResult retResult = DownloadManagement.DownloadResult.ElsReturnCodeFail;
                if (File.Exists(path)) //*.rta
                {
                    //Changed: rta can also be given directly by path
                    if (!TryGetRTAPath(path, out rtaPath))
                        rtaPath = String.Empty;

                    this.m_CompatibilityBehavior = compatibilityBehavior;
                    this.m_DownloadIgnoreResouceConflict = ignoreResourceConflict;
                    // Compatibility is not ignored outright; the compatibility query receives the
                    // stored compatibilityBehavior.
                    this.m_DownloadIgnoreCompatibility = false;
                    this.m_DownloadIgnoreApplicationRunning = ignoreRunningApplication;
                    retResult = DownloadManagement.DownloadResult.ElsReturnCodeFail;
                    IDownloadManager dwManager = null;
 
                    dwManager = this.GetDownloadManager();
                    if ((dwManager != null))
                    {
                        // Unlike the steered overload, no loaded application is reused and none is
                        // returned.
                        retResult = dwManager.Download(rtaPath,
                           DownloadManagement.DownloadTarget.Platform,
                           autostart,
                           this,
                           this.MsgTopologyComparer);
                    }

                    switch (retResult)
                    {
                        case DownloadManagement.DownloadResult.Success:
                            return true;
                        default:
                            return false;
                    }

                }
                else
                {
                    this.MessageWrapper.Submit(new Messages.Error_Internal_Exception("Application download failed. File not found."));
                    return false;
                }
            }
        }

        /// <summary>
        /// Interactive download: no file check and no SDF resolution, so path must already be the
        /// application path. A fresh MessageHandlerBase, initialized with this adapter's module
        /// numbers, shows a failure or success message; other results show nothing and return
        /// false, as does a missing manager.
        /// </summary>
        public bool SteeredDownloadApplication(string path, bool autostart)
        {
            bool retBool = false;
            IDownloadManager dwManager = this.GetDownloadManager();
            DownloadManagement.DownloadResult retResult;
            if (dwManager != null)
            {
                lock (m_DownloadManagerLockObject)
                {
                    retResult = dwManager.Download(path,
                        DownloadManagement.DownloadTarget.Platform,
                        autostart,
                        this,
                        this.MsgTopologyComparer);

                    MessageHandlerBase msgHandler = new MessageHandlerBase();
                    msgHandler.InitializeMessageHandler(this.MessageWrapper.MainModuleNumber,
                                                        this.MessageWrapper.SubModuleNumber,
                                                        this.MessageWrapper.ModuleName);
                    switch (retResult)
                    {
                        case DownloadManagement.DownloadResult.ElsReturnCodeFail:
                            string boardName = this.GetDeviceName();
                            IMessage returnedType = msgHandler.SubmitMessage(new Pmcam.IDS_LOAD_APPLICATION_FAILED(path, boardName), null);
                            msgHandler.DisplayMessages(returnedType, null, null);
                            retBool = false;
                            break;
                        case DownloadManagement.DownloadResult.Success:
                            string bName = this.GetDeviceName();
                            IMessage returnType = msgHandler.SubmitMessage(new Pmcam.IDS_LOAD_APPLICATION_SUCCEEDED(path, bName), null);
                            msgHandler.DisplayMessages(returnType, null, null);
                            retBool = true;
                            break;
                    }
                }
            }
            return retBool;
        }

        public bool DownloadRtApplicationWithDialogs(string targetPath, bool startApplication)
        {
            // Alias for the interactive overload.
            return this.SteeredDownloadApplication(targetPath, startApplication);
        }

        #endregion

        #region private methods
        private void UpdateProgressbar(ProgressEventArgs e)
        {
            // Nothing is shown while the automation flag is set.
            if (torneTec.Common.Automation.AutomationFlag.IsAutomated)
            {
                return;
            }

            switch (e.status)
            {
                case ProgressEventArgs.DownloadStatus.Running:
                    int p = e.progress;
                    // Progress 1 opens a new global progress with the download title and message;
                    // any other Running value updates text and percentage. Finished and Failed
                    // both update the text and close the bar. Example: Running 1, 40, 80 and then
                    // Finished open the bar, update it twice and close it.
                    if (p == 1)
                    {
                        m_ProgressProvider.StartNewGlobalProgress(torneTec.PlatformManagement.CoreAdapter.Resources.Contents.IDS_DOWNLOADPROGRESS_TITLE, e.description);
                    }
                    else
                    {
                        m_ProgressProvider.ChangeDescription(e.description);
                        m_ProgressProvider.Progress(p);
                    }
                    break;

                case ProgressEventArgs.DownloadStatus.Finished:
                    m_ProgressProvider.ChangeDescription(e.description);
                    m_ProgressProvider.CloseProgressbar();
                    break;

                case ProgressEventArgs.DownloadStatus.Failed:
                    m_ProgressProvider.ChangeDescription(e.description);
                    m_ProgressProvider.CloseProgressbar();
                    break;
            }
        }

        private void m_DeviceListProvider_OnNewDeviceDetected(object sender, DeviceDetectedEventArgs e)
        {
            // Only adapters created from a device link react; the detected handle must equal the
            // one the provider finds for that link.
            if (m_DeviceLink == null)
                return;

            ICommonDeviceHandle deviceHandle = m_DeviceListProvider.FindDeviceHandle(m_DeviceLink);
            if (e.DeviceHandle.Equals(deviceHandle))
            {
                // A handle that is not an IHilDeviceHandle is ignored and the adapter keeps
                // waiting.
                m_DeviceHandleToUse = e.DeviceHandle as IHilDeviceHandle;
                if (null != m_DeviceHandleToUse)
                {
                    // Same setup as Create's handle branch; then the listener switches from
                    // detection to view changes, and OnRecreate tells subscribers the tree was
                    // rebuilt.
                    m_DeviceHandleToUse.OnSystemInvisible += handle_OnSystemInvisible;
                    this.InitDeviceTree();
                    ThreadStart ts = new ThreadStart(AttachToMessageDispatchServer);
                    Thread thr = new Thread(ts);
                    thr.Start();

                    m_DeviceListProvider.ViewChanged += new EventHandler(m_DeviceListProvider_ViewChanged);
                    m_DeviceListProvider.OnNewDeviceDetected -= m_DeviceListProvider_OnNewDeviceDetected;
                    OnRecreateEvent();
                }
            }
        }

        private void m_DeviceListProvider_ViewChanged(object sender, EventArgs e)
        {
            // Only adapters with a device handle rebuild.
            if (null == m_DeviceHandleToUse)
                return;

            // The active view is read first and used only for the message at the end.
            InventoryView activeView = m_DeviceListProvider.ActiveView;
            if (m_DeviceTree != null)
            {
                // Old tree items lose their handlers before the rebuild, so they no longer call
                // into this adapter.
                this.UnregisterHardwareItemEvents(m_DeviceTree.Root);
            }
            this.InitDeviceTree();
            OnRecreateEvent();

            // InitDeviceTree does not add application nodes, so loaded applications are re-added
            // here when a CN node exists.
            if (m_CNNode != null)
            {
                foreach (IApplication app in this.GetLoadedRealTimeApplications())
                {
                    this.AddRTANode(app);
                }
            }

            if (this.MessageWrapper != null)
            {
                string viewName;
                if (activeView == InventoryView.HardwareView)
                {
                    viewName = Resources.Contents.IDS_HARDWARE_VIEW;
                }
                else
                {
                    viewName = Resources.Contents.IDS_NETWORK_VIEW;
                }
                // The view name comes from resources: IDS_HARDWARE_VIEW for the hardware view and
                // IDS_NETWORK_VIEW for any other view.
                this.MessageWrapper.SubmitAndForget(new Messages.InventoryViewChanged(viewName));
            }
        }

        /// <summary>
        /// Resolves an SDF file to its application file; other paths are returned unchanged.
        /// </summary>
        private bool TryGetRTAPath(string appPath, out string rtaPath)
        {
            // The extension check ignores case, so "run.SDF" and "run.sdf" both go to the parser
            // while "run.x" is returned unchanged with true. Without a parser an SDF path yields
            // false with rtaPath null and an error message.
            rtaPath = null;
            if (string.Equals(Path.GetExtension(appPath), ".sdf", StringComparison.OrdinalIgnoreCase))
            {
                if (m_SdfParser != null)
                {
                    rtaPath = m_SdfParser.GetTargetPath(appPath);
                    return true;
                }
                this.MessageWrapper.Submit(new Messages.Error_Internal_Exception("Feature sdfParser not found"));
                return false;
            }
            rtaPath = appPath;
            return true;
        }
        #endregion

        #region device node handling

        internal override string GetNodeType(CoreAdapterDeviceNode node)
        {
            // Nodes without a core tree item report an empty type.
            if (node.CoreTreeItem != null)
            {
                return node.CoreTreeItem.Type;
            }
            return "";
        }

        internal override bool SetNodeName(CoreAdapterDeviceNode node, string typeString)
        {
            // Only the system node gets a generated name, "Device_" plus device id and node id,
            // for example "Device_3_0" for device 3 and node 0; false leaves other types as they
            // are.
            if (typeString == "HilSystem")
            {
                node.Name = string.Concat("Device_", m_DeviceID.ToString(), "_", node.Id);
                return true;
            }
            return false;
        }

        internal override bool SetActiveIcon(CoreAdapterDeviceNode node, string typeString)
        {
            // The normal icon is applied only when FirmwareOK; false leaves the active icon
            // unchanged.
            if (node.FirmwareOK)
            {
                node.ActiveIcon = node.Icon;
                return true;
            }
            return false;
        }

        internal override void SetContextMenuItemFunctors(CoreAdapterDeviceNode node, PlatformMenuItem<PlatformManagerCoreAdapterContextMenuNode> item, PlatformManagerCoreAdapterContextMenuNode menuNode)
        {
            // Menu nodes of type 2 are only enabled and get no command, text, image or handler.
            if (2 == menuNode.Type)
            {
                item.SetEnabled(e => true);
                return;
            }

            // The other entries share command id 1 and get lambdas capturing node and menuNode, so
            // text, image and enabled state are worked out each time they are asked for, and a
            // click goes to InvokeMenuCommand with the same pair.
            item.SetCommandId(e => 1);
            item.SetDisplayText(e => this.GetMenuDisplayText(menuNode));
            item.SetMenuImage(e => this.GetMenuImage(menuNode));
            item.SetEnabled(e => this.IsMenuItemEnabled(node, menuNode));
            item.InvokeMenuHandler = (menuItem, obj) => this.InvokeMenuCommand(node, menuNode);
        }

        private string GetMenuDisplayText(PlatformManagerCoreAdapterContextMenuNode menuNode)
        {
            // menuNode.Text serves as a resource key; if no resource exists, the key itself is
            // shown.
            string text = Resources.Contents.ResourceManager.GetString(menuNode.Text);
            if (text != null)
            {
                return text;
            }
            return menuNode.Text;
        }

        private System.Drawing.Image GetMenuImage(PlatformManagerCoreAdapterContextMenuNode menuNode)
        {
            // properties command
            if (menuNode.CmdId == 5)
            {
                // Only command 5 gets an image, icon 1 from the "PlatformIcons" feature; without
                // that feature no image is shown.
                IPlatformIconProvider iconProvider = this.FeatureManager.GetFeature("PlatformIcons") as IPlatformIconProvider;
                if (iconProvider != null)
                {
                    return iconProvider.GetMenuIcon(1);
                }
            }
            return null;
        }

        private bool IsMenuItemEnabled(CoreAdapterDeviceNode node, PlatformManagerCoreAdapterContextMenuNode menuNode)
        {
            // Command 1 is always enabled, 2 only for a running application, 3 only for a stopped
            // one, 4 for any node holding an application, and unknown ids are enabled. Example: an
            // application in state Loaded leaves 2 and 3 disabled and 1 and 4 enabled.
            bool enabled = false;
            switch (menuNode.CmdId)
            {
                // load application
                case 1:
                    enabled = true;
                    break;
                // stop application
                case 2:
                    IApplication runningApp = node.CoreObject as IApplication;
                    if (runningApp != null && runningApp.State == SimulationState.Running)
                    {
                        enabled = true;
                    }
                    break;
                // start application
                case 3:
                    IApplication stoppedApp = node.CoreObject as IApplication;
                    if (stoppedApp != null && stoppedApp.State == SimulationState.Stopped)
                    {
                        enabled = true;
                    }
                    break;
                // unload application
                case 4:
                    IApplication loadedApp = node.CoreObject as IApplication;
                    if (loadedApp != null)
                    {
                        enabled = true;
                    }
                    break;
                default:
                    enabled = true;
                    break;
            }
            return enabled;
        }

        private object InvokeMenuCommand(CoreAdapterDeviceNode node, PlatformManagerCoreAdapterContextMenuNode menuNode)
        {
            switch (menuNode.CmdId)
            {
                // load application
                case 1:
                    // The dialog wrapper comes from the object factory; the finally block destroys
                    // it even if loading throws.
                    DSCFileDialogWrapper fileDialog = m_ObjFactory.CreateFromQualifiedName<DSCFileDialogWrapper>(ObjectFactoryTypeNames.FileDialogWrapper, false);
                    try
                    {
                        if (fileDialog != null)
                        {
                            fileDialog.CreateFileDialog(true, Resources.Contents.IDS_DEVICEFILTER_FILEEXT);
                            fileDialog.SetInitialDirectory(appSettingsPath);
                            DialogResult dialogResult = fileDialog.ShowDialog();
                            if (dialogResult == DialogResult.OK)
                            {
                                // Only the first selected file is used.
                                FileInfo selectedFile = new FileInfo(fileDialog.SelectedFiles[0]);
                                // The adapter may be disposed while the dialog is open; then a
                                // separate message wrapper, disposed right after use, reports that
                                // the download could not start.
                                if (this.Disposed)
                                {
                                    using (torneTec.Common.MessageHandler.MessageWrapper.MessageWrapper messageWrapper = new torneTec.Common.MessageHandler.MessageWrapper.MessageWrapper(
                                        PlatformManagementConstants.s_PlatformManagement, this.GetSubModuleNumber(), PlatformManagementConstants.GetComponentName()))
                                    {
                                        messageWrapper.Submit(new Messages.IDS_START_DOWNLOAD_FAILED_ON_DISCONNECT(selectedFile.FullName, this.GetDeviceName()));
                                    }
                                }
                                else
                                {
                                    string rtaPath;
                                    // The SDF is resolved here because the interactive overload
                                    // does not resolve paths, and the application is not started
                                    // after loading.
                                    if (this.TryGetRTAPath(selectedFile.FullName, out rtaPath))
                                    {
                                        this.SteeredDownloadApplication(rtaPath, false);
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (fileDialog != null)
                        {
                            fileDialog.Destroy();
                        }
                    }
                    break;
                // stop application
                case 2:
                    // Stop, start and unload act only on nodes with an ApplicationItem and report
                    // success or failure with the device name.
                    if (node.ApplicationItem != null)
                    {
                        IDownloadManager stopManager = this.GetDownloadManager();
                        if (stopManager != null)
                        {
                            if (stopManager.StopApplication(node.ApplicationItem))
                            {
                                this.MessageWrapper.Submit(new Messages.IDS_STOP_APP_SUCCEEDED(node.ApplicationItem.Name, this.GetDeviceName()));
                            }
                            else
                            {
                                this.MessageWrapper.Submit(new Messages.IDS_STOP_APP_FAILED(node.ApplicationItem.Name, this.GetDeviceName()));
                            }
                        }
                    }
                    break;
                // start application
                case 3:
                    if (node.ApplicationItem != null)
                    {
                        IDownloadManager startManager = this.GetDownloadManager();
                        if (startManager != null)
                        {
                            if (startManager.StartApplication(node.ApplicationItem))
                            {
                                this.MessageWrapper.Submit(new Messages.IDS_START_APPLICATION_SUCCEEDED(node.ApplicationItem.Name, this.GetDeviceName()));
                            }
                            else
                            {
                                this.MessageWrapper.Submit(new Messages.IDS_START_APPLICATION_FAILED(node.ApplicationItem.Name, this.GetDeviceName()));
                            }
                        }
                    }
                    break;
                // unload application
                case 4:
                    if (node.ApplicationItem != null)
                    {
                        // Unloading asks first; only a Yes answer calls UnloadApplcation.
                        DialogResultCode answer = (DialogResultCode)this.MessageWrapper.Submit(
                            new Messages.Question_ApplicationUnload(node.ApplicationItem.Name, node.ApplicationItem.State.ToString()));
                        if (answer == DialogResultCode.Yes)
                        {
                            this.UnloadApplcation(node.ApplicationItem);
                        }
                    }
                    break;
                // properties
                case 5:
                    IPropertyPagesProvider propertyPages = this.FeatureManager.GetFeature(PlatformManagementConstants.s_FeatureProviderPropertyPages) as IPropertyPagesProvider;
                    if (propertyPages != null)
                    {
                        // The dialog title is the platform object name followed by the localized
                        // properties text.
                        propertyPages.dialogTitle = string.Concat(this.PoName, " ", Resources.Contents.IDS_PROPERTIES);
                        propertyPages.ShowModalPropertyPages(this, node.Name);
                    }
                    break;
                // update firmware
                case 9:
                    // The firmware update is handed to the provider with this adapter; without the
                    // feature nothing happens.
                    IUpdateFirmwareProvider firmwareProvider = this.FeatureManager.GetFeature(PlatformManagementConstants.UpdateFirmwareProvider) as IUpdateFirmwareProvider;
                    if (firmwareProvider != null)
                    {
                        firmwareProvider.UpdateFirmware(this);
                    }
                    break;
            }
            // Returns null for every command.
            return null;
        }

        public override object SystemRoot
        {
            get
            {
                // Returns the first node whose core item is of type "HilSystem", or the root when
                // there is none; m_DeviceTree must not be null here.
                CoreAdapterDeviceNode systemNode = m_DeviceTree.SearchNodeByFilter(
                    x => x.CoreTreeItem != null && x.CoreTreeItem.Type == "HilSystem", m_DeviceTree.Root);
                if (systemNode != null)
                {
                    return systemNode;
                }
                return m_DeviceTree.Root;
            }
        }

        #endregion

        #region ISteerer methods

        public bool StartApplication(string name)
        {
            // Name-based start and stop from ISteerer reuse the automation methods, which run on
            // the STA invoker's thread.
            return StartRtApplication(name);
        }

        public bool StopApplication(string name)
        {
            return StopRtApplication(name);
        }

        public object Query(string name, params object[] args)
        {
            // Under automation every query is answered from the stored flags by
            // GetDownloadSteering, without dialogs. Otherwise the three known query names show a
            // dialog, and any other name returns the zero value of DownloadProceeding.
            if (torneTec.Common.Automation.AutomationFlag.IsAutomated)
            {
                return this.GetDownloadSteering(name);
            }

            switch (name)
            {
                case "HardwareCompatibilityWarning":
                    {
                        // Expects exactly two arguments, the incompatibility class and the
                        // application path; with any other count the zero value of
                        // DownloadProceeding is returned.
                        if (args.Length == 2)
                        {
                            IncompatibilityClasses incompatibilityClass = (IncompatibilityClasses)args[0];
                            string appPath = args[1]as string;
                            torneTec.Common.MessageHandler.MessageWrapper.IContext compwarning = null;
                            // Each incompatibility class picks its own warning text; unknown
                            // classes use the general partly-compatible message.
                            switch (incompatibilityClass)
                            {
                                case IncompatibilityClasses.Partly_Compatible_IO_Warning:
                                    compwarning = this.MessageWrapper.CreateLazyContext(
                                        new IDS_APPLICATION_PARTLY_COMPATIBILITY_INCOMPIO(
                                            appPath, this.GetDeviceName()));
                                    break;
                                case IncompatibilityClasses.Partly_Compatible_Variables_Warning:
                                    compwarning = this.MessageWrapper.CreateLazyContext(
                                        new IDS_APPLICATION_PARTLY_COMPATIBILITY_MISSINGIO(
                                            appPath, this.GetDeviceName()));
                                    break;
                                case IncompatibilityClasses.Partly_Compatible_IO_and_Variables_Warning:
                                    compwarning = this.MessageWrapper.CreateLazyContext(
                                        new IDS_APPLICATION_PARTLY_COMPATIBILITY_INCOMPMISSINGIO(
                                            appPath, this.GetDeviceName()));
                                    break;
                                default:
                                    compwarning = this.MessageWrapper.CreateLazyContext(
                                        new IDS_APPLICATION_PARTLY_COMPATIBILITY(
                                            appPath, this.GetDeviceName()));
                                    break;
                            }

                            // Messages collected by the topology comparer are submitted before the
                            // warning is shown.
                            if (this.MsgTopologyComparer != null)
                            {
                                this.MsgTopologyComparer.SubmitMessages();
                            }

                            // The context is disposed after the answer is read. No maps to Cancel,
                            // Yes and OK to Proceed, any other answer to the zero value.
                            DialogResultCode returnValue = (DialogResultCode)compwarning.Show();
                            ((IDisposable)compwarning).Dispose();

                            switch (returnValue)
                            {
                                case DialogResultCode.No:
                                    return DownloadManagement.DownloadProceeding.Cancel;
                                case DialogResultCode.Yes:
                                    return DownloadManagement.DownloadProceeding.Proceed;
                                case DialogResultCode.OK:
                                    return DownloadManagement.DownloadProceeding.Proceed;
                            }
                        }
                        return default(DownloadManagement.DownloadProceeding);
                    }
                case "ApplicationAlreadyLoaded":
                    {
                        IApplication app = null;
                        // The first argument may be a list, whose first entry is taken, or a
                        // single application. The application is stored in
                        // temp_duplicateApplication and true is returned without asking.
                        if (args.Length > 0)
                        {
                            List<IApplication> apps = args[0] as List<IApplication>;
                            if (apps != null)
                            {
                                app = apps[0];
                            }
                            IApplication a = args[0] as IApplication;
                            if (a != null)
                            {
                                app = a;
                            }

                        }
                        this.temp_duplicateApplication = app;
                        return true;
                    }

                case "ApplicationConflictWarning":
                    {
                        // Name and state come from the first argument in the same list-or-single
                        // form; without arguments both stay empty. Only an OK answer returns true.
                        string appName = "";
                        string appState = "";

                        if (args.Length > 0)
                        {
                            List<IApplication> apps = args[0] as List<IApplication>;
                            if (apps != null)
                            {
                                appName = apps[0].Name;
                                appState = apps[0].State.ToString();
                            }
                            IApplication a = args[0] as IApplication;
                            if (a != null)
                            {
                                appName = a.Name;
                                appState = a.State.ToString();
                            }
                        }
                        Messages.IDS_APPLICATION_RESOURCE_CONFLICT appConflict = new IDS_APPLICATION_RESOURCE_CONFLICT(appName, appState,
                            this.GetDeviceName());

                        DialogResultCode returnValue = (DialogResultCode)this.MessageWrapper.Submit(appConflict);
                        if (returnValue == DialogResultCode.OK)
                            return true;
                        return false;
                    }
                default:
                    return default(DownloadManagement.DownloadProceeding);
            }
        }

        private object GetDownloadSteering(string name)
        {
            // Comparer messages are submitted before answering, as on the interactive
            // compatibility path.
            if (this.MsgTopologyComparer != null)
            {
                this.MsgTopologyComparer.SubmitMessages();
            }

            // Unknown names get true. Example: after the overload with ignoreResourceConflict
            // true, ignoreRunningApplication false and behavior Cancel, the compatibility query
            // returns Cancel, the already-loaded query false and the conflict query true.
            object result = true;
            switch (name)
            {
                case "HardwareCompatibilityWarning":
                    result = this.m_DownloadIgnoreCompatibility ? DownloadManagement.DownloadProceeding.Proceed : this.m_CompatibilityBehavior;
                    break;
                case "ApplicationAlreadyLoaded":
                    result = this.m_DownloadIgnoreApplicationRunning;
                    break;
                case "ApplicationConflictWarning":
                    result = this.m_DownloadIgnoreResouceConflict;
                    break;
            }
            return result;
        }

        public object QueryValue(ISteerer parentSteerer, string name, ICollection args)
        {
            // Forwards to the parent steerer with the collection copied into an object array; a
            // null parent throws.
            if (parentSteerer == null)
                throw new System.ArgumentNullException("parentSteerer");

            return parentSteerer.Query(name, new System.Collections.ArrayList(args).ToArray());
        }

        public object QueryValue(string name, ICollection args)
        {
            // Same forwarding, answered by this adapter's own Query.
            return this.Query(name, new System.Collections.ArrayList(args).ToArray());
        }

        /// <summary>
        /// The ISteerer notification methods are empty; errors, infos, traces and warnings sent
        /// through them are dropped.
        /// </summary>
        public void Error(ISteerer parentSteerer, string name, params object[] args) { }

        public void Info(ISteerer parentSteerer, string name, params object[] args) { }

        public void Trace(string name, params object[] args) { }

        public void Warning(ISteerer parentSteerer, string name, params object[] args) { }

        public void Error(string name, params object[] args) { }

        public void Info(string name, params object[] args) { }

        public void Trace(ISteerer parentSteerer, string name, params object[] args) { }

        public void Warning(string name, params object[] args) { }

        #endregion

        #region IDeviceHandleSupportingPlatform interface implementation
        public override object GetDevicePreferencesDialog()
        {
            // Returns the panel built in Create.
            return m_DevicePrefCtrl.Control;
        }

        public override void CancelDevicePreferences()
        {
            // Resets the checkbox, found by name anywhere in the panel, to the stored preference,
            // so an aborted edit is discarded.
            if (m_DevicePrefCtrl.Control.Controls.Count > 0)
            {
                Control[] ctrlArray = m_DevicePrefCtrl.Control.Controls.Find("Checkbox_IOCircuit", true);
                CheckBox chkBox = (CheckBox)ctrlArray[0];
                if (chkBox != null)
                {
                    chkBox.Checked = m_DevicePrefCtrl.Check_IOCircuit;
                }
            }
        }

        public override void CommitDevicePreferences()
        {
            // Writes the checkbox state back into the stored preference.
            if (m_DevicePrefCtrl.Control.Controls.Count > 0)
            {
                Control[] ctrlArray = m_DevicePrefCtrl.Control.Controls.Find("Checkbox_IOCircuit", true);
                CheckBox chkBox = (CheckBox)ctrlArray[0];
                if (chkBox != null)
                {
                    m_DevicePrefCtrl.Check_IOCircuit = chkBox.Checked;
                }
            }
        }

        public override string GetDeviceName()
        {
            // The system item's name, set by InitDeviceTree and by renames; empty until a tree has
            // been built. Messages use it to name the device.
            return m_SystemName;
        }

        private void handle_OnSystemInvisible(object sender, EventArgs e)
        {
            // When the device disappears, the platform object manager is asked to destroy the
            // platform registered under m_PlatformObjectName; errors are ignored.
            if (null != this.FeatureManager)
            {
                try
                {
                    IPlatformObjectManager platformObjMgr = this.FeatureManager.GetPlatformObjectAccess() as IPlatformObjectManager;
                    if (platformObjMgr != null)
                    {
                        platformObjMgr.DestroyPlatform(m_PlatformObjectName);
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }
                
        public override event System.EventHandler<EventArgs> OnRecreate
        {
            add
            {
                // Lock-free add: read the handler list, combine, and publish with CompareExchange
                // only if the field still holds what was read; otherwise retry with the newer
                // value. Example: if two threads add at once, one exchange fails and that thread
                // recombines with the other's result, so neither handler is lost.
                EventHandler<EventArgs> prevHandler = m_RecreateEvent;
                EventHandler<EventArgs> assumedHandler;

                do
                {
                    assumedHandler = prevHandler;
                    EventHandler<EventArgs> newHandler = (EventHandler<EventArgs>)Delegate.Combine(assumedHandler, value);
                    prevHandler = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(
                        ref m_RecreateEvent, newHandler, assumedHandler);
                } while (prevHandler != assumedHandler);
            }
            remove
            {
                // Removal uses the same retry loop with Delegate.Remove.
                EventHandler<EventArgs> prevHandler = m_RecreateEvent;
                EventHandler<EventArgs> assumedHandler;

                do
                {
                    assumedHandler = prevHandler;
                    EventHandler<EventArgs> newHandler = (EventHandler<EventArgs>)Delegate.Remove(assumedHandler, value);
                    prevHandler = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(
                        ref m_RecreateEvent, newHandler, assumedHandler);
                } while (prevHandler != assumedHandler);
            }
        }
                
        public override event System.EventHandler<EventArgs> OnUpdate
        {
            add
            {
                // Same compare-exchange loop as OnRecreate, for the OnUpdate list.
                EventHandler<EventArgs> prevHandler = m_UpdateEvent;
                EventHandler<EventArgs> assumedHandler;

                do
                {
                    assumedHandler = prevHandler;
                    EventHandler<EventArgs> newHandler = (EventHandler<EventArgs>)Delegate.Combine(assumedHandler, value);
                    prevHandler = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(
                        ref m_UpdateEvent, newHandler, assumedHandler);
                } while (prevHandler != assumedHandler);
            }
            remove
            {
                EventHandler<EventArgs> prevHandler = m_UpdateEvent;
                EventHandler<EventArgs> assumedHandler;

                do
                {
                    assumedHandler = prevHandler;
                    EventHandler<EventArgs> newHandler = (EventHandler<EventArgs>)Delegate.Remove(assumedHandler, value);
                    prevHandler = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(
                        ref m_UpdateEvent, newHandler, assumedHandler);
                } while (prevHandler != assumedHandler);
            }
        }

        public override event EventHandler<UpdatePlatformEventArgs> OnUpdateNode
        {
            add
            {
                // Same compare-exchange loop, for the OnUpdateNode list.
                EventHandler<UpdatePlatformEventArgs> prevHandler = m_UpdateNodeEvent;
                EventHandler<UpdatePlatformEventArgs> assumedHandler;

                do
                {
                    assumedHandler = prevHandler;
                    EventHandler<UpdatePlatformEventArgs> newHandler = (EventHandler<UpdatePlatformEventArgs>)Delegate.Combine(assumedHandler, value);
                    prevHandler = System.Threading.Interlocked.CompareExchange<EventHandler<UpdatePlatformEventArgs>>(
                        ref m_UpdateNodeEvent, newHandler, assumedHandler);
                } while (prevHandler != assumedHandler);
            }
            remove
            {
                EventHandler<UpdatePlatformEventArgs> prevHandler = m_UpdateNodeEvent;
                EventHandler<UpdatePlatformEventArgs> assumedHandler;

                do
                {
                    assumedHandler = prevHandler;
                    EventHandler<UpdatePlatformEventArgs> newHandler = (EventHandler<UpdatePlatformEventArgs>)Delegate.Remove(assumedHandler, value);
                    prevHandler = System.Threading.Interlocked.CompareExchange<EventHandler<UpdatePlatformEventArgs>>(
                        ref m_UpdateNodeEvent, newHandler, assumedHandler);
                } while (prevHandler != assumedHandler);
            }
        }

        public string Address
        {
            get
            {
                // Takes the text address from the handle's link info, or from m_DeviceLink before
                // the device is found; null when neither gives one. The handle's link info is cast
                // directly, so it must be an IIpv4Info, while an m_DeviceLink that is not an
                // Ipv4Info yields null.
                string str = null;

                if (null != m_DeviceHandleToUse)
                {
                    Ipc.ComAccess.IIpv4Info ipv4Info = (Ipc.ComAccess.IIpv4Info)m_DeviceHandleToUse.LinkInfo;

                    if (null != ipv4Info)
                        str = ipv4Info.AddressText;
                }
                else if (null != this.m_DeviceLink)
                {
                    Ipc.Ipv4Info link = (m_DeviceLink as Ipc.Ipv4Info);
                    if (null != link)
                    {
                        str = link.AddressText;
                    }
                }

                return str;
            }
        }

        public string BoardName
        {
            get
            {
                // Null until a device handle exists.
                if (null != m_DeviceHandleToUse)
                {
                    return m_DeviceHandleToUse.BoardName;
                }
                return null;
            }
        }

        public IntPtr DeviceHandle
        {
            get
            {
                // The low-level connection is created once: while it is IntPtr.Zero and a handle
                // exists, a G32 connection is opened from the serial number and the parsed
                // Address. A failure is ignored and leaves Zero, so the next read tries again;
                // Dispose deletes the handle.
                if (null != m_DeviceHandleToUse && m_lowLevelDeviceHandle == IntPtr.Zero)
                {

                    uint serial = m_DeviceHandleToUse.SerialNumber;

                    Ipc.ComAccess.IIpv4Info ipv4Info = m_DeviceHandleToUse.LinkInfo as Ipc.ComAccess.IIpv4Info;
                    if (null != ipv4Info)
                    {
                        try
                        {
                            //create new low-level HW Connection
                            Ipc.LowLevelAccess.HWConnection conn = Ipc.LowLevelAccess.HWOperator.Communication.CreateHWConnection(
                                Ipc.LowLevelAccess.HWGeneration.G32, serial, System.Net.IPAddress.Parse(this.Address));
                            m_lowLevelDeviceHandle = conn.LowLevelHandle;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                return m_lowLevelDeviceHandle;
            }
        }
        #endregion // IDeviceHandleSupportingPlatform interface implementation

        #region IRTApplicationSupportingPlatform interface implementation

        /// <summary>
        /// Returns the automation object of a loaded application: the one handed out before, if it stands for it.
        /// </summary>
        private ControllableRealTimeApplication GetControllableRta(IApplication application)
        {
            // Only one wrapper is cached: it is reused while it Wraps the requested application
            // and replaced otherwise. Example: asking for A, A, B, A creates wrappers for A, B and
            // then A again.
            if (m_ControllableRta == null || !m_ControllableRta.Wraps(application))
            {
                m_ControllableRta = new ControllableRealTimeApplication(this, application);
            }
            return m_ControllableRta;
        }

        private PlatformInterfaces.IControllableRealTimeApplication InternalDownloadRtApplication(string targetPath, ISteerer steerer)
        {
            // On the invoker's thread the download runs directly; from other threads the same
            // method is called again through STAInvoker.Call, where InvokeRequired is false.
            // Returns null when the download fails.
            if (!STAInvoker.InvokeRequired)
            {
                ControllableRealTimeApplication controllableRta = null;
                IApplication coreRta;
                bool isDownloaded = this.SteeredDownloadApplication(
                      targetPath, steerer, out coreRta);
                if (isDownloaded)
                {
                    controllableRta = GetControllableRta(coreRta);
                }

                return controllableRta;
            }

            return STAInvoker.Call(new STAInvoker.STACallWrapper<PlatformInterfaces.IControllableRealTimeApplication, string, ISteerer>(
                (_targetPath, _steerer) =>
                {
                    return this.InternalDownloadRtApplication(_targetPath, _steerer);
                }), targetPath, steerer);
        }

        public IRealTimeApplication LoadRTApplication(string applicationFullPath, PlatformInterfaces.LoadOption options)
        {
            // The steerer carries the load options, this adapter's message wrapper and this
            // adapter as parent, and shares the adapter's topology comparer.
            PlatformObjects.DownloadManager.DownloadSteerer steerer = new PlatformObjects.DownloadManager.DownloadSteerer(options, this.MessageWrapper, this);
            steerer.MessageTopologyComparer = this.MsgTopologyComparer;
            return this.InternalDownloadRtApplication(applicationFullPath, steerer);
        }

        public IRealTimeApplications RTApplications
        {
            get
            {
                // A new collection is built on each read, holding wrappers from GetControllableRta
                // for the applications loaded at that moment; it stays empty when no manager
                // exists.
                PlatformObjects.RealTimeApplications rtApplications = new PlatformObjects.RealTimeApplications();
                IDownloadManager dwManager = this.GetDownloadManager();
                if (dwManager != null)
                {
                    ICollection<IApplication> loadedApps = dwManager.GetLoadedApplications();
                    foreach (IApplication app in loadedApps)
                    {
                        rtApplications.RTApplications.Add(GetControllableRta(app));
                    }
                }
                return rtApplications;
            }
        }
        #endregion // IRTApplicationSupportingPlatform interface implementation

        #region IPmSCALEXIOPlatform - Properties

        public string SerialNumber
        {
            get
            {

                // Serial number formatted with the invariant culture; null without a device
                // handle.
                if (null != this.m_DeviceHandleToUse)
                {

                    return this.m_DeviceHandleToUse.SerialNumber.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    return null;
                }
            }
        }

        public string MACAddress
        {
            get
            {
                if (null != this.m_DeviceHandleToUse)
                {
                    return this.m_DeviceHandleToUse.MacAddress;
                }
                else
                {
                    return null;
                }
            }
        }

        public string BoardType
        {
            get
            {
                // The CN node's original text; null until a tree with a CN node has been built.
                return m_BoardType;
            }
        }

        public string AliasName
        {
            get
            {
                if (null != this.m_DeviceHandleToUse)
                {
                    return this.m_DeviceHandleToUse.AliasName;
                }
                else
                {
                    return null;
                }
            }
        }

        public bool StartRtApplication(string targetName)
        {
            // On the invoker's thread the application is looked up by exact Name among the loaded
            // ones and started inside an AutomationFlag(true) scope; false when no such
            // application or manager exists. Other threads re-enter through STAInvoker.Call.
            if (!STAInvoker.InvokeRequired)
            {
                bool retVal = false;

                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    IDownloadManager dwManager = this.GetDownloadManager();
                    IEnumerable<IApplication> loadedApps = this.GetLoadedRealTimeApplications();
                    IApplication loadedApp = loadedApps.FirstOrDefault(x => x.Name == targetName);
                    if (loadedApp != null && dwManager != null)
                    {
                        retVal = dwManager.StartApplication(loadedApp);
                    }
                    else
                    {
                        retVal = false;
                    }
                }

                return retVal;
            }

            return STAInvoker.Call(new STAInvoker.STACallWrapper<bool, string>(
                    (_targetName) =>
                    {
                        return this.StartRtApplication(_targetName);
                    }), targetName);
        }

        public bool StopRtApplication(string targetName)
        {
            // Mirror of StartRtApplication for stopping.
            if (!STAInvoker.InvokeRequired)
            {
                bool retVal = false;

                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    IDownloadManager dwManager = this.GetDownloadManager();
                    IEnumerable<IApplication> loadedApps = this.GetLoadedRealTimeApplications();
                    IApplication loadedApp = loadedApps.FirstOrDefault(x => x.Name == targetName);
                    if (loadedApp != null && dwManager != null)
                    {
                        retVal = dwManager.StopApplication(loadedApp);
                    }
                    else
                    {
                        retVal = false;
                    }
                }

                return retVal;
            }

            return STAInvoker.Call(new STAInvoker.STACallWrapper<bool, string>(
                    (_targetName) =>
                    {
                        return this.StopRtApplication(_targetName);
                    }), targetName);
        }

        public bool IsRtApplicationLoaded(string targetPath)
        {
            if (!STAInvoker.InvokeRequired)
            {
                // The path goes through m_SdfParser.GetTargetPath whatever its extension; without
                // a parser the answer is false.
                bool result = false;

                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    // SDF file must be resolved to target path
                    if (m_SdfParser != null)
                    {
                        targetPath = m_SdfParser.GetTargetPath(targetPath);

                        IDownloadManager dwManager = this.GetDownloadManager();
                        if (dwManager != null)
                        {
                            IApplication app = dwManager.GetLoadedApplication(targetPath);
                            result = app != null;
                        }
                    }
                }

                return result;
            }

            return STAInvoker.Call(new STAInvoker.STACallWrapper<bool, string>(
                    (_targetPath) =>
                    {
                        return this.IsRtApplicationLoaded(_targetPath);
                    }), targetPath);
        }

        public bool IsRtApplicationRunning(string targetPath)
        {
            if (!STAInvoker.InvokeRequired)
            {
                // Like IsRtApplicationLoaded, but true only when the loaded application's state is
                // Running.
                bool result = false;

                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    if (m_SdfParser != null)
                    {
                        targetPath = m_SdfParser.GetTargetPath(targetPath);

                        // SDF file must be resolved to target path
                        IDownloadManager dwManager = this.GetDownloadManager();
                        if (dwManager != null)
                        {
                            IApplication app = dwManager.GetLoadedApplication(targetPath);
                            if (app != null && app.State == SimulationState.Running)
                            {
                                result = true;
                            }
                        }
                    }
                }

                return result;
            }

            return STAInvoker.Call(new STAInvoker.STACallWrapper<bool, string>(
                    (_targetPath) =>
                    {
                        return this.IsRtApplicationRunning(_targetPath);
                    }), targetPath);
        }

        public uint GetApplicationId(string targetPath)
        {
            if (!STAInvoker.InvokeRequired)
            {
                // Returns the loaded application's LowLevelId cast to uint, or 0 when parser,
                // manager or loaded application is missing.
                uint appId = 0;
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    if (m_SdfParser != null)
                    {
                        targetPath = m_SdfParser.GetTargetPath(targetPath);

                        // SDF file must be resolved to target path
                        IDownloadManager dwManager = this.GetDownloadManager();
                        if (dwManager != null)
                        {
                            IApplication app = dwManager.GetLoadedApplication(targetPath);
                            if (app != null)
                            {
                                appId = (uint)app.LowLevelId;
                            }
                        }
                    }
                }

                return appId;
            }

            return STAInvoker.Call(new STAInvoker.STACallWrapper<uint, string>(
                    (_targetPath) =>
                    {
                        return this.GetApplicationId(_targetPath);
                    }), targetPath);
        }

        /// <summary>
        /// Gets the loaded application with the specified path.
        /// </summary>
        /// <param name="targetPath">SDF or app file.</param>
        internal IApplication GetLoadedApplication(string targetPath)
        {
            // Unlike the automation queries, this goes through TryGetRTAPath, so a non-SDF path is
            // looked up unchanged; null when resolution fails or no manager exists.
            string rtaPath;
            if (TryGetRTAPath(targetPath, out rtaPath))
            {
                IDownloadManager dwManager = GetDownloadManager();
                if (dwManager != null)
                    return dwManager.GetLoadedApplication(rtaPath);
            }
            return null;
        }

        /// <summary>
        /// Unloads the loaded app
        /// </summary>
        /// <param name="rta">RT Application to unload.</param>
        internal bool UnloadApplcation(IApplication rta)
        {
            
            // Unloads through the manager and reports success or failure with the application and
            // device names; without a manager it returns false and reports nothing.
            bool result = false;
            IDownloadManager dwManager = GetDownloadManager();
            if (dwManager != null)
            {
                result = dwManager.UnloadApplication(rta);
                if (result)
                {
                    this.MessageWrapper.Submit(new Messages.IDS_UNLOAD_APP_SUCCEEDED(rta.Name, GetDeviceName()));
                }
                else
                {
                    this.MessageWrapper.Submit(new Messages.IDS_UNLOAD_APP_FAILED(rta.Name, GetDeviceName()));
                }
            }
            return result;
        }

        public override bool GetProperty(PlatformProperty propertyType, out object property)
        {
            // Each supported property maps to platform information; IpAddress and NickName both
            // return the IP address. ProductName and unknown properties return false with a null
            // value.
            property = null;
            switch (propertyType)
            {
                case PlatformProperty.PlatformType:
                    property = GetPlatformInformation(PlatformInformation.PlatformType);
                    return true;
                case PlatformProperty.ConnectionType:
                    property = GetPlatformInformation(PlatformInformation.InterfaceAdapterType);
                    return true;
                case PlatformProperty.IpAddress:
                case PlatformProperty.NickName:
                    property = GetPlatformInformation(PlatformInformation.IpAddress);
                    return true;
                case PlatformProperty.ConnectionState:
                    property = GetPlatformState(PlatformStates.Connection);
                    return true;
                case PlatformProperty.SerialNumber:
                    property = GetPlatformInformation(PlatformInformation.SerialNumber);
                    return true;
                case PlatformProperty.ProductName:
                default:
                    return false;
            }
        }

        public override PmAutomation.PlatformType ProvidedPlatformType
        {
            // A fixed platform type, also written into register infos as text.
            get { return PmAutomation.PlatformType.SCALEXIO; }
        }

        /// <summary>
        /// Gets information about the platform.type.
        /// </summary>
        /// <param name="poInformation">The platform information type.</param>
        /// <returns>Returns the platform information.</returns>
        public override object GetPlatformInformation(PlatformInformation poInformation)
        {
            // Icon values are the CN node's overlay or active icon plus an offset parsed from a
            // resource string. Example: overlay 2 with offset text "10" gives 12. Without a CN
            // node the overlay is -1 and the icon the fixed platform icon. Other kinds go to the
            // base class.
            object retVal = null;
            switch (poInformation)
            {
                // Board IP
                case PlatformInformation.IpAddress:
                    retVal = Address;
                    break;
                // Serial Number
                case PlatformInformation.SerialNumber:
                    retVal = SerialNumber;
                    break;
                // Board Name
                case PlatformInformation.ProductName:
                    retVal = BoardName;
                    break;
                // Core Type
                case PlatformInformation.CoreType:
                    retVal = Resources.Contents.IDS_TYPE_SCALEXIO;
                    break;
                // Return Overlay Icon Tree
                case PlatformInformation.TreeOverlayIcon:
                    if (null != m_CNNode)
                        retVal = m_CNNode.Overlay +
                            int.Parse(torneTec.PlatformManagement.CoreAdapter.Resources.Contents.State_Icons_Offset);
                    else
                        retVal = -1;
                    break;
                // Return Standard Icon Tree
                case PlatformInformation.TreeIcon:
                    if (null != m_CNNode)
                        retVal = m_CNNode.ActiveIcon +
                            int.Parse(torneTec.PlatformManagement.CoreAdapter.Resources.Contents.Icons_Offset);
                    else
                        retVal = (int)TreeIcons.TREE_ICON_SCALEXIO;
                    break;
                default:
                    retVal = base.GetPlatformInformation(poInformation);
                    break;
            }
            return retVal;
        }

        public override bool HasPlatformInformation(PlatformInformation poInformation)
        {
            // IP address, product name and serial number are claimed here; the rest is decided by
            // the base class.
            switch (poInformation)
            {
                case PlatformInformation.IpAddress:
                case PlatformInformation.ProductName:
                case PlatformInformation.SerialNumber:
                    return true;
                default:
                    return base.HasPlatformInformation(poInformation);
            }
        }

        private IAssignmentInfo CreateAssignmentInfo()
        {
            // Assignment by device id, carrying a register info built now.
            return new PlatformObjects.AssignmentInfo(PmAutomation.AssignmentMode.DeviceID, CreateRegisterInfo());
        }

        private IPlatformRegisterInfo CreateRegisterInfo()
        {
            // Name and type come from the platform object; each property is copied only when
            // GetProperty returns true with a string value, and the connection type is fixed to
            // Ethernet TCP/IP.
            PlatformRegisterInfo registerInfo = new PlatformRegisterInfo();
            registerInfo.Name = this.PoName;
            registerInfo.PlatformType = ProvidedPlatformType.ToString();
            object value = null;

            if (this.GetProperty(PlatformProperty.SerialNumber, out value) && value != null)
            {
                if (value is string)
                {
                    registerInfo.SerialNumber = value.ToString();
                }
            }
            
            if (this.GetProperty(PlatformProperty.ProductName, out value) && value != null)
            {
                if (value is string)
                {
                    registerInfo.BoardName = value.ToString();
                }
            }
            
            if (this.GetProperty(PlatformProperty.NickName, out value) && value != null)
            { 
                if (value is string)
                {
                    registerInfo.AliasName = value.ToString();
                }
            }
            
            if (this.GetProperty(PlatformProperty.IpAddress, out value) && value != null)
            {
                if (value is string)
                {
                    registerInfo.IPAddress = value.ToString();
                }
            }

            registerInfo.ConnectionType = PmAutomation.InterfaceConnectionType.EthernetTcpIp;

            return registerInfo;
        }

        public IAssignmentInfo AssignmentInfo
        {
            // Built anew on each read.
            get { return this.CreateAssignmentInfo(); }
        }

       

        public void Register(IPlatformRegisterInfo registerInfo)
        {
            // The serial number is set only if the text parses as an Int32, so a non-numeric value
            // such as a board name is not stored as serial number. Board name is set
            // unconditionally, alias and IP only when non-empty, and the connection type is fixed.
            int serNum = 0;
            if (Int32.TryParse(registerInfo.SerialNumber, out serNum))  // Boardname is not a serial number bug 337161
            {
                this.SetProperty(PlatformProperty.SerialNumber, serNum);
            }
            this.SetProperty(PlatformProperty.ProductName, registerInfo.BoardName);

            if (!String.IsNullOrEmpty(registerInfo.AliasName))
            {
                this.SetProperty(PlatformProperty.NickName, registerInfo.AliasName);
            }
            if (!String.IsNullOrEmpty(registerInfo.IPAddress))
            {
                this.SetProperty(PlatformProperty.IpAddress, registerInfo.IPAddress);
            }
            this.SetProperty(PlatformProperty.ConnectionType, PmAutomation.InterfaceConnectionType.EthernetTcpIp);
        }

        #endregion IPmSCALEXIOPlatform - Properties

        public torneTec.PlatformManagement.Automation.Capabilities Capabilities
        {
            get
            {
                // Validity is checked before answering; no capabilities are reported.
                this.CheckCOMPlatformObjectValid();
                return PmAutomation.Capabilities.None;
            }
        }

        public PmAutomation.IPmSCALEXIOPlatformConnectionSettings
            ConnectionSettings
        {
            get
            {
                this.CheckCOMPlatformObjectValid();
                // Created on first read and cached.
                if (null == this.pmConnectionSettings)
                {
                    this.pmConnectionSettings = new SCALEXIOPlatformConnectionSettings(this);
                }

                return this.pmConnectionSettings;
            }
        }

        public PmAutomation.IPmIOPlatforms IOPlatforms
        {
            get
            {
                this.CheckCOMPlatformObjectValid();
                // Created on first read over the m_DeviceTree instance current at that moment,
                // filtering for "HILBoard" nodes; Dispose drops it.
                if (null == this.pmIOPlatforms)
                {
                    this.pmIOPlatforms = new IOPlatforms(this, this.m_DeviceTree, this.FilterHILBoard);
                }

                return this.pmIOPlatforms;
            }
        }

        private bool FilterHILBoard(CoreAdapterDeviceNode node)
        {
            return node.Type == "HILBoard";
        }

        public PmAutomation.IPmSCALEXIOIdentificationInformation
            Identification
        {
            get
            {
                this.CheckCOMPlatformObjectValid();
                // Created on first read and cached.
                if (null == this.pmIdentificationInfo)
                {
                    this.pmIdentificationInfo = new SCALEXIOIdentificationInformation(this);
                }

                return this.pmIdentificationInfo;
            }
        }



        public void LoadRealtimeApplication(string ApplicationFullPath)
        {
            this.CheckCOMPlatformObjectValid();
            // Resolves the path, then downloads with autostart, ignoring resource conflicts and
            // running applications and proceeding on compatibility warnings. Any failure,
            // including an unresolved SDF path, throws COMException. The overload resolves the
            // path again, which leaves a non-SDF path unchanged.
            string rtaPath = null;
            if (TryGetRTAPath(ApplicationFullPath, out rtaPath))
            {
                if (!this.SteeredDownloadApplication(rtaPath, true, true, true,
                    DownloadManagement.DownloadProceeding.Proceed))
                {
                    throw new System.Runtime.InteropServices.COMException(
                        Resources.Contents.IDS_DOWNLOAD_RTA_FAILED);
                }
            }
            else
            {
                throw new System.Runtime.InteropServices.COMException(
                    Resources.Contents.IDS_DOWNLOAD_RTA_FAILED);
            }
        }

        public void LoadRealtimeApplicationControlled(string ApplicationFullPath, bool StopCurrentlyRunningApplication, bool StartAfterLoading, PmAutomation.ReducedCompatibilityBehavior CompatibilityBehavior)
        {
            this.CheckCOMPlatformObjectValid();
            string rtaPath = null;
            if (TryGetRTAPath(ApplicationFullPath, out rtaPath))
            {
                // The automation enum is cast by value onto DownloadProceeding, so both enums must
                // keep matching numeric values. Resource conflicts and running applications are
                // ignored, and StartAfterLoading decides autostart.
                DownloadManagement.DownloadProceeding behavior = (DownloadManagement.DownloadProceeding)CompatibilityBehavior;
                if (!this.SteeredDownloadApplication(rtaPath,
                    StartAfterLoading, true,
                    true, behavior))
                {
                    throw new System.Runtime.InteropServices.COMException(
                        Resources.Contents.IDS_DOWNLOAD_RTA_FAILED);
                }
            }
            else
            {
                throw new System.Runtime.InteropServices.COMException(
                    Resources.Contents.IDS_DOWNLOAD_RTA_FAILED);
            }
        }

        public PmAutomation.IPmControllableRealTimeApplication RealTimeApplication
        {
            get
            {
                this.CheckCOMPlatformObjectValid();

                // read all loaded RT apps from core and return the first one
                IApplication app = this.GetLoadedRealTimeApplications().FirstOrDefault();
                // Wrapped through GetControllableRta, so repeated reads for the same application
                // return the same wrapper; null when nothing is loaded.
                if (app != null)
                    return GetControllableRta(app);

                return null;
            }
        }

        public PmAutomation.PlatformType Type
        {
            get
            {
                this.CheckCOMPlatformObjectValid();

                return ProvidedPlatformType;
            }
        }

        public string UniqueName
        {
            get
            {
                this.CheckCOMPlatformObjectValid();

                return PoName;
            }
        }

        public torneTec.PlatformManagement.Automation.ConnectionState
            ConnectionState
        {
            get
            {
                this.CheckCOMPlatformObjectValid();

                // Reported as CommandsPossible whatever the device state.
                return PmAutomation.ConnectionState.CommandsPossible;
            }
        }

        public string DisplayName
        {
            get
            {
                this.CheckCOMPlatformObjectValid();

                return PoDisplayName;
            }
        }

        public torneTec.PlatformManagement.Automation.IPmSCALEXIOSoftwareInformation
            Software
        {
            get
            {
                // This and the following automation members up to Platforms throw COMException
                // with the not-available text; the explicit interface forwarders pass that
                // exception on to COM callers.
                throw new System.Runtime.InteropServices.COMException(
                    Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
            }
        }

        public bool IsAssignable
        {
            get
            {
                throw new System.Runtime.InteropServices.COMException(
                    Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
            }
        }

        public void Connect()
        {
            // Unlike IBasePlatform.Connect, which does nothing, this public Connect throws.
            throw new System.Runtime.InteropServices.COMException(Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
        }

        public void Disconnect()
        {
            throw new System.Runtime.InteropServices.COMException(Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
        }

        public string Name
        {
            get
            {
                throw new System.Runtime.InteropServices.COMException(Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
            }
        }

        public object VariableDescriptions
        {
            get
            {
                throw new System.Runtime.InteropServices.COMException(Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
            }
        }

        public object ActiveVariableDescription
        {
            get
            {
                throw new System.Runtime.InteropServices.COMException
                    (Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
            }
        }

        public torneTec.PlatformManagement.Automation.IPmSCALEXIOAssignment
            Assignment
        {
            get
            {
                throw new System.Runtime.InteropServices.COMException(
                    Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
            }
        }

        public torneTec.PlatformManagement.Automation.IPmSCALEXIOHardwareInformation
            BoardHardware
        {
            get
            {
                throw new System.Runtime.InteropServices.COMException(
                    Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
            }
        }

        public torneTec.PlatformManagement.Automation.PlatformCalibrationState
            CalibrationState
        {
            get
            {
                throw new System.Runtime.InteropServices.COMException(
                    Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
            }
        }

        public torneTec.PlatformManagement.Automation.IPmSCALEXIOGeneralSettings
            GeneralSettings
        {
            get
            {
                throw new System.Runtime.InteropServices.COMException(
                    Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
            }
        }

        public torneTec.PlatformManagement.Automation.MeasurementState
            MeasurementState
        {
            get
            {
                throw new System.Runtime.InteropServices.COMException(
                    Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
            }
        }

        public torneTec.PlatformManagement.Automation.PlatformProposedCalibrationState
            ProposedCalibrationState
        {
            get
            {
                throw new System.Runtime.InteropServices.COMException(
                    Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
            }
        }

        public bool CanStartMeasurement()
        {
            throw new System.Runtime.InteropServices.COMException(
                Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
        }

        public bool CanStartOnlineCalibration()
        {
            throw new System.Runtime.InteropServices.COMException(
                Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
        }

        public bool CanStopMeasurement()
        {
            throw new System.Runtime.InteropServices.COMException(
                Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
        }

        public bool CanStopOnlineCalibration()
        {
            throw new System.Runtime.InteropServices.COMException(
                Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
        }

        public void StartMeasurement()
        {
            throw new System.Runtime.InteropServices.COMException(
                Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
        }

        public void StartOnlineCalibration()
        {
            throw new System.Runtime.InteropServices.COMException(
                Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
        }

        public void StopMeasurement()
        {
            throw new System.Runtime.InteropServices.COMException(
                Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
        }

        public void StopOnlineCalibration()
        {
            throw new System.Runtime.InteropServices.COMException(
                Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
        }

        public torneTec.PlatformManagement.Automation.IPmPlatforms
            Platforms
        {
            get
            {
                throw new System.Runtime.InteropServices.COMException(
                    Resources.Contents.IDS_PROPERTY_NOT_AVAILABLE);
            }
        }

        public IPlatformRegisterInfo RegisterInfo
        {
            get
            {
                // Built anew on each read from GetProperty; SerialNumber becomes its text, and
                // ConnectionType is cast from whatever the base platform information returns, so
                // that value must be an InterfaceConnectionType.
                IPlatformRegisterInfo registerInfo = new SCALEXIOPlatformRegisterInfo();
                registerInfo.Name = this.PoName;
                registerInfo.PlatformType = ProvidedPlatformType.ToString();
                registerInfo.DisplayName = this.PoDisplayName;
                object value;
                if (this.GetProperty(PlatformProperty.SerialNumber, out value))
                {
                    registerInfo.SerialNumber = value != null ? value.ToString() : null;
                }
                if (this.GetProperty(PlatformProperty.ProductName, out value))
                {
                    registerInfo.BoardName = value as string;
                }
                if (this.GetProperty(PlatformProperty.NickName, out value))
                {
                    registerInfo.AliasName = value as string;
                }
                if (this.GetProperty(PlatformProperty.IpAddress, out value))
                {
                    registerInfo.IPAddress = value as string;
                }
                if (this.GetProperty(PlatformProperty.ConnectionType, out value))
                {
                    registerInfo.ConnectionType = (torneTec.PlatformManagement.Automation.InterfaceConnectionType)value;
                }
                return registerInfo;
            }
        }

        public override IPlatformRegistrationInfo RegistrationInfo
        {
            // Null when the register info object does not implement IPlatformRegistrationInfo.
            get { return this.RegisterInfo as IPlatformRegistrationInfo; }
        }

        #region IPmSCALEXIOPlatform explicit implementations
        torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatformConnectionSettings torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.ConnectionSettings
        {
            get
            {
                // Pattern of this and every following explicit member: from a foreign thread the
                // call is repeated through m_STAInvoker, where the cast back to the interface
                // re-enters this member with InvokeRequired false; on the invoker's thread the
                // public member runs inside an AutomationFlag(true) scope, the flag type whose
                // IsAutomated Query and UpdateProgressbar check.
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<PmAutomation.IPmSCALEXIOPlatformConnectionSettings>(
                        () => ((PmAutomation.IPmSCALEXIOPlatform)this).ConnectionSettings));
                }
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    // this.ConnectionSettings binds to the public property, not back to this
                    // explicit one, so there is no recursion.
                    return this.ConnectionSettings;
                }
            }
        }

        torneTec.PlatformManagement.Automation.IPmSCALEXIOIdentificationInformation torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.Identification
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<PmAutomation.IPmSCALEXIOIdentificationInformation>(
                        () => ((PmAutomation.IPmSCALEXIOPlatform)this).Identification));
                }
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    return this.Identification;
                }
            }
        }

        torneTec.PlatformManagement.Automation.IPmSCALEXIOSoftwareInformation torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.Software
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<PmAutomation.IPmSCALEXIOSoftwareInformation>(
                        () => ((PmAutomation.IPmSCALEXIOPlatform)this).Software));
                }
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    return this.Software;
                }
            }
        }

        torneTec.PlatformManagement.Automation.IPmSCALEXIOHardwareInformation torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.BoardHardware
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<PmAutomation.IPmSCALEXIOHardwareInformation>(
                        () => ((PmAutomation.IPmSCALEXIOPlatform)this).BoardHardware));
                }
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    return this.BoardHardware;
                }
            }
        }

        torneTec.PlatformManagement.Automation.IPmSCALEXIOGeneralSettings torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.GeneralSettings
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<PmAutomation.IPmSCALEXIOGeneralSettings>(
                        () => ((PmAutomation.IPmSCALEXIOPlatform)this).GeneralSettings));
                }
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    return this.GeneralSettings;
                }
            }
        }

        torneTec.PlatformManagement.Automation.IPmSCALEXIOAssignment torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.Assignment
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<PmAutomation.IPmSCALEXIOAssignment>(
                        () => ((PmAutomation.IPmSCALEXIOPlatform)this).Assignment));
                }
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    return this.Assignment;
                }
            }
        }

        torneTec.PlatformManagement.Automation.IPmPlatforms torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.Platforms
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<PmAutomation.IPmPlatforms>(
                        () => ((PmAutomation.IPmSCALEXIOPlatform)this).Platforms));
                }
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    return this.Platforms;
                }
            }
        }

        torneTec.PlatformManagement.Automation.IPmControllableRealTimeApplication torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.RealTimeApplication
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<PmAutomation.IPmControllableRealTimeApplication>(
                        () => ((PmAutomation.IPmSCALEXIOPlatform)this).RealTimeApplication));
                }
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    // Goes to the public RealTimeApplication, which wraps the first loaded
                    // application.
                    return this.RealTimeApplication;
                }
            }
        }

        string torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.Name
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<string>(
                        () => ((PmAutomation.IPmSCALEXIOPlatform)this).Name));
                }
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    return this.Name;
                }
            }
        }

        string torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.DisplayName
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<string>(
                        () => ((PmAutomation.IPmSCALEXIOPlatform)this).DisplayName));
                }
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    return this.DisplayName;
                }
            }
        }

        string torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.UniqueName
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<string>(
                        () => ((PmAutomation.IPmSCALEXIOPlatform)this).UniqueName));
                }
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    return this.UniqueName;
                }
            }
        }

        bool torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.IsAssignable
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<bool>(
                        () => ((PmAutomation.IPmSCALEXIOPlatform)this).IsAssignable));
                }
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    // The public IsAssignable throws, so COM callers receive that COMException
                    // after marshaling.
                    return this.IsAssignable;
                }
            }
        }

        torneTec.PlatformManagement.Automation.ConnectionState torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.ConnectionState
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<PmAutomation.ConnectionState>(
                        () => ((PmAutomation.IPmSCALEXIOPlatform)this).ConnectionState));
                }
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    return this.ConnectionState;
                }
            }
        }

        torneTec.PlatformManagement.Automation.Capabilities torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.Capabilities
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<PmAutomation.Capabilities>(
                        () => ((PmAutomation.IPmSCALEXIOPlatform)this).Capabilities));
                }
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    return this.Capabilities;
                }
            }
        }

        torneTec.PlatformManagement.Automation.PlatformType torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.Type
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<PmAutomation.PlatformType>(
                        () => ((PmAutomation.IPmSCALEXIOPlatform)this).Type));
                }
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    return this.Type;
                }
            }
        }

        torneTec.PlatformManagement.Automation.PlatformCalibrationState torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.CalibrationState
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<PmAutomation.PlatformCalibrationState>(
                        () => ((PmAutomation.IPmSCALEXIOPlatform)this).CalibrationState));
                }
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    return this.CalibrationState;
                }
            }
        }

        torneTec.PlatformManagement.Automation.PlatformProposedCalibrationState torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.ProposedCalibrationState
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<PmAutomation.PlatformProposedCalibrationState>(
                        () => ((PmAutomation.IPmSCALEXIOPlatform)this).ProposedCalibrationState));
                }
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    return this.ProposedCalibrationState;
                }
            }
        }

        torneTec.PlatformManagement.Automation.IPmIOPlatforms torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.IOPlatforms
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<PmAutomation.IPmIOPlatforms>(
                        () => ((PmAutomation.IPmSCALEXIOPlatform)this).IOPlatforms));
                }
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    // Returns the cached I/O platform collection of the public property.
                    return this.IOPlatforms;
                }
            }
        }

        torneTec.PlatformManagement.Automation.MeasurementState torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.MeasurementState
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<PmAutomation.MeasurementState>(
                        () => ((PmAutomation.IPmSCALEXIOPlatform)this).MeasurementState));
                }
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    return this.MeasurementState;
                }
            }
        }

        object torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.VariableDescriptions
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<object>(
                        () => ((PmAutomation.IPmSCALEXIOPlatform)this).VariableDescriptions));
                }
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    return this.VariableDescriptions;
                }
            }
        }

        object torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.ActiveVariableDescription
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(new STAInvoker.STACallWrapper<object>(
                        () => ((PmAutomation.IPmSCALEXIOPlatform)this).ActiveVariableDescription));
                }
                using (new torneTec.Common.Automation.AutomationFlag(true))
                {
                    return this.ActiveVariableDescription;
                }
            }
        }

        bool torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.CanStopOnlineCalibration()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                return m_STAInvoker.Call(new STAInvoker.STACallWrapper<bool>(
                    () => ((PmAutomation.IPmSCALEXIOPlatform)this).CanStopOnlineCalibration()));
            }
            using (new torneTec.Common.Automation.AutomationFlag(true))
            {
                return this.CanStopOnlineCalibration();
            }
        }

        void torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.StartOnlineCalibration()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                m_STAInvoker.Call(new STAInvoker.STACallWrapperVoid(
                    () => ((PmAutomation.IPmSCALEXIOPlatform)this).StartOnlineCalibration()));
                // The void variants return right after the marshaled call so the body does not run
                // a second time on the calling thread.
                return;
            }
            using (new torneTec.Common.Automation.AutomationFlag(true))
            {
                this.StartOnlineCalibration();
            }
        }

        void torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.StopOnlineCalibration()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                m_STAInvoker.Call(new STAInvoker.STACallWrapperVoid(
                    () => ((PmAutomation.IPmSCALEXIOPlatform)this).StopOnlineCalibration()));
                return;
            }
            using (new torneTec.Common.Automation.AutomationFlag(true))
            {
                this.StopOnlineCalibration();
            }
        }

        void torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.LoadRealtimeApplicationControlled(string ApplicationFullPath, bool StopCurrentlyRunningApplication, bool StartAfterLoading, torneTec.PlatformManagement.Automation.ReducedCompatibilityBehavior ReducedCompatibilityBehavior)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // All four arguments pass through the invoker; the public method then runs on its
                // thread.
                m_STAInvoker.Call(new STAInvoker.STACallWrapperVoid<string, bool, bool, PmAutomation.ReducedCompatibilityBehavior>(
                    (_path, _stop, _start, _behavior) => ((PmAutomation.IPmSCALEXIOPlatform)this).LoadRealtimeApplicationControlled(_path, _stop, _start, _behavior)),
                    ApplicationFullPath, StopCurrentlyRunningApplication, StartAfterLoading, ReducedCompatibilityBehavior);
                return;
            }
            using (new torneTec.Common.Automation.AutomationFlag(true))
            {
                this.LoadRealtimeApplicationControlled(ApplicationFullPath, StopCurrentlyRunningApplication, StartAfterLoading, ReducedCompatibilityBehavior);
            }
        }

        bool torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.CanStartMeasurement()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                return m_STAInvoker.Call(new STAInvoker.STACallWrapper<bool>(
                    () => ((PmAutomation.IPmSCALEXIOPlatform)this).CanStartMeasurement()));
            }
            using (new torneTec.Common.Automation.AutomationFlag(true))
            {
                return this.CanStartMeasurement();
            }
        }

        bool torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.CanStopMeasurement()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                return m_STAInvoker.Call(new STAInvoker.STACallWrapper<bool>(
                    () => ((PmAutomation.IPmSCALEXIOPlatform)this).CanStopMeasurement()));
            }
            using (new torneTec.Common.Automation.AutomationFlag(true))
            {
                return this.CanStopMeasurement();
            }
        }

        void torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.StartMeasurement()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                m_STAInvoker.Call(new STAInvoker.STACallWrapperVoid(
                    () => ((PmAutomation.IPmSCALEXIOPlatform)this).StartMeasurement()));
                return;
            }
            using (new torneTec.Common.Automation.AutomationFlag(true))
            {
                this.StartMeasurement();
            }
        }

        void torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.StopMeasurement()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                m_STAInvoker.Call(new STAInvoker.STACallWrapperVoid(
                    () => ((PmAutomation.IPmSCALEXIOPlatform)this).StopMeasurement()));
                return;
            }
            using (new torneTec.Common.Automation.AutomationFlag(true))
            {
                this.StopMeasurement();
            }
        }

        void torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.LoadRealtimeApplication(string ApplicationFullPath)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // Loading through automation ends in the public LoadRealtimeApplication, which
                // throws COMException on failure.
                m_STAInvoker.Call(new STAInvoker.STACallWrapperVoid<string>(
                    (_ApplicationFullPath) => ((PmAutomation.IPmSCALEXIOPlatform)this).LoadRealtimeApplication(_ApplicationFullPath)),
                    ApplicationFullPath);
                return;
            }
            using (new torneTec.Common.Automation.AutomationFlag(true))
            {
                this.LoadRealtimeApplication(ApplicationFullPath);
            }
        }

        void torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.Connect()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // Reaches the public Connect, which throws; the IBasePlatform Connect is a
                // separate no-op.
                m_STAInvoker.Call(new STAInvoker.STACallWrapperVoid(
                    () => ((PmAutomation.IPmSCALEXIOPlatform)this).Connect()));
                return;
            }
            using (new torneTec.Common.Automation.AutomationFlag(true))
            {
                this.Connect();
            }
        }

        void torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.Disconnect()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                m_STAInvoker.Call(new STAInvoker.STACallWrapperVoid(
                    () => ((PmAutomation.IPmSCALEXIOPlatform)this).Disconnect()));
                return;
            }
            using (new torneTec.Common.Automation.AutomationFlag(true))
            {
                this.Disconnect();
            }
        }

        bool torneTec.PlatformManagement.Automation.IPmSCALEXIOPlatform.CanStartOnlineCalibration()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                return m_STAInvoker.Call(new STAInvoker.STACallWrapper<bool>(
                    () => ((PmAutomation.IPmSCALEXIOPlatform)this).CanStartOnlineCalibration()));
            }
            using (new torneTec.Common.Automation.AutomationFlag(true))
            {
                return this.CanStartOnlineCalibration();
            }
        }
        #endregion
    }
}

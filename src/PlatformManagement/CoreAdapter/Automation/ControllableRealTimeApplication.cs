/*
 * Wraps one loaded real-time application so COM automation clients and platform-interface callers
 * can start, stop, unload and inspect it through the owning HILAdapter. Each public member first
 * checks whether the call must be marshalled to the platform's STA thread and, if so, re-enters
 * itself there through STAInvoker; the actual work then runs inside an AutomationFlag scope. The
 * wrapped application is held in rta, which a download-manager event handler clears once that
 * application is unloaded; after that, most members fail with a COM error. The platform-interface
 * Start, Stop and Unload reuse the same internal routines but turn a COMException into a false
 * return.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DownloadManagement = torneTec.HostCoreServer.DownloadManagement;
using PmAutomation = torneTec.PlatformManagement.Automation;
using PlfInterfaces = torneTec.InterfaceDefinitions.PlatformManagement.PlatformInterfaces;
using torneTec.PlatformManagement.CoreAdapter.Resources;
using torneTec.Common.Automation;

namespace torneTec.PlatformManagement.CoreAdapter.Automation
{
    [ComVisible(true)]
    [ComDefaultInterface(typeof(PmAutomation.IPmControllableRealTimeApplication))]
    public sealed class ControllableRealTimeApplication :
        PmAutomation.IPmControllableRealTimeApplication, PlfInterfaces.IControllableRealTimeApplication2
    {
        /// <summary>
        /// Owning platform adapter; supplies the download manager, the STA invoker and the unload
        /// call.
        /// </summary>
        private HILAdapter platform;
        /// <summary>
        /// Wrapped application; it becomes null once the download manager reports it unloaded, and
        /// each member checks for that before use.
        /// </summary>
        private DownloadManagement.IApplication rta;

        /// <summary>
        /// Resolves the application by path through the platform; a null result leaves the object
        /// in the same state as an unloaded application.
        /// </summary>
        public ControllableRealTimeApplication(HILAdapter platform, string applicationPath)
        {
            var app = platform.GetLoadedApplication(applicationPath);
            Initialize(platform, app);
        }

        public ControllableRealTimeApplication(HILAdapter platform, DownloadManagement.IApplication application)
        {
            Initialize(platform, application);
        }

        private void Initialize(HILAdapter platform, DownloadManagement.IApplication application)
        {
            this.platform = platform;
            var downloadManager = this.platform.DownloadManager;
            // Without a download manager no handler is attached, so rta is never cleared by an
            // unload event and only the per-call null checks guard later calls.
            if (downloadManager != null)
            {
                downloadManager.ApplicationStateChanged += DownloadManager_ApplicationStateChanged;
            }
            rta = application;
        }

        /// <summary>
        /// Lets the platform find an existing wrapper for an application; after the unload event
        /// has cleared rta, this returns false for every argument, including null.
        /// </summary>
        internal bool Wraps(DownloadManagement.IApplication application)
        {
            return rta != null && Object.Equals(rta, application);
        }

        private void DownloadManager_ApplicationStateChanged(object sender, DownloadManagement.ApplicationEventArgs e)
        {
            // Only an unload of the wrapped application matters; events for other applications or
            // other actions are ignored.
            if (e.Action == DownloadManagement.ApplicationAction.RtaUnloaded &&
                Object.Equals(e.Application, rta))
            {
                this.rta = null;
                var dm = this.platform.DownloadManager;
                if (dm != null)
                {
                    // Detaching here ends the subscription taken in Initialize, so an unloaded
                    // wrapper stops receiving download-manager events.
                    dm.ApplicationStateChanged -= DownloadManager_ApplicationStateChanged;
                }
            }
        }

        #region PmAutomation.IPmControllableRealTimeApplication members

        private void StartInternal()
        {
            // Off the STA thread, the public Start is run there through the invoker; in that
            // re-entry InvokeRequired is false, so the body below does the work.
            if(platform.STAInvoker.InvokeRequired)
            {
                platform.STAInvoker.Call(() => Start());
                return;
            }

            using (new AutomationFlag(true))
            {
                var downloadManager = platform.DownloadManager;
                // A missing download manager, an unloaded application and a false result from
                // StartApplication all end in the same COMException, so callers cannot tell them
                // apart.
                if (downloadManager == null || rta == null || !downloadManager.StartApplication(rta))
                {
                    throw new COMException(Contents.IDS_FAILED_START_RTA);
                }
            }
        }

        private void StopInternal()
        {
            if (platform.STAInvoker.InvokeRequired)
            {
                platform.STAInvoker.Call(() => Stop());
                return;
            }

            using (new AutomationFlag(true))
            {
                var downloadManager = platform.DownloadManager;
                // Same three failure cases as StartInternal, reported with the stop message.
                if (downloadManager == null || rta == null || !downloadManager.StopApplication(rta))
                {
                    throw new COMException(Contents.IDS_FAILED_STOP_RTA);
                }
            }
        }

        private void UnloadInternal()
        {
            if (platform.STAInvoker.InvokeRequired)
            {
                platform.STAInvoker.Call(() => Unload());
                return;
            }

            using (new AutomationFlag(true))
            {
                // Unlike start and stop, unloading goes through the platform rather than directly
                // through the download manager.
                if (rta == null || !platform.UnloadApplcation(rta))
                {
                    throw new COMException(Contents.IDS_FAILED_UNLOAD_RTA);
                }
            }
        }

        /// <summary>
        /// Throwing accessor used by State, so a null rta surfaces as the invalid-state COM error
        /// rather than a NullReferenceException.
        /// </summary>
        private DownloadManagement.IApplication RealTimeApplicaton
        {
            get
            {
                if (rta == null)
                {
                    throw new COMException(Contents.IDS_RTA_INVALID_STATE);
                }
                return rta;
            }
        }

        public DateTime BuildDateTime
        {
            get
            {
                if (platform.STAInvoker.InvokeRequired)
                {
                    return platform.STAInvoker.Call(() => BuildDateTime);
                }

                using (new AutomationFlag(true))
                {
                    if (rta != null)
                    {
                        return rta.BuildDate;
                    }
                    throw new COMException(Contents.IDS_RTA_INVALID_STATE);
                }
            }
        }

        public string FullPath
        {
            get
            {
                if (platform.STAInvoker.InvokeRequired)
                {
                    return platform.STAInvoker.Call(() => FullPath);
                }

                using (new AutomationFlag(true))
                {
                    if (rta != null)
                    {
                        // FullPath reports the application's PreDownloadFilePath.
                        return rta.PreDownloadFilePath;
                    }
                    throw new COMException(Contents.IDS_RTA_INVALID_STATE);
                }
            }
        }

        public string Name
        {
            get
            {
                if (platform.STAInvoker.InvokeRequired)
                {
                    return platform.STAInvoker.Call(() => Name);
                }

                using (new AutomationFlag(true))
                {
                    if (rta != null)
                    {
                        return rta.Name;
                    }
                    throw new COMException(Contents.IDS_RTA_INVALID_STATE);
                }
            }
        }

        public PmAutomation.ApplicationState State
        {
            get
            {
                if (platform.STAInvoker.InvokeRequired)
                {
                    return platform.STAInvoker.Call(() => State);
                }

                using (new AutomationFlag(true))
                {
                    // Maps the download-manager state onto the automation enum: both loaded states
                    // become Stopped, running and paused map directly, and any other value becomes
                    // Unknown. For example, SimulationLoadedAndPerformanceInitialized reports
                    // Stopped.
                    var state = PmAutomation.ApplicationState.Unknown;
#pragma warning disable CS0618 // Type or member is obsolete
                    switch (RealTimeApplicaton.State)
                    {
                        case DownloadManagement.SimulationState.SimulationLoaded:
                        case DownloadManagement.SimulationState.SimulationLoadedAndPerformanceInitialized:
                            state = PmAutomation.ApplicationState.Stopped;
                            break;
                        case DownloadManagement.SimulationState.SimulationRunning:
                            state = PmAutomation.ApplicationState.Running;
                            break;
                        case DownloadManagement.SimulationState.SimulationPaused:
                            state = PmAutomation.ApplicationState.Paused;
                            break;
                        default:
                            state = PmAutomation.ApplicationState.Unknown;
                            break;
                    }
#pragma warning restore CS0618 // Type or member is obsolete
                    return state;
                }
            }
        }

        public void Start()
        {
            StartInternal();
        }

        public void Stop()
        {
            StopInternal();
        }

        public void Unload()
        {
            UnloadInternal();
        }

        #endregion

        #region IControllableRealTimeApplication members

        ulong PlfInterfaces.IControllableRealTimeApplication.ID
        {
            get 
            {
                // Once the application has been unloaded, this throws the invalid-state
                // COMException instead of returning a placeholder ID.
                if (rta != null)
                {
                    return Convert.ToUInt64(rta.LowLevelId);
                }
                throw new COMException(Contents.IDS_RTA_INVALID_STATE);
            }
        }

        /// <summary>
        /// Translates a COMException from StartInternal into false; exceptions of any other type
        /// still reach the caller.
        /// </summary>
        bool PlfInterfaces.IControllableRealTimeApplication.Start()
        {
            var result = true;
            try
            {
                StartInternal();
            }
            catch (COMException)
            {
                result = false;
            }
            return result;
        }

        bool PlfInterfaces.IControllableRealTimeApplication.Stop()
        {
            var result = true;
            try
            {
                StopInternal();
            }
            catch (COMException)
            {
                result = false;
            }
            return result;
        }

        bool PlfInterfaces.IControllableRealTimeApplication.Unload()
        {
            var result = true;
            try
            {
                UnloadInternal();
            }
            catch (COMException)
            {
                result = false;
            }
            return result;
        }

        #endregion

        #region PlfInterfaces.IControllableRealTimeApplication2 members

        public IEnumerable<PlfInterfaces.IRealTimeApplicationPart> ApplicationParts
        {
            get
            {
                // A fresh list is built on every call; an unloaded application yields an empty
                // list instead of the invalid-state error the other members raise.
                var list = new List<PlfInterfaces.IRealTimeApplicationPart>();
                if (rta != null)
                {
                    foreach (var applicationPart in rta.ApplicationParts)
                    {
                        // Each part is copied into a new RealTimeApplicationPart that holds only
                        // its numeric ID and name.
                        list.Add(new PlatformObjects.DownloadManager.RealTimeApplicationPart(
                            Convert.ToUInt64(applicationPart.LowLevelId), applicationPart.Name));
                    }
                }
                return list;
            }
        }

        public PlfInterfaces.IRealTimeApplicationParts RealTimeApplicationParts
        {
            get
            {
                // Passes a delegate instead of a list, so each invocation by the collection reads
                // ApplicationParts again and reflects the application's current parts, or none
                // after unload.
                return new PlatformObjects.DownloadManager.RealTimeApplicationParts(() => ApplicationParts);
            }
        }

        #endregion
    }
}

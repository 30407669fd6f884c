// Stand-in for the maker's download management of the host core server (not served by any registry): one download
// manager per device keeps the applications loaded on it; the SDF parser and the topology message comparer.
// An application file (.rta) only has to exist; each non-empty line of it names a board type (e.g. DS4101) the
// application drives: one the device lacks makes the download ask "HardwareCompatibilityWarning".
// A download leaves the application Loaded, then (initialized) Stopped, then Running when started.
// An .sdf file names its application file on a line "Application=<path>" (relative to the .sdf's folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec.HostCoreServer.DeviceListProvider;

namespace torneTec.HostCoreServer.DownloadManagement
{
    public sealed class LoadedApplication : IApplication, IApplicationPart
    {
        public LoadedApplication(string path, uint lowLevelId)
        {
            this.PreDownloadFilePath = Path.GetFullPath(path);
            this.Name = Path.GetFileNameWithoutExtension(path);
            this.LowLevelId = lowLevelId;
            this.BuildDate = File.GetLastWriteTime(path);
        }

        public string Name { get; }

        public SimulationState State { get; internal set; }

        public uint LowLevelId { get; }

        public DateTime BuildDate { get; }

        public string PreDownloadFilePath { get; }

        public IEnumerable<IApplicationPart> ApplicationParts => new IApplicationPart[] { this };
    }

    public sealed class DeviceDownloadManager : IDownloadManager, IDisposable
    {
        private readonly List<LoadedApplication> m_Applications = new List<LoadedApplication>();
        private readonly Func<IHardwareItem> m_Inventory;
        private uint m_LastId;

        public DeviceDownloadManager(Func<IHardwareItem> inventory)
        {
            this.m_Inventory = inventory;
        }

        public bool Disposed { get; private set; }

        public event EventHandler<ApplicationEventArgs> ApplicationStateChanged;

        public event EventHandler<DownloadProgressEventArgs> DownloadProgressed;

        public int Listeners => (this.ApplicationStateChanged?.GetInvocationList().Length ?? 0) + (this.DownloadProgressed?.GetInvocationList().Length ?? 0);

        public DownloadResult Download(string path, DownloadTarget target, bool autostart, ISteerer steerer, IMessageTopologyComparer comparer)
        {
            return this.Download(path, target, autostart, steerer, comparer, out IApplication application);
        }

        public DownloadResult Download(string path, DownloadTarget target, bool autostart, ISteerer steerer, IMessageTopologyComparer comparer, out IApplication application)
        {
            application = null;
            this.Progress(DownloadStatus.Processing, 1, "Loading " + path);
            if (!File.Exists(path))
            {
                return this.Progress(DownloadStatus.Failed, 0, "File not found: " + path);
            }

            IHardwareItem inventory = this.m_Inventory();
            string[] missing = File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0 && inventory != null && !HasBoard(inventory, l)).ToArray();
            if (missing.Length > 0)
            {
                (comparer as MessageTopologyComparer)?.Messages.AddRange(missing.Select(m => "Board " + m + " not in the system"));
                if (!Yes(steerer.Query("HardwareCompatibilityWarning", IncompatibilityClasses.Partly_Compatible_IO_Warning, path)))
                {
                    return this.Progress(DownloadStatus.Failed, 0, "Cancelled: incompatible hardware");
                }
            }

            foreach (LoadedApplication loaded in this.GetLoadedApplications().ToArray())
            {
                bool same = loaded == this.GetLoadedApplication(path);
                if (!Yes(steerer.Query(same ? "ApplicationAlreadyLoaded" : "ApplicationConflictWarning", loaded)))
                {
                    return this.Progress(DownloadStatus.Failed, 0, "Cancelled: " + loaded.Name + " is loaded");
                }

                this.UnloadApplication(loaded);
            }

            this.Progress(DownloadStatus.Processing, 50, "Downloading " + Path.GetFileName(path));
            var app = new LoadedApplication(path, ++this.m_LastId) { State = SimulationState.Loaded };
            lock (this.m_Applications)
            {
                this.m_Applications.Add(app);
            }

            application = app;
            this.ApplicationStateChanged?.Invoke(this, new ApplicationEventArgs(ApplicationAction.Loaded, app));
            this.Change(app, s => true, SimulationState.Stopped);
            if (autostart)
            {
                this.StartApplication(app);
            }

            this.Progress(DownloadStatus.Finished, 100, "Loaded " + app.Name);
            return DownloadResult.Success;
        }

        public ICollection<IApplication> GetLoadedApplications()
        {
            lock (this.m_Applications)
            {
                return this.m_Applications.ToArray<IApplication>();
            }
        }

        public IApplication GetLoadedApplication(string path)
        {
            string fullPath = string.IsNullOrEmpty(path) ? null : Path.GetFullPath(path);
            return this.GetLoadedApplications().FirstOrDefault(a => string.Equals(a.PreDownloadFilePath, fullPath, StringComparison.OrdinalIgnoreCase));
        }

        public bool StartApplication(IApplication application)
        {
            return this.Change(application, s => s == SimulationState.Stopped, SimulationState.Running);
        }

        public bool StopApplication(IApplication application)
        {
            return this.Change(application, s => s == SimulationState.Running, SimulationState.Stopped);
        }

        public bool UnloadApplication(IApplication application)
        {
            lock (this.m_Applications)
            {
                if (!this.m_Applications.Remove(application as LoadedApplication))
                {
                    return false;
                }
            }

            ((LoadedApplication)application).State = SimulationState.Unloaded;
            this.ApplicationStateChanged?.Invoke(this, new ApplicationEventArgs(ApplicationAction.RtaUnloaded, application));
            return true;
        }

        public void Dispose()
        {
            this.Disposed = true;
        }

        private static bool HasBoard(IHardwareItem item, string type)
        {
            return item.Type == type || item.Children.Any(c => HasBoard(c, type));
        }

        private static bool Yes(object answer)
        {
            return answer is bool yes ? yes : answer is DownloadProceeding proceed && proceed == DownloadProceeding.Proceed;
        }

        private bool Change(IApplication application, Func<SimulationState, bool> from, SimulationState to)
        {
            var app = application as LoadedApplication;
            if (app == null || !this.GetLoadedApplications().Contains(app) || !from(app.State))
            {
                return false;
            }

            app.State = to;
            this.ApplicationStateChanged?.Invoke(this, new ApplicationEventArgs(ApplicationAction.StateChanged, app));
            return true;
        }

        private DownloadResult Progress(DownloadStatus status, int progress, string message)
        {
            this.DownloadProgressed?.Invoke(this, new DownloadProgressEventArgs(status, progress, message));
            return DownloadResult.ElsReturnCodeFail;
        }
    }

    // Hands out one download manager per device (by its link); the device's inventory comes from the device list.
    public sealed class DownloadManagerFactory : IDownloadManagerFactory
    {
        private readonly Dictionary<IDeviceLinkInfo, DeviceDownloadManager> m_Managers = new Dictionary<IDeviceLinkInfo, DeviceDownloadManager>();
        private readonly IDeviceListProvider m_Devices;

        public DownloadManagerFactory(IDeviceListProvider devices)
        {
            this.m_Devices = devices;
        }

        public IDownloadManager GetDownloadManager(IDeviceLinkInfo link)
        {
            lock (this.m_Managers)
            {
                if (!this.m_Managers.TryGetValue(link, out DeviceDownloadManager manager) || manager.Disposed)
                {
                    manager = new DeviceDownloadManager(() => this.m_Devices.FindDeviceHandle(link)?.Inventory);
                    this.m_Managers[link] = manager;
                }

                return manager;
            }
        }
    }

    // Collects the messages a download found while comparing the application with the hardware topology.
    public sealed class MessageTopologyComparer : IMessageTopologyComparer
    {
        public List<string> Messages { get; } = new List<string>();

        public void SubmitMessages()
        {
            foreach (string message in this.Messages)
            {
                Console.Out.WriteLine("Topology: " + message);
            }

            this.Messages.Clear();
        }
    }

    public sealed class SdfParser : ISdfParser
    {
        public string GetTargetPath(string sdfPath)
        {
            if (!string.Equals(Path.GetExtension(sdfPath), ".sdf", StringComparison.OrdinalIgnoreCase) || !File.Exists(sdfPath))
            {
                return sdfPath;
            }

            string line = File.ReadAllLines(sdfPath).FirstOrDefault(l => l.StartsWith("Application=", StringComparison.OrdinalIgnoreCase));
            return line == null ? sdfPath : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(sdfPath)), line.Substring("Application=".Length).Trim());
        }
    }
}

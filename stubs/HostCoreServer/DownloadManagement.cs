// Stand-in for the maker's torneTec.HostCoreServer.DownloadManagement (not served by any registry): only what CoreAdapter calls.
using System;
using System.Collections.Generic;
using torneTec.HostCoreServer.DeviceListProvider;

namespace torneTec.HostCoreServer.DownloadManagement
{
    public enum SimulationState
    {
        Unloaded,
        Loaded,
        Running,
        Stopped,
        [Obsolete("Use Loaded.")]
        SimulationLoaded = Loaded,
        [Obsolete("Use Running.")]
        SimulationRunning = Running,
        [Obsolete("Use Stopped.")]
        SimulationLoadedAndPerformanceInitialized = Stopped,
        [Obsolete("No application pauses any more.")]
        SimulationPaused = 4
    }

    public enum ApplicationAction
    {
        Loaded,
        StateChanged,
        RtaUnloaded
    }

    public enum DownloadStatus
    {
        Processing,
        Finished,
        Failed
    }

    public enum DownloadResult
    {
        Success,
        ElsReturnCodeFail
    }

    public enum DownloadTarget
    {
        Platform
    }

    public enum DownloadProceeding
    {
        Cancel,
        Proceed
    }

    public enum IncompatibilityClasses
    {
        Partly_Compatible_IO_Warning,
        Partly_Compatible_Variables_Warning,
        Partly_Compatible_IO_and_Variables_Warning
    }

    public interface IApplicationPart
    {
        string Name { get; }
        uint LowLevelId { get; }
    }

    public interface IApplication
    {
        string Name { get; }
        SimulationState State { get; }
        uint LowLevelId { get; }
        DateTime BuildDate { get; }
        string PreDownloadFilePath { get; }
        IEnumerable<IApplicationPart> ApplicationParts { get; }
    }

    public class ApplicationEventArgs : EventArgs
    {
        public ApplicationEventArgs(ApplicationAction action, IApplication application)
        {
            this.Action = action;
            this.Application = application;
        }

        public ApplicationAction Action { get; }

        public IApplication Application { get; }
    }

    public class DownloadProgressEventArgs : EventArgs
    {
        public DownloadProgressEventArgs(DownloadStatus status, int progress, string message)
        {
            this.Status = status;
            this.Progress = progress;
            this.Message = message;
        }

        public DownloadStatus Status { get; }

        public int Progress { get; }

        public string Message { get; }
    }

    public interface ISteerer
    {
        object Query(string name, params object[] args);
    }

    public interface IMessageTopologyComparer
    {
        void SubmitMessages();
    }

    public interface ISdfParser
    {
        string GetTargetPath(string sdfPath);
    }

    public interface IDownloadManager
    {
        event EventHandler<ApplicationEventArgs> ApplicationStateChanged;
        event EventHandler<DownloadProgressEventArgs> DownloadProgressed;
        DownloadResult Download(string path, DownloadTarget target, bool autostart, ISteerer steerer, IMessageTopologyComparer comparer);
        DownloadResult Download(string path, DownloadTarget target, bool autostart, ISteerer steerer, IMessageTopologyComparer comparer, out IApplication application);
        ICollection<IApplication> GetLoadedApplications();
        IApplication GetLoadedApplication(string path);
        bool StartApplication(IApplication application);
        bool StopApplication(IApplication application);
        bool UnloadApplication(IApplication application);
    }

    public interface IDownloadManagerFactory
    {
        IDownloadManager GetDownloadManager(IDeviceLinkInfo link);
    }
}

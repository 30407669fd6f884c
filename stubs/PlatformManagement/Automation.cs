// Stand-in for the maker's torneTec.PlatformManagement.Automation, Platform Management's automation interfaces
// (not served by any registry): only what CoreAdapter implements and calls.
using System;
using System.Collections;

namespace torneTec.PlatformManagement.Automation
{
    public enum PlatformType
    {
        SCALEXIO,
        RAPID_PRO_PLATFORM
    }

    public enum InterfaceConnectionType
    {
        Detached,
        Ethernet,
        EthernetTcpIp
    }

    public enum ConnectionState
    {
        Disconnected,
        CommandsPossible
    }

    [Flags]
    public enum Capabilities
    {
        None = 0
    }

    // I/O board types by name "DS" + the board's DS number (those of the sample device files).
    public enum IOPlatformType
    {
        DS4101 = 4101,
        DS4201 = 4201,
        DS4301 = 4301
    }

    public enum ApplicationState
    {
        Unknown,
        Stopped,
        Running,
        Paused
    }

    public enum AssignmentMode
    {
        DeviceID
    }

    // Same values as the download manager's DownloadProceeding, into which it is cast.
    public enum ReducedCompatibilityBehavior
    {
        Cancel = torneTec.HostCoreServer.DownloadManagement.DownloadProceeding.Cancel,
        Proceed = torneTec.HostCoreServer.DownloadManagement.DownloadProceeding.Proceed
    }

    public enum PlatformCalibrationState
    {
    }

    public enum PlatformProposedCalibrationState
    {
    }

    public enum MeasurementState
    {
    }

    public interface IPmSCALEXIOSoftwareInformation
    {
    }

    public interface IPmSCALEXIOHardwareInformation
    {
    }

    public interface IPmSCALEXIOGeneralSettings
    {
    }

    public interface IPmSCALEXIOAssignment
    {
    }

    public interface IPmPlatforms
    {
    }

    public interface IPmSCALEXIOIdentificationInformation
    {
        string BoardName { get; }
        string BoardType { get; }
        string IPAddress { get; }
        int Identifier { get; }
        string MACAddress { get; }
    }

    public interface IPmSCALEXIOPlatformConnectionSettings
    {
        string AliasName { get; }
        string BoardName { get; }
        string IPAddress { get; }
        int Identifier { get; }
    }

    public interface IPmSCALEXIORegisterInfo
    {
        string NetClient { get; set; }
        PlatformType Type { get; }
    }

    public interface IPmIOPlatform
    {
        string Name { get; }
        string DisplayName { get; }
        string Description { get; }
        string BoardRevision { get; }
        int SerialNumber { get; }
        IOPlatformType Type { get; }
    }

    public interface IPmIOPlatforms : IEnumerable
    {
        int Count { get; }
        bool Contains(string ioPlatformName);
        object Item(object Index);
    }

    public interface IPmControllableRealTimeApplication
    {
        string Name { get; }
        string FullPath { get; }
        DateTime BuildDateTime { get; }
        ApplicationState State { get; }
        void Start();
        void Stop();
        void Unload();
    }

    public interface IPmSCALEXIOPlatform
    {
        string Name { get; }
        string DisplayName { get; }
        string UniqueName { get; }
        PlatformType Type { get; }
        bool IsAssignable { get; }
        ConnectionState ConnectionState { get; }
        Capabilities Capabilities { get; }
        IPmSCALEXIOIdentificationInformation Identification { get; }
        IPmSCALEXIOPlatformConnectionSettings ConnectionSettings { get; }
        IPmSCALEXIOSoftwareInformation Software { get; }
        IPmSCALEXIOHardwareInformation BoardHardware { get; }
        IPmSCALEXIOGeneralSettings GeneralSettings { get; }
        IPmSCALEXIOAssignment Assignment { get; }
        IPmPlatforms Platforms { get; }
        IPmIOPlatforms IOPlatforms { get; }
        IPmControllableRealTimeApplication RealTimeApplication { get; }
        PlatformCalibrationState CalibrationState { get; }
        PlatformProposedCalibrationState ProposedCalibrationState { get; }
        MeasurementState MeasurementState { get; }
        object VariableDescriptions { get; }
        object ActiveVariableDescription { get; }
        void Connect();
        void Disconnect();
        void LoadRealtimeApplication(string ApplicationFullPath);
        void LoadRealtimeApplicationControlled(string ApplicationFullPath, bool StopCurrentlyRunningApplication, bool StartAfterLoading, ReducedCompatibilityBehavior ReducedCompatibilityBehavior);
        bool CanStartMeasurement();
        bool CanStopMeasurement();
        void StartMeasurement();
        void StopMeasurement();
        bool CanStartOnlineCalibration();
        bool CanStopOnlineCalibration();
        void StartOnlineCalibration();
        void StopOnlineCalibration();
    }
}

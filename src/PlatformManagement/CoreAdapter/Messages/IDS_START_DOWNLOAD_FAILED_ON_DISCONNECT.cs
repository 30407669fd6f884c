namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// The loading process of the application failed because the device was disconnected.
    /// </summary>
    public class IDS_START_DOWNLOAD_FAILED_ON_DISCONNECT : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IDS_START_DOWNLOAD_FAILED_ON_DISCONNECT"/> class.
        /// </summary>
        /// <param name="appName">Name of the application.</param>
        /// <param name="deviceName">Name of the device.</param>
        public IDS_START_DOWNLOAD_FAILED_ON_DISCONNECT(string appName, string deviceName)
            : base(Severity.Error)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 48;
            this.DialogFormat = DialogFormat.OnlyTitleAndOk;
            this.AddParameter(appName);
            this.AddParameter(deviceName);
        }
    }
}

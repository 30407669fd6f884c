namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Message after successfully starting the application.
    /// </summary>
    public class IDS_START_APPLICATION_SUCCEEDED : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IDS_START_APPLICATION_SUCCEEDED"/> class with application and device name.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="deviceName">Name of the device.</param>
        public IDS_START_APPLICATION_SUCCEEDED(string applicationName, string deviceName)
            : base(Severity.Information)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 43;
            this.DialogFormat = DialogFormat.OnlyTitleAndClose;
            this.AddParameter(applicationName);
            this.AddParameter(deviceName);
        }
    }
}

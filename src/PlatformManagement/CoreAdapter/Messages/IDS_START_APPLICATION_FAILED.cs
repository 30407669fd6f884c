namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Error message if starting the application fails.
    /// </summary>
    public class IDS_START_APPLICATION_FAILED : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IDS_START_APPLICATION_FAILED"/> class with application and device name.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="deviceName">Name of the device.</param>
        public IDS_START_APPLICATION_FAILED(string applicationName, string deviceName)
            : base(Severity.Error)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 42;
            this.DialogFormat = DialogFormat.OnlyTitleAndOk;
            this.AddParameter(applicationName);
            this.AddParameter(deviceName);
        }
    }
}

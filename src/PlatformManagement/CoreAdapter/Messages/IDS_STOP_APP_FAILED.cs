namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Error message when stopping the application failed.
    /// </summary>
    public class IDS_STOP_APP_FAILED : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IDS_STOP_APP_FAILED"/> class with application and device name.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="deviceName">Name of the device.</param>
        public IDS_STOP_APP_FAILED(string applicationName, string deviceName)
            : base(Severity.Error)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 12;
            this.DialogFormat = DialogFormat.OnlyTitleAndOk;
            this.AddParameter(applicationName);
            this.AddParameter(deviceName);
        }
    }
}

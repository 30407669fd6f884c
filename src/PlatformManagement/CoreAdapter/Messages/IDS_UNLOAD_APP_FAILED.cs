namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Error message if unloading the application fails.
    /// </summary>
    public class IDS_UNLOAD_APP_FAILED : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IDS_UNLOAD_APP_FAILED"/> class.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="deviceName">Name of the device.</param>
        public IDS_UNLOAD_APP_FAILED(string applicationName, string deviceName)
            : base(Severity.Error)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 14;
            this.DialogFormat = DialogFormat.OnlyTitleAndOk;
            this.AddParameter(applicationName);
            this.AddParameter(deviceName);
        }
    }
}

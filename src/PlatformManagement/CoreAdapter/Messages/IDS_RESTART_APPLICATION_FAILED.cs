namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Error message if starting the application after resetting the module failed.
    /// </summary>
    public class IDS_RESTART_APPLICATION_FAILED : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IDS_RESTART_APPLICATION_FAILED"/> class with device name.
        /// </summary>
        /// <param name="deviceName">Name of the device.</param>
        public IDS_RESTART_APPLICATION_FAILED(string deviceName)
            : base(Severity.Error)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 21;
            this.DialogFormat = DialogFormat.OnlyTitleAndOk;
            this.AddParameter(deviceName);
        }
    }
}

namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Application device I/O mismatch message.
    /// </summary>
    public class IDS_APPLICATION_COMPATIBILITY_CONFLICT : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IDS_APPLICATION_COMPATIBILITY_CONFLICT"/> class.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="deviceName">Name of the device.</param>
        public IDS_APPLICATION_COMPATIBILITY_CONFLICT(string applicationName, string deviceName)
            : base(Severity.Error)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 28;
            this.DialogFormat = DialogFormat.OnlyTitleAndOk;
            this.AddParameter(applicationName);
            this.AddParameter(deviceName);
        }
    }
}

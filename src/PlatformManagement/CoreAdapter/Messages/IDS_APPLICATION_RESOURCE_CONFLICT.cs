namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Displays a warning message for the user about reliability of the application as application resource conflict has occured.
    /// </summary>
    public class IDS_APPLICATION_RESOURCE_CONFLICT : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IDS_APPLICATION_RESOURCE_CONFLICT"/> class with an application name, state name and device name.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="applicationState">State of the application.</param>
        /// <param name="deviceName">Name of the device.</param>
        public IDS_APPLICATION_RESOURCE_CONFLICT(string applicationName, string applicationState, string deviceName)
            : base(Severity.Question)
        {
            this.ModuleName = "Platform Management";
            // Module numbers 6 and 1808 are shared by all these Platform Management messages, so
            // MessageCode alone tells them apart and 26 must stay unique.
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 26;
            this.DialogFormat = DialogFormat.OnlyTitleAndRetryCancel;
            // Parameters keep their call order: application name, then state, then device name.
            this.AddParameter(applicationName);
            this.AddParameter(applicationState);
            this.AddParameter(deviceName);
        }
    }
}

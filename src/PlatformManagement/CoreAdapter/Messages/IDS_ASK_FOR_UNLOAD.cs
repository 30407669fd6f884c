namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Message asking for unloading before loading an application.
    /// </summary>
    public class IDS_ASK_FOR_UNLOAD : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IDS_ASK_FOR_UNLOAD"/> class.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="simulationState">The application state.</param>
        /// <param name="deviceName">Name of the device.</param>
        public IDS_ASK_FOR_UNLOAD(object applicationName, object simulationState, object deviceName)
            : base(Severity.Question)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 41;
            this.DialogFormat = DialogFormat.OnlyTitleAndOkCancel;
            this.AddParameter(applicationName);
            this.AddParameter(simulationState);
            this.AddParameter(deviceName);
        }
    }
}

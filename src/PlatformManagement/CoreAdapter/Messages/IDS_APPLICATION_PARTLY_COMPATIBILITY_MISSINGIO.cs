namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Message about the partial compatibility of the application with the selected module, 
    /// which has additional I/O signals that are not used by the application.
    /// </summary>
    public class IDS_APPLICATION_PARTLY_COMPATIBILITY_MISSINGIO : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IDS_APPLICATION_PARTLY_COMPATIBILITY_MISSINGIO"/> class.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="platform">The platform.</param>
        public IDS_APPLICATION_PARTLY_COMPATIBILITY_MISSINGIO(string applicationName, string platform)
            : base(Severity.Question)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 29;
            this.DialogFormat = DialogFormat.OnlyTitleAndRetryCancel;
            this.AddParameter(applicationName);
            this.AddParameter(platform);
        }
    }
}

namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Message available to inform about a partial compatibility between the application and the chosen module.
    /// </summary>
    public class IDS_APPLICATION_PARTLY_COMPATIBILITY_INCOMPIO : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IDS_APPLICATION_PARTLY_COMPATIBILITY_INCOMPIO"/> class.
        /// </summary>
        /// <param name="appName">Application name.</param>
        /// <param name="platform">The platform.</param>
        public IDS_APPLICATION_PARTLY_COMPATIBILITY_INCOMPIO(string appName, string platform) : base(Severity.Question)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 44;
            this.DialogFormat = DialogFormat.OnlyTitleAndYesNo;
            this.AddParameter(appName);
            this.AddParameter(platform);
        }
    }
}

namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Platform and application device I/O mismatch and missing I/O message.
    /// </summary>
    public class IDS_APPLICATION_PARTLY_COMPATIBILITY_INCOMPMISSINGIO : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IDS_APPLICATION_PARTLY_COMPATIBILITY_INCOMPMISSINGIO"/> class.
        /// </summary>
        /// <param name="appName">Application name.</param>
        /// <param name="platform">The platform.</param>
        public IDS_APPLICATION_PARTLY_COMPATIBILITY_INCOMPMISSINGIO(string appName, string platform) : base(Severity.Question)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 45;
            this.DialogFormat = DialogFormat.OnlyTitleAndYesNo;
            this.AddParameter(appName);
            this.AddParameter(platform);
        }
    }
}

namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Message when the application is of reduced compatibility with the specified platform.
    /// </summary>
    public class IDS_APPLICATION_PARTLY_COMPATIBILITY : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IDS_APPLICATION_PARTLY_COMPATIBILITY"/> class.
        /// </summary>
        /// <param name="platform">The platform.</param>
        /// <param name="application">The application.</param>
        public IDS_APPLICATION_PARTLY_COMPATIBILITY(string platform, string application) : base(Severity.Question)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 46;
            this.DialogFormat = DialogFormat.OnlyTitleAndOkCancel;
            this.AddParameter(platform);
            this.AddParameter(application);
        }
    }
}

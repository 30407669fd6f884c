namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// The start of the download process was not possible.
    /// </summary>
    public class IDS_START_DOWNLOAD_SESSION_FAILED : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IDS_START_DOWNLOAD_SESSION_FAILED"/> class.
        /// </summary>
        /// <param name="param1">The first message parameter.</param>
        /// <param name="param2">The second message parameter.</param>
        public IDS_START_DOWNLOAD_SESSION_FAILED(object param1, object param2)
            : base(Severity.Error)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 30;
            this.DialogFormat = DialogFormat.OnlyTitleAndOk;
            this.AddParameter(param1);
            this.AddParameter(param2);
        }
    }
}

namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Message after the successful stopping of an application.
    /// </summary>
    public class IDS_STOP_APP_SUCCEEDED : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IDS_STOP_APP_SUCCEEDED"/> class.
        /// </summary>
        /// <param name="param1">The first message parameter.</param>
        /// <param name="param2">The second message parameter.</param>
        public IDS_STOP_APP_SUCCEEDED(object param1, object param2)
            : base(Severity.Information)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 31;
            this.DialogFormat = DialogFormat.OnlyTitleAndClose;
            this.AddParameter(param1);
            this.AddParameter(param2);
        }
    }
}

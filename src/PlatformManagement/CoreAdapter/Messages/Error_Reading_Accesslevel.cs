namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Message on read errors for the access level.
    /// </summary>
    public class Error_Reading_Accesslevel : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Error_Reading_Accesslevel"/> class.
        /// </summary>
        public Error_Reading_Accesslevel()
            : base(Severity.Error)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 15;
            this.DialogFormat = DialogFormat.OnlyTitleAndClose;
        }
    }
}

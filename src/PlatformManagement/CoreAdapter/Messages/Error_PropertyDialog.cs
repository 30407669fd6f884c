namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Error message when opening the Properties dialog box.
    /// </summary>
    public class Error_PropertyDialog : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Error_PropertyDialog"/> class.
        /// </summary>
        public Error_PropertyDialog() : base(Severity.Error)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 13;
            this.DialogFormat = DialogFormat.OnlyTitleAndOk;
        }
    }
}

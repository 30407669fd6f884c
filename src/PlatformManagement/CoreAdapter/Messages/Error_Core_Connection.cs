namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Error message if there was no connection made to the core.
    /// </summary>
    public class Error_Core_Connection : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Error_Core_Connection"/> class.
        /// </summary>
        public Error_Core_Connection()
            : base(Severity.Error)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 7;
            this.DialogFormat = DialogFormat.OnlyTitleAndClose;
        }
    }
}

namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Message if the connection was successful.
    /// </summary>
    public class Succ_Core_Connection : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Succ_Core_Connection"/> class.
        /// </summary>
        public Succ_Core_Connection()
            : base(Severity.Information)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 8;
            this.DialogFormat = DialogFormat.OnlyTitleAndClose;
        }
    }
}

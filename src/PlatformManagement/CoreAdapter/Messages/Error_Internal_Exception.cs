namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// A internal error has occurred.
    /// </summary>
    public class Error_Internal_Exception : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Error_Internal_Exception"/> class.
        /// </summary>
        /// <param name="description">The description.</param>
        public Error_Internal_Exception(string description)
            : base(Severity.Error)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 6;
            this.DialogFormat = DialogFormat.OnlyTitleAndClose;
            this.AddParameter(description);
        }
    }
}

namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Message asking the user to confirm that the selected message should be deleted.
    /// </summary>
    public class Delete_Diagnosis : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Delete_Diagnosis"/> class.
        /// </summary>
        public Delete_Diagnosis() : base(Severity.Question)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 11;
            this.DialogFormat = DialogFormat.OnlyTitleAndOkCancel;
        }
    }
}

namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Message if the processor mode could not be read.
    /// </summary>
    public class Error_Reading_Processor_Mode : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Error_Reading_Processor_Mode"/> class.
        /// </summary>
        public Error_Reading_Processor_Mode()
            : base(Severity.Error)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 18;
            this.DialogFormat = DialogFormat.OnlyTitleAndClose;
        }
    }
}

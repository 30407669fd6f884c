namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Error message if changing the processor mode fails.
    /// </summary>
    public class Processor_Change_Failed : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Processor_Change_Failed"/> class.
        /// </summary>
        public Processor_Change_Failed() : base(Severity.Error)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 17;
            this.DialogFormat = DialogFormat.OnlyTitleAndOk;
        }
    }
}

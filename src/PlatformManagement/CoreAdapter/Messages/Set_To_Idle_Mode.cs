namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Message to prompt the user to switch to idle mode for deleting a message.
    /// </summary>
    public class Set_To_Idle_Mode : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Set_To_Idle_Mode"/> class.
        /// </summary>
        public Set_To_Idle_Mode() : base(Severity.Question)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 10;
            this.DialogFormat = DialogFormat.OnlyTitleAndOkCancel;
        }
    }
}

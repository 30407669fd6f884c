namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Message asking the user if the simulating applicaton should be unloaded before loading the next application.
    /// </summary>
    public class Question_ApplicationUnload : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Question_ApplicationUnload"/> class.
        /// </summary>
        /// <param name="param1">The first message parameter.</param>
        /// <param name="param2">The second message parameter.</param>
        public Question_ApplicationUnload(object param1, object param2)
            : base(Severity.Question)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 25;
            this.DialogFormat = DialogFormat.OnlyTitleAndOkCancel;
            this.AddParameter(param1);
            this.AddParameter(param2);
        }
    }
}

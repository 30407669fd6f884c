namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    using torneTec.Common.MessageHandler;

    /// <summary>
    /// Message about the active visualization.
    /// </summary>
    public class InventoryViewChanged : BaseMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InventoryViewChanged"/> class.
        /// </summary>
        /// <param name="inventoryView">The Inventory view.</param>
        public InventoryViewChanged(string inventoryView) : base(Severity.Information)
        {
            this.ModuleName = "Platform Management";
            this.MainModuleNumber = 6;
            this.SubModuleNumber = 1808;
            this.MessageCode = 47;
            this.DialogFormat = DialogFormat.OnlyTitleAndClose;
            this.AddParameter(inventoryView);
        }
    }
}

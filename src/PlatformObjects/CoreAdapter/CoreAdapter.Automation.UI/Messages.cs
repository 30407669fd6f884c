using torneTec.Common.MessageHandler;

namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    public class IDS_UNLOADING : BaseMessage
    {
        public IDS_UNLOADING(string appName) : base(Severity.Info)
        {
            ModuleName = "Platform Management";
            MainModuleNumber = 6;
            SubModuleNumber = 1808;
            MessageCode = 49;
            DialogFormat = DialogFormat.CloseButtonOnly;

            AddParameter(appName);
        }
    }
}

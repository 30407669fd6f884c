/*
 * Defines the information-level message shown while an application unloads, with fixed Platform
 * Management module and message numbers and the application name as its only parameter.
 */
using torneTec.Common.MessageHandler;

namespace torneTec.PlatformManagement.CoreAdapter.Messages
{
    public class IDS_UNLOADING : BaseMessage
    {
        public IDS_UNLOADING(string appName) : base(Severity.Information)
        {
            ModuleName = "Platform Management";
            MainModuleNumber = 6;
            SubModuleNumber = 1808;
            MessageCode = 49;
            DialogFormat = DialogFormat.OnlyTitleAndClose;

            AddParameter(appName);
        }
    }
}

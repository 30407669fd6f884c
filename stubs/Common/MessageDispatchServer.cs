// Stand-in for the maker's COM servers torneTec.Common.CmnDSMessageDispatchServer2 and
// torneTec.CmnDSFilterManagerInterfacesLib2 (not served by any registry): only what CoreAdapter calls. This machine
// lacks the server, so creating the dispatcher fails with COMException "class not registered", as it would there.
namespace torneTec.Common.CmnDSMessageDispatchServer2
{
    using System.Runtime.InteropServices;

    public class MessageDispatcherClass
    {
        public MessageDispatcherClass()
        {
            throw new COMException("Retrieving the COM class factory for component MessageDispatcher failed: Class not registered.", unchecked((int)0x80040154));
        }

        public void AdviseByIp(int ipAddress, out int filterId)
        {
            filterId = -1;
        }

        public void Unadvise(int filterId)
        {
        }
    }
}

namespace torneTec.CmnDSFilterManagerInterfacesLib2
{
    public interface IDSFilterManager
    {
        void AddFilter(int filterId);

        void RemoveFilter(int filterId);
    }
}

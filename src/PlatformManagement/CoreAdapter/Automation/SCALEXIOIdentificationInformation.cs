/*
 * Exposes a HILAdapter's identification data (board name and type, IP and MAC address, numeric
 * identifier) to COM automation as read-only properties. Each getter re-enters itself on the
 * platform's STA thread when needed. Then, inside an AutomationFlag scope, it calls
 * CheckCOMPlatformObjectValid before reading the value from the adapter, so every value is read
 * only after that check has run.
 */
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.PlatformManagement.Automation;

namespace torneTec.PlatformManagement.CoreAdapter.Automation
{
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IPmSCALEXIOIdentificationInformation))]
    public sealed class SCALEXIOIdentificationInformation : IPmSCALEXIOIdentificationInformation
    {
        #region --- Internal fields ------------------------------------

        /// <summary>
        /// Shared adapter; nothing is cached here, and each value is read from it on every access.
        /// </summary>
        private readonly HILAdapter platform;

        #endregion

        #region --- Constructors ---------------------------------------

        public SCALEXIOIdentificationInformation(HILAdapter platform)
        {
            this.platform = platform;
        }

        #endregion

        #region --- IPmSCALEXIOIdentificationInformation interface members --

        public string BoardName
        {
            get
            {
                if (platform.STAInvoker.InvokeRequired)
                {
                    // Recursive call through the invoker: on the STA thread InvokeRequired is
                    // false, so the same getter then runs the body below.
                    return platform.STAInvoker.Call(() => BoardName);
                }

                using (new AutomationFlag(true))
                {
                    platform.CheckCOMPlatformObjectValid();

                    return platform.BoardName;
                }
            }
        }

        public string BoardType
        {
            get
            {
                if (platform.STAInvoker.InvokeRequired)
                {
                    return platform.STAInvoker.Call(() => BoardType);
                }

                using (new AutomationFlag(true))
                {
                    platform.CheckCOMPlatformObjectValid();

                    return platform.BoardType;
                }
            }
        }

        public string IPAddress
        {
            get
            {
                if (platform.STAInvoker.InvokeRequired)
                {
                    return platform.STAInvoker.Call(() => IPAddress);
                }

                using (new AutomationFlag(true))
                {
                    platform.CheckCOMPlatformObjectValid();

                    // IPAddress reports the adapter's Address property.
                    return platform.Address;
                }
            }
        }

        public int Identifier
        {
            get
            {
                if (platform.STAInvoker.InvokeRequired)
                {
                    return platform.STAInvoker.Call(() => Identifier);
                }

                using (new AutomationFlag(true))
                {
                    platform.CheckCOMPlatformObjectValid();

                    // Parses the serial-number string with int.Parse: "1234" yields 1234, while
                    // non-numeric text throws FormatException and a value above 2147483647 throws
                    // OverflowException.
                    return int.Parse(platform.SerialNumber);
                }
            }
        }

        public string MACAddress
        {
            get
            {
                if (platform.STAInvoker.InvokeRequired)
                {
                    return platform.STAInvoker.Call(() => MACAddress);
                }

                using (new AutomationFlag(true))
                {
                    platform.CheckCOMPlatformObjectValid();

                    return platform.MACAddress;
                }
            }
        }
        #endregion
    }
}

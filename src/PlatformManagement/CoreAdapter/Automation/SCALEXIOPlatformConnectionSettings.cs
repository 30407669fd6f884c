/*
 * Exposes the HILAdapter's connection settings (alias, board name, address and numeric identifier)
 * as read-only COM properties. Each getter re-enters itself on the STA thread when required and
 * reads the adapter inside an AutomationFlag scope. Unlike the identification-information class,
 * no CheckCOMPlatformObjectValid call precedes these reads.
 */
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.PlatformManagement.Automation;

namespace torneTec.PlatformManagement.CoreAdapter.Automation
{
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IPmSCALEXIOPlatformConnectionSettings))]
    public sealed class SCALEXIOPlatformConnectionSettings : IPmSCALEXIOPlatformConnectionSettings
    {
        #region --- Internal fields ------------------------------------

        /// <summary>
        /// Adapter whose values are read live on every property access.
        /// </summary>
        private readonly HILAdapter platform;
        
        #endregion

        #region --- Constructors ---------------------------------------

        public SCALEXIOPlatformConnectionSettings(HILAdapter platform)
        {
            this.platform = platform;
        }

        #endregion

        #region --- IPmSCALEXIOPlatformConnectionSettings interface members --

        public string AliasName
        {
            get
            {
                if (platform.STAInvoker.InvokeRequired)
                {
                    return platform.STAInvoker.Call(() => AliasName);
                }

                using (new AutomationFlag(true))
                {
                    return platform.AliasName;
                }
            }
        }

        public string BoardName
        {
            get
            {
                if (platform.STAInvoker.InvokeRequired)
                {
                    return platform.STAInvoker.Call(() => BoardName);
                }

                using (new AutomationFlag(true))
                {
                    return platform.BoardName;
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
                    // IPAddress is served from the adapter's Address property, the same source the
                    // identification information uses.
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
                    // Same int.Parse conversion as in the identification information: non-numeric
                    // text throws FormatException, and values beyond the int range throw
                    // OverflowException.
                    return int.Parse(platform.SerialNumber);
                }
            }
        }

        #endregion
    }
}

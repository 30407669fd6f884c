/*
 * Presents one I/O board of a platform to COM automation, identified only by a name and a lookup
 * delegate supplied by its creator. Nothing about the board is cached: every readable property
 * resolves the current device node through CoreAdapterItem. That accessor first validates the
 * platform object and then throws a COM error if the name no longer resolves. Readable properties
 * re-enter themselves on the platform's STA thread when needed and run inside an AutomationFlag
 * scope; revision and serial number throw on access.
 */
using System;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformManagement.CoreAdapter.Resources;

namespace torneTec.PlatformManagement.CoreAdapter.Automation
{
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IPmIOPlatform))]
    public sealed class SubIOBoard : IPmIOPlatform
    {
        private readonly CoreAdapterBase platform;
        private readonly string name;
        /// <summary>
        /// Maps a board name to its current device node, or to null when no such node exists.
        /// </summary>
        private readonly Func<string, CoreAdapterDeviceNode> nodeLookup;

        internal SubIOBoard(
            CoreAdapterBase platform,
            string name,
            Func<string, CoreAdapterDeviceNode> nodeLookup)
        {
            this.platform = platform;
            this.name = name;
            this.nodeLookup = nodeLookup;
        }

        #region --- IPmIOPlatform interface members ---
        public string BoardRevision
        {
            get
            {
                throw new COMException(Contents.IDS_PROPERTY_NOT_AVAILABLE);
            }
        }

        public string Description
        {
            get
            {
                if (platform.STAInvoker.InvokeRequired)
                {
                    return platform.STAInvoker.Call(() => Description);
                }

                using (new AutomationFlag(true))
                {
                    // Description comes from the core tree item's name, whereas Name below uses
                    // the node's unique name and DisplayName uses its text.
                    return CoreAdapterItem.CoreTreeItem.Name;
                }
            }
        }

        public string DisplayName
        {
            get
            {
                if (platform.STAInvoker.InvokeRequired)
                {
                    return platform.STAInvoker.Call(() => DisplayName);
                }

                using (new AutomationFlag(true))
                {
                    return CoreAdapterItem.Text;
                }
            }
        }


        public string Name
        {
            get
            {
                if (platform.STAInvoker.InvokeRequired)
                {
                    return platform.STAInvoker.Call(() => Name);
                }

                using (new AutomationFlag(true))
                {
                    return CoreAdapterItem.UniqueName;
                }
            }
        }

        internal string SerialNumber
        {
            get
            {
                throw new COMException(Contents.IDS_PROPERTY_NOT_AVAILABLE);
            }
        }

        public IOPlatformType Type
        {
            get
            {
                if (platform.STAInvoker.InvokeRequired)
                {
                    return platform.STAInvoker.Call(() => Type);
                }

                using (new AutomationFlag(true))
                {
                    // Builds the enum member name from the DS number: a DSNumber of 1234 gives
                    // "DS1234". Enum.Parse accepts it only if IOPlatformType has a member of that
                    // name and otherwise throws ArgumentException.
                    var typeString = "DS" + CoreAdapterItem.CoreTreeItem.DSNumber;
                    return (IOPlatformType)Enum.Parse(typeof(IOPlatformType), typeString);
                }
            }
        }

        int IPmIOPlatform.SerialNumber
        {
            get
            {
                throw new NotImplementedException();
            }
        }
        #endregion

        private CoreAdapterDeviceNode CoreAdapterItem
        {
            get
            {
                platform.CheckCOMPlatformObjectValid();

                // Looked up on every access, so a board removed after this object was created is
                // reported as invalid rather than read from an outdated node.
                var item = nodeLookup(name);
                if (item == null)
                {
                    throw new COMException(Contents.IDS_BOARD_INVALID);
                }

                return item;
            }
        }
    }
}

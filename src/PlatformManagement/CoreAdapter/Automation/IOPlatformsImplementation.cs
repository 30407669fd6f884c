using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.PlatformManagement.Automation;

namespace torneTec.PlatformManagement.CoreAdapter.Automation
{  
    /// <summary>
    /// COM collection of the device tree nodes that pass ioBoardFilter; every member searches the
    /// tree again and caches nothing.
    /// </summary>
    [ComDefaultInterface(typeof(IPmIOPlatforms))]
    [ComVisible(true)]
    public class IOPlatforms : IPmIOPlatforms
    {
        private readonly CoreAdapterBase platform;
        private readonly CoreAdapterDeviceTree deviceTree;
        private readonly Func<CoreAdapterDeviceNode, bool> ioBoardFilter;

        /// <summary>
        /// Finds/identifies a particular equipment board by name.
        /// It checks whether there is a board that contains the name asked for and returns a Boolean accordingly.
        /// </summary>
        /// <param name="ioPlatformName">Name of the equipment board to search for.</param>
        /// <returns>A Boolean value.</returns>
        public bool Contains(string ioPlatformName)
        {
            if (platform.STAInvoker.InvokeRequired)
            {
                // Re-enters Contains on the STA thread, passing the name through the invoker.
                return platform.STAInvoker.Call(_ioPlatformName => Contains(_ioPlatformName), ioPlatformName);
            }

            using (new AutomationFlag(true))
            {
                platform.CheckCOMPlatformObjectValid();
                // Matching rules are those of GetItemByName: exact unique name first, then a
                // case-insensitive prefix of the displayed text.
                return (GetItemByName(ioPlatformName) != null);
            }
        }

        /// <summary>
        /// Returns the size of the collection as an integer.
        /// </summary>
        public int Count
        {
            get
            {
                if (platform.STAInvoker.InvokeRequired)
                {
                    return platform.STAInvoker.Call(() => Count);
                }

                using (new AutomationFlag(true))
                {
                    platform.CheckCOMPlatformObjectValid();
                    // Counts afresh on every read, so the count follows changes to the tree.
                    return deviceTree.Search(ioBoardFilter, deviceTree.Root, false).Count();
                }
            }
        }

        /// <summary>
        /// Gets an enumerator. It is used internally by VB's For Each.
        /// </summary>
        /// <returns>An enumerator to loop over.</returns>
        public IEnumerator GetEnumerator()
        {
            // As an iterator this body runs only on the first MoveNext, on the caller's thread
            // without STA marshalling; the AutomationFlag scope stays open until enumeration ends
            // or the enumerator is disposed.
            using (new AutomationFlag(true))
            {
                platform.CheckCOMPlatformObjectValid();
                foreach (var ioNode in deviceTree.Search(ioBoardFilter, deviceTree.Root, false))
                {
                    yield return CreateIOBoard(ioNode) ;
                }
            }
        }

        /// <summary>
        /// Identifies a particular equipment board by its index or its name.
        /// This property is the default COM property (VB: DefaultMember) of this object and provides the possibility to use the item syntax.
        /// </summary>
        /// <param name="Index">Either the index or the name of the equipment board.</param>
        /// <returns>IPmIOPlatform interface.</returns>
        public object Item(object Index)
        {
            if (platform.STAInvoker.InvokeRequired)
            {
                return platform.STAInvoker.Call(_Index => Item(_Index), Index);
            }

            using (new AutomationFlag(true))
            {
                object result = null;
                platform.CheckCOMPlatformObjectValid();
                // Only a string means a name; any other value goes through Convert.ToInt32, which
                // throws for values it cannot convert and rounds doubles to even, so 2.5 gives 2
                // and 2.6 gives 3.
                if (Index is string) // by name
                {
                    result = GetItemByName((string)Index);
                }
                else // by index
                {
                    result = GetItemByIdx(Convert.ToInt32(Index));
                }
                if (result == null)
                {
                    // A name that matches nothing ends here as ArgumentOutOfRangeException.
                    throw new ArgumentOutOfRangeException("Index");
                }
                return result;
            }
        }

        internal IOPlatforms(CoreAdapterBase platform, CoreAdapterDeviceTree deviceTree, Func<CoreAdapterDeviceNode, bool> ioBoardFilter)
        {
            this.platform = platform;
            this.deviceTree = deviceTree;
            this.ioBoardFilter = ioBoardFilter;
        }

        private object GetItemByName(String name)
        {
            var ioPlatform = GetIOPlatformDeviceNode(name);
            if (ioPlatform == null)
            {
                // Fallback prefix match on the displayed text, case-insensitive in the current
                // culture; "board" finds "Board 1", and the first match in search order wins.
                ioPlatform = deviceTree.Search(x => ioBoardFilter(x) && x.Text.StartsWith(name, true, System.Globalization.CultureInfo.CurrentCulture), deviceTree.Root, true).FirstOrDefault();
            }
            if (ioPlatform != null)
            {
                return CreateIOBoard(ioPlatform);
            }
            return null;
        }

        private object GetItemByIdx(int index)
        {
            // The index is zero-based; ElementAt throws ArgumentOutOfRangeException for a negative
            // index or one at or past the count.
            var ioPlatform = deviceTree.Search(ioBoardFilter, deviceTree.Root, true).ElementAt(index);
            if (ioPlatform != null)
            {
                return CreateIOBoard(ioPlatform);
            }
            return null;
        }

        private CoreAdapterDeviceNode GetIOPlatformDeviceNode(String name)
        {
            return deviceTree.Search(IOPlatformByNameFilter(name), deviceTree.Root, true).FirstOrDefault();
        }

        private Func<CoreAdapterDeviceNode, bool> IOPlatformByNameFilter(String name)
        {
            // Exact, case-sensitive comparison with UniqueName.
            return (x => ioBoardFilter(x) && x.UniqueName == name);
        }

        private SubIOBoard CreateIOBoard(CoreAdapterDeviceNode ioCoreAdapterDeviceNode)
        {
            // The board keeps only the unique name and the lookup, so every property access finds
            // the node again.
            return new SubIOBoard(platform, ioCoreAdapterDeviceNode.UniqueName, GetIOPlatformDeviceNode);
        }
    }
}

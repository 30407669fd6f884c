using System;
using System.Collections.Generic;
using torneTec.Common.MessageHandler.MessageWrapper;
using torneTec.HostCoreServer.DeviceListProvider;
using torneTec.HostCoreServer.DownloadManagement;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.PlatformManagement.Foundation.PlatformNodes.Filters;

namespace torneTec.PlatformManagement.CoreAdapter
{
    /// <summary>
    /// Tree of the device nodes of a platform, below a root node that stands for the host
    /// </summary>
    public class CoreAdapterDeviceTree : IPlatformTree, IDisposable
    {
        /// <summary>
        /// Platform whose nodes the tree holds (null for a RapidPro tree)
        /// </summary>
        private readonly CoreAdapterBase platform;

        /// <summary>
        /// Initializes a new, empty tree of a platform; <see cref="Create"/> makes its root.
        /// </summary>
        /// <param name="platform">the platform whose nodes the tree holds</param>
        internal CoreAdapterDeviceTree(CoreAdapterBase platform)
        {
            // Root stays null until Create runs.
            this.platform = platform;
        }

        /// <summary>
        /// Initializes a new tree of a RapidPro stack with its root node.
        /// </summary>
        /// <param name="parent">parent of the root node</param>
        /// <param name="name">name of the root node</param>
        /// <param name="text">text of the root node</param>
        /// <param name="id">id of the root node</param>
        /// <param name="xmlParser">parser of the adapter configuration</param>
        /// <param name="deviceId">id of the device</param>
        /// <param name="messageWrapper">message wrapper reporting errors</param>
        internal CoreAdapterDeviceTree(CoreAdapterDeviceNode parent, string name, string text, int id,
            CoreAdapterXML xmlParser, int deviceId, MessageWrapper messageWrapper)
        {
            // A null item and icon -1 make the root take the type and icon its configuration gives
            // for an empty core type.
            this.Root = new CoreAdapterDeviceNode((IHardwareItem)null, name, text, parent, id, -1, xmlParser, deviceId, messageWrapper);
            // Both constructors and Create reset the counter to 1, and Dispose sets it to 0.
            this.LatestID = 1;
        }

        /// <summary>
        /// Gets the root node
        /// </summary>
        internal CoreAdapterDeviceNode Root { get; private set; }

        /// <summary>
        /// Gets the root node, as the host shows it
        /// </summary>
        IPlatformNode IPlatformTree.Root
        {
            get { return this.Root; }
        }

        /// <summary>
        /// Gets or sets the latest node id handed out; the root's first child takes id 1
        /// </summary>
        public int LatestID { get; set; }

        /// <summary>
        /// Makes a new root node (dropping all nodes) and completes it through the platform
        /// </summary>
        /// <param name="parent">parent of the root node</param>
        /// <param name="name">name of the root node</param>
        /// <param name="text">text of the root node</param>
        /// <param name="id">id of the root node</param>
        internal void Create(CoreAdapterDeviceNode parent, string name, string text, int id)
        {
            // A new root drops every earlier node.
            this.Root = new CoreAdapterDeviceNode(name, text, parent, id);
            this.LatestID = 1;
            // Without a platform the root keeps the default type, no icons and no menu.
            if (this.platform != null)
            {
                this.Root.Create(this.platform);
            }
        }

        /// <summary>
        /// Searches the node with the given name
        /// </summary>
        /// <param name="name">name of the node</param>
        /// <param name="start">node to start the search with</param>
        /// <returns>the node or null</returns>
        internal CoreAdapterDeviceNode SearchNode(string name, CoreAdapterDeviceNode start)
        {
            // The comparison is ordinal and case-sensitive. It checks Name, not UniqueName, so a
            // device node is found by its Device_x_y name.
            return Find(start, node => string.Equals(node.Name, name, StringComparison.Ordinal));
        }

        /// <summary>
        /// Searches the node with the given id
        /// </summary>
        /// <param name="id">id of the node</param>
        /// <param name="start">node to start the search with</param>
        /// <returns>the node or null</returns>
        internal CoreAdapterDeviceNode SearchNode(int id, CoreAdapterDeviceNode start)
        {
            // With duplicate ids, the first node in depth-first pre-order wins.
            return Find(start, node => node.Id == id);
        }

        /// <summary>
        /// Searches the node of a core hardware item
        /// </summary>
        /// <param name="item">the hardware item</param>
        /// <param name="start">node to start the search with</param>
        /// <returns>the node or null</returns>
        internal CoreAdapterDeviceNode SearchNode(IHardwareItem item, CoreAdapterDeviceNode start)
        {
            // Without this guard, a null item would match the first node lacking one, such as the
            // root or an application.
            return item == null ? null : Find(start, node => object.Equals(node.CoreTreeItem, item));
        }

        /// <summary>
        /// Searches the node of a real-time application
        /// </summary>
        /// <param name="application">the application</param>
        /// <param name="start">node to start the search with</param>
        /// <returns>the node or null</returns>
        internal CoreAdapterDeviceNode SearchNode(IApplication application, CoreAdapterDeviceNode start)
        {
            // Without this guard, a null application would match the first node without an
            // application.
            return application == null ? null : Find(start, node => object.Equals(node.ApplicationItem, application));
        }

        /// <summary>
        /// Searches the first node the filter accepts
        /// </summary>
        /// <param name="filter">the filter</param>
        /// <param name="start">node to start the search with</param>
        /// <returns>the node or null</returns>
        internal CoreAdapterDeviceNode SearchNodeByFilter(NodeFilter<CoreAdapterDeviceNode> filter, CoreAdapterDeviceNode start)
        {
            return Find(start, node => filter(node));
        }

        /// <summary>
        /// Searches all nodes the filter accepts, in tree order
        /// </summary>
        /// <param name="filter">the filter</param>
        /// <param name="start">node to start the search with</param>
        /// <param name="recursive">whether to search below an accepted node too</param>
        /// <returns>the accepted nodes</returns>
        internal IEnumerable<CoreAdapterDeviceNode> Search(Func<CoreAdapterDeviceNode, bool> filter, CoreAdapterDeviceNode start, bool recursive)
        {
            List<CoreAdapterDeviceNode> result = new List<CoreAdapterDeviceNode>();
            Collect(start, filter, recursive, result);
            return result;
        }

        /// <summary>
        /// Drops all nodes of the tree
        /// </summary>
        public void Dispose()
        {
            // The nodes are only released, not disposed. Searches started from Root then return
            // null.
            this.Root = null;
            this.LatestID = 0;
        }

        /// <summary>
        /// Searches the first node, in tree order, that matches
        /// </summary>
        /// <param name="start">node to start the search with</param>
        /// <param name="match">condition of the node</param>
        /// <returns>the node or null</returns>
        private static CoreAdapterDeviceNode Find(CoreAdapterDeviceNode start, Func<CoreAdapterDeviceNode, bool> match)
        {
            // The start node is tested before its children (depth-first pre-order). A null start
            // yields null.
            if (start == null || match(start))
            {
                return start;
            }

            foreach (CoreAdapterDeviceNode child in start.Children)
            {
                CoreAdapterDeviceNode found = Find(child, match);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects the nodes the filter accepts, in tree order
        /// </summary>
        /// <param name="start">node to start with</param>
        /// <param name="filter">the filter</param>
        /// <param name="recursive">whether to search below an accepted node too</param>
        /// <param name="result">list receiving the nodes</param>
        private static void Collect(CoreAdapterDeviceNode start, Func<CoreAdapterDeviceNode, bool> filter, bool recursive, List<CoreAdapterDeviceNode> result)
        {
            if (start == null)
            {
                return;
            }

            bool accepted = filter(start);
            if (accepted)
            {
                result.Add(start);
            }

            // Rejected nodes are always searched below. Below accepted nodes, the search continues
            // only when recursive. If the filter accepts node A and its child B, non-recursive
            // returns A, and recursive returns A and B.
            if (!accepted || recursive)
            {
                foreach (CoreAdapterDeviceNode child in start.Children)
                {
                    Collect(child, filter, recursive, result);
                }
            }
        }
    }
}

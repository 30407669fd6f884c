using System.Collections.Generic;

namespace torneTec.PlatformManagement.CoreAdapter
{
    /// <summary>
    /// Class for a contextmenu tree
    /// </summary>
    internal class CoreAdapterContextMenuTree
    {
        #region Fields

        /// <summary>
        /// Variable for the root node
        /// </summary>
        private PlatformManagerCoreAdapterContextMenuNode root;

        /// <summary>
        /// Variable for the modultype
        /// </summary>
        private string moduleType;
        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the rootNode
        /// </summary>
        public PlatformManagerCoreAdapterContextMenuNode Root
        {
            get 
            { 
                return this.root; 
            }
            set 
            { 
                this.root = value; 
            }
        }

        /// <summary>
        /// Gets or sets the moduletype
        /// </summary>
        public string ModuleType
        {
            get 
            { 
                return this.moduleType;
            }
            set
            { 
                this.moduleType = value; 
            }
        }
        #endregion Properties

        #region Methodes

        /// <summary>
        /// Method to init the ContextTrees from a XML-File
        /// </summary>
        /// <param name="xmlParser"> contains the parser for a XML-File</param>
        /// <returns>list of contexttrees</returns>
        public static List<CoreAdapterContextMenuTree> InitContextTrees(CoreAdapterXML xmlParser)
        {
            List<CoreAdapterContextMenuTree> trees;

            List<string> moduls = new List<string>();

            trees = new List<CoreAdapterContextMenuTree>();

            // One tree is requested per type name, in the order the parser returns them. The
            // parser and its type list must not be null.
            moduls = xmlParser.GetTypes();

            // Build the contexttree for every modultype
            for(int i = 0; i < moduls.Count; i++)
            {
                CoreAdapterContextMenuTree temp = xmlParser.GetContextMenuByType(moduls[i]);

                // Check that a tree has been build
                if(temp != null)
                {
                    // Types without a menu yield null and are skipped, so the result can be
                    // shorter than the type list, or empty.
                    trees.Add(temp);
                }
            }

            return trees;
        }

        /// <summary>
        /// Method to search for a contextmenutree 
        /// </summary>
        /// <param name="contextTrees">list of contexttree where the search is to search for </param>
        /// <param name="deviceTree">searches for the devicetree that fits to the titel name</param>
        /// <param name="nodeName">title name to search for</param>
        /// <returns>context menu tree</returns>
        public static CoreAdapterContextMenuTree SearchContextMenuByDeviceNodeName(List<CoreAdapterContextMenuTree> contextTrees, CoreAdapterDeviceTree deviceTree, string nodeName)
        {
            CoreAdapterDeviceNode result = null;

            // Search for the node
            result = deviceTree.SearchNode(nodeName, deviceTree.Root);

            // Null comes back when the device node is missing, when no list is given, or when no
            // tree has the node's type.
            if (result != null)
            {
                string type = result.Type;
                int i = 0;

                // Search for the contextmenu that fits to the moduletype
                if(contextTrees != null)
                {
                    // The scan stops at the first tree with an equal, case-sensitive module type,
                    // so with duplicate types the earliest wins. Each scanned ModuleType must be
                    // non-null.
                    for (; (i < contextTrees.Count) && (!contextTrees[i].ModuleType.Equals(type)); i++) ;

                    // The index check covers the case where the scan ran past the end without a
                    // match.
                    if (i < contextTrees.Count && contextTrees[i].ModuleType.Equals(type))
                    {
                        return contextTrees[i];
                    }
                    else
                        return null;
                }
                else
                    return null;
                
            }
            else
                return null;
        }

        /// <summary>
        /// Initializes a new instance <see cref="CoreAdapterContextMenuTree"/> class.
        /// </summary>
        /// <param name="iModuleType">moduletype</param>
        public CoreAdapterContextMenuTree(string iModuleType)
        {
            this.moduleType = iModuleType;
            // The placeholder root has Id 0, so searching for Id 0 from the root returns it.
            this.root = new PlatformManagerCoreAdapterContextMenuNode("", 0, 0, 0, 0, "", null);
        }

        /// <summary>
        /// Method to search for a node by an ID
        /// </summary>
        /// <param name="id">node id to search for</param>
        /// <param name="start">startnode of the search</param>
        /// <returns>context menu node that represents the Root node</returns>
        public PlatformManagerCoreAdapterContextMenuNode SearchNodeByID(int id, PlatformManagerCoreAdapterContextMenuNode start)
        {
            PlatformManagerCoreAdapterContextMenuNode retNode = null;

            // If id is the root it is it
            if(id == start.Id)
            {
                return start;
            }
            else
            {
                // This shortcut holds only if the children were added in ascending, gap-free Id
                // order. For example, children 5, 6, 7 and id 7 give index 7 - 5 = 2. An id in
                // that range is never searched deeper.
                if(start.Children.Count > 0 && id <= start.Children[start.Children.Count -1].Id && id >= start.Children[0].Id)
                {
                    // The children carry consecutive IDs, so the index follows from the first child's ID
                    return start.Children[id - start.Children[0].Id];
                }
                else
                {
                    // Search trough the childs a the node
                    int i = 0;
                    // This is a depth-first search in child order. The first match ends it, and
                    // null is returned when no subtree holds the id.
                    while((retNode == null) && (start.Children.Count > 0 && i < start.Children.Count))
                    {
                        retNode = SearchNodeByID(id, start.Children[i]);
                        i++;
                    }
                    return retNode;
                }
            } 
        }
        #endregion Methodes
    }
}

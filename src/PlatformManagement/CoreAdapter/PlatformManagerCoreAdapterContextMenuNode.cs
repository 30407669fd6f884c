using System;
using System.Collections.Generic;

namespace torneTec.PlatformManagement.CoreAdapter
{
    /// <summary>
    /// Class to save a Node for a context menu
    /// </summary>
    internal class PlatformManagerCoreAdapterContextMenuNode : CoreAdapterBasicNode
    {
        #region Fields

        /// <summary>
        /// Variable for the command number(ID)
        /// </summary>
        private int cmdId;

        /// <summary>
        /// Variable for the Icon-State type
        /// </summary>
        private int state;

        /// <summary>
        /// Variable for the Node-type
        /// </summary>
        private int type;

        /// <summary>
        /// Variable for the GUID
        /// </summary>
        private string guid;

        /// <summary>
        /// Variable for the parent node
        /// </summary>
        private PlatformManagerCoreAdapterContextMenuNode parent;

        /// <summary>
        /// Variable for the childs of the node
        /// </summary>
        private List<PlatformManagerCoreAdapterContextMenuNode> children;
        #endregion Fields


        #region Properties

        /// <summary>
        /// Gets or sets the cmdID
        /// </summary>
        public int CmdId
        {
            get
            {
                return this.cmdId;
            }
            set
            {
                this.cmdId = value;
            }
        }

        /// <summary>
        /// Gets or sets the state
        /// </summary>
        public int State
        {
            get
            {
                return this.state;
            }
            set
            {
                this.state = value;
            }
        }

        /// <summary>
        /// Gets or sets the type
        /// </summary>
        public int Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }

        /// <summary>
        /// Gets or sets the guid
        /// </summary>
        public string Guid
        {
            get
            {
                return this.guid;
            }
            set
            {
                this.guid = value;
            }
        }

        /// <summary>
        /// Gets or sets the parent
        /// </summary>
        public PlatformManagerCoreAdapterContextMenuNode Parent 
        {
            get 
            { 
                return this.parent;
            }
            set
            { 
                this.parent = value; 
            }
        }

        /// <summary>
        /// Gets or sets the childs
        /// </summary>
        public List<PlatformManagerCoreAdapterContextMenuNode> Children
        {
            get
            {
                return this.children;
            }
            // Assigning null here would make SearchNodeByID fail when it reads Children.Count.
            set
            {
                this.children = value;
            }
        }
        #endregion Properties

        /// <summary>
        /// Initializes a new instance <see cref="PlatformManagerCoreAdapterContextMenuNode"/> class.
        /// </summary>
        /// <param name="itext">node name</param>
        /// <param name="iid">node id</param>
        /// <param name="istate">node state</param>
        /// <param name="icmdID">node cmdID</param>
        /// <param name="itype">node type</param>
        /// <param name="iguid">node guid</param>
        /// <param name="iparent">node parent node</param>
        public PlatformManagerCoreAdapterContextMenuNode(string itext, int iid, int istate, int icmdID, int itype, string iguid, PlatformManagerCoreAdapterContextMenuNode iparent)
        {
            // Text and Id live in the base node. The other values go straight to this class's
            // fields.
            this.Text = itext;
            this.Id = iid;
            // Arguments come as state, then command ID, then type. Swapping these ints still
            // compiles but stores the wrong values.
            this.state = istate;
            this.type = itype;
            this.guid = iguid;
            this.cmdId = icmdID;
            // Only the upward link is set. The parent's child list is left unchanged, so callers
            // must also call AddChild on the parent.
            this.parent = iparent;
            // Children starts as an empty list rather than null, which SearchNodeByID relies on
            // when it reads Count.
            this.children = new List<PlatformManagerCoreAdapterContextMenuNode>();
        }

        /// <summary>
        /// Method to add a child node
        /// </summary>
        /// <param name="child">node to add</param>
        public void AddChild(PlatformManagerCoreAdapterContextMenuNode child)
        {
            // Appends without a duplicate check and without setting the child's Parent. The Id
            // lookup in the tree expects children appended with consecutive ascending Ids.
            this.children.Add(child);
        }
    }
}

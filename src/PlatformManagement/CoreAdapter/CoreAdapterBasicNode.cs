namespace torneTec.PlatformManagement.CoreAdapter
{
    /// <summary>
    /// Base class for the nodes of the device tree and of the context menu trees
    /// </summary>
    internal abstract class CoreAdapterBasicNode
    {
        /// <summary>
        /// Gets or sets the text of the node
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the id of the node
        /// </summary>
        public int Id { get; set; }
    }
}

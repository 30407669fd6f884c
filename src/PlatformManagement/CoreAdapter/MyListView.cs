namespace torneTec.PlatformManagement.CoreAdapter
{
    using System.Windows.Forms;

    /// <summary>
    /// The list view of the diagnosis dialog: a double buffered list view, so that refreshing the messages while the
    /// dialog is open does not flicker.
    /// </summary>
    internal class MyListView : ListView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MyListView"/> class.
        /// </summary>
        public MyListView()
        {
            // DoubleBuffered is protected on Control, so only a subclass like this one can turn it
            // on.
            this.DoubleBuffered = true;
        }
    }
}

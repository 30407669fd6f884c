namespace torneTec.PlatformManagement.CoreAdapter
{
    using System.Windows.Forms;
    using torneTec.HostCoreServer.DeviceListProvider;

    /// <summary>
    /// A row of the diagnosis dialog: the first column holds the name of the module, and the row keeps the diagnostic
    /// entry it shows.
    /// </summary>
    internal class DiagnosisListViewItem : ListViewItem
    {
        /// <summary>
        /// The diagnostic entry shown in this row.
        /// </summary>
        private IDiagnosticEntry m_Diagnose;

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosisListViewItem"/> class.
        /// </summary>
        /// <param name="diagnose">The diagnostic entry shown in this row.</param>
        /// <param name="moduleName">The name of the module the entry belongs to (first column).</param>
        public DiagnosisListViewItem(IDiagnosticEntry diagnose, string moduleName)
            : base(moduleName)
        {
            // The entry is stored as given, without a null check, so Diagnose returns this same
            // reference, null included.
            this.m_Diagnose = diagnose;
        }

        /// <summary>
        /// Gets the diagnostic entry shown in this row.
        /// </summary>
        public IDiagnosticEntry Diagnose
        {
            get
            {
                return this.m_Diagnose;
            }
        }
    }
}

namespace torneTec.PlatformManagement.CoreAdapter
{
    using System;
    using System.Windows.Forms;
    using torneTec.HostCoreServer.DeviceListProvider;

    /// <summary>
    /// The diagnosis dialog of a RapidPro module: a plain form that the adapter fills with the list of diagnostic
    /// messages and the buttons.
    /// </summary>
    internal class DiagnosisView : Form
    {
        /// <summary>
        /// The hardware item whose diagnostic messages are shown.
        /// </summary>
        private IHWDiagnosis m_DiagnoseNode;

        /// <summary>
        /// Gets or sets the hardware item whose diagnostic messages are shown.
        /// </summary>
        public IHWDiagnosis DiagnoseNode
        {
            get
            {
                return this.m_DiagnoseNode;
            }

            set
            {
                // Assigning a new item raises no event and does nothing else here.
                this.m_DiagnoseNode = value;
            }
        }

        /// <summary>
        /// Raises the Load event and then SizeChanged once, so that the owner lays out the controls it added for the
        /// first size of the dialog.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // base.OnLoad runs the Load handlers first, so controls they add already exist when
            // this forced SizeChanged lays them out.
            this.OnSizeChanged(EventArgs.Empty);
        }
    }
}

namespace torneTec.PlatformManagement.CoreAdapter
{
    using System.Windows.Forms;

    /// <summary>
    /// Holds the device preferences page (the adapter adds its check box to <see cref="Control"/>) and the committed
    /// state of the I/O circuit check box.
    /// </summary>
    internal class DevicePreferencesControl
    {
        /// <summary>
        /// The control holding the device preferences.
        /// </summary>
        private readonly UserControl m_Control;

        /// <summary>
        /// Initializes a new instance of the <see cref="DevicePreferencesControl"/> class.
        /// </summary>
        public DevicePreferencesControl()
        {
            this.m_Control = new UserControl();
            this.m_Control.Name = "IOCircuitControl";
        }

        /// <summary>
        /// Gets the control holding the device preferences.
        /// </summary>
        public UserControl Control
        {
            get { return this.m_Control; }
        }

        /// <summary>
        /// Gets or sets the committed state of the check box.
        /// </summary>
        public bool Check_IOCircuit { get; set; }
    }
}

namespace torneTec.PlatformManagement.CoreAdapter
{
    /// <summary>
    /// Used by the <see cref="Adapter"/> to point out which dialogs for the adapter devices are open.
    /// </summary>
    internal enum activeDialogs
    {
        /// <summary>
        /// No dialog opened.
        /// </summary>
        none,

        /// <summary>
        /// The dialog is <see cref="RTDiagnosisDlg"/>.
        /// </summary>
        diagnosisDialog,

        /// <summary>
        /// The dialog is <see cref="IOCircuitCheckDialog"/>.
        /// </summary>
        ioCircuitDialog,

        /// <summary>
        /// The dialog is the property dialog.
        /// </summary>
        propertyDialog
    }
}

namespace torneTec.PlatformManagement.CoreAdapter
{
    /// <summary>
    /// Describes the status field of a module.
    /// </summary>
    internal enum DiagnosticStatus
    {
        /// <summary>
        /// Not acknowledged
        /// </summary>
        Unset = 0,

        /// <summary>
        /// The user acknowledged the diagnosis
        /// </summary>
        Ack = 1,

        /// <summary>
        /// The diagnosis is triggered and not acknowledged
        /// </summary>
        Triggered = 2,

        /// <summary>
        /// Self shut down
        /// </summary>
        Shutdown = 3,

        /// <summary>
        /// Shut down from a child shut down
        /// </summary>
        ShutdownFromChild = 4
    }
}

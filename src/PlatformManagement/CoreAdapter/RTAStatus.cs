namespace torneTec.PlatformManagement.CoreAdapter
{
    /// <summary>
    /// The RTA status interface.
    /// </summary>
    internal enum RTAStatus
    {
        /// <summary>
        /// Application stopped
        /// </summary>
        Stopped = -9,

        /// <summary>
        /// Application running
        /// </summary>
        Running = -6,

        /// <summary>
        /// Application terminated
        /// </summary>
        Terminated = -4
    }
}

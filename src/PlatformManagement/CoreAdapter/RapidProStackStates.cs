namespace torneTec.PlatformManagement.CoreAdapter
{
    /// <summary>
    /// Represents the state values of the RapidPro stack.
    /// </summary>
    internal enum RapidProStackStates
    {
        /// <summary>
        /// No DCI
        /// </summary>
        noMC = 0,

        /// <summary>
        /// No DCI (Old FW version)
        /// </summary>
        noMC_oldFW,

        /// <summary>
        /// Error mode
        /// </summary>
        errorMode,

        /// <summary>
        /// RAM Run
        /// </summary>
        RamRun,

        /// <summary>
        /// RAM Run (Old FW version)
        /// </summary>
        RamRun_oldFW,

        /// <summary>
        /// Flash Run
        /// </summary>
        FlashRun,

        /// <summary>
        /// Flash Run (Old FW version)
        /// </summary>
        FlashRun_oldFW,

        /// <summary>
        /// Stop
        /// </summary>
        Stop,

        /// <summary>
        /// Stop (Old FW version)
        /// </summary>
        Stop_oldFW
    }
}

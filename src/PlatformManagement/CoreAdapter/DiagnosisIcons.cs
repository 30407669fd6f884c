namespace torneTec.PlatformManagement.CoreAdapter
{
    /// <summary>
    /// Describes the icons for the diagnosis of a module.
    /// </summary>
    internal enum DiagnosisIcons
    {
        /// <summary>
        /// No icon.
        /// </summary>
        None = -1,

        /// <summary>
        /// Shutdown icon.
        /// </summary>
        Shutdown = 0,

        /// <summary>
        /// Shutdown child acknowledged icon.
        /// </summary>
        ShutdownChildAck = 0 + 1,

        /// <summary>
        /// Shutdown child triggered icon.
        /// </summary>
        ShutdownChildTrig = 0 + 2,

        /// <summary>
        /// Deactivated icon.
        /// </summary>
        Deactivated = 3,

        /// <summary>
        /// Deactivated child acknowledged icon.
        /// </summary>
        DeactivatedChildAck = 3 + 1,

        /// <summary>
        /// Deactivated child triggered icon.
        /// </summary>
        DeactivatedChildTrig = 3 + 2,

        /// <summary>
        /// OK icon.
        /// </summary>
        OK = 6,

        /// <summary>
        /// OK child acknowledged icon.
        /// </summary>
        OKChildAck = 6 + 1,

        /// <summary>
        /// OK child triggered icon.
        /// </summary>
        OKChildTrig = 6 + 2,

        /// <summary>
        /// Acknowledged icon.
        /// </summary>
        Ack = 9,

        /// <summary>
        /// Acknowledged child acknowledged icon.
        /// </summary>
        AckChildAck = 9 + 1,

        /// <summary>
        /// Acknowledged child triggered icon.
        /// </summary>
        AckChildTrig = 9 + 2,

        /// <summary>
        /// No value child acknowledged icon.
        /// </summary>
        NoneChildAck = 12,

        /// <summary>
        /// No value child triggered icon.
        /// </summary>
        NoneChildTrig = 12 + 1
    }
}

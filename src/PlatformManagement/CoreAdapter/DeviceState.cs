namespace torneTec.PlatformManagement.CoreAdapter
{
    /// <summary>
    /// Indicates the current state of a device.
    /// </summary>
    public enum DeviceState
    {
        /// <summary>
        /// Current device is the new device / platform
        /// </summary>
        DeviceNew = 1,

        /// <summary>
        /// Previous device / removed device
        /// </summary>
        DeviceRemoved = 2
    }
}

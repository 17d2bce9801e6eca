namespace Torretia.LanBrowseWindow
{
    /// <summary>
    /// The communication interface of a ScanFilter or a DeviceInfo (m_ComInterface).
    /// </summary>
    public enum SerialInterface
    {
        /// <summary>
        /// Serial port: the device is named by its COM port.
        /// </summary>
        RS232 = 1,
        /// <summary>
        /// Network: the device is named by its IP address and port.
        /// </summary>
        LAN = 3
    }
}

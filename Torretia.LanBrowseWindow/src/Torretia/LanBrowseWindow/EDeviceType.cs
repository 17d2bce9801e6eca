namespace Torretia.LanBrowseWindow
{
    /// <summary>
    /// Kind of device found on the network.
    /// </summary>
    public enum EDeviceType
    {
        /// <summary>
        /// Zero is the default, so an unset device type reads as TorretiaDevice.
        /// </summary>
        TorretiaDevice = 0,
        LantronixDevice = 1
    }
}

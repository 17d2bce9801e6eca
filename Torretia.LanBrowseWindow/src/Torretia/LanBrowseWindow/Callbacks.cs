namespace Torretia.LanBrowseWindow
{
    /// <summary>
    /// Called when a device was found.
    /// </summary>
    public delegate void DeviceFoundCallback(DeviceInfo inDeviceInfo);

    /// <summary>
    /// Called when the information of a device was received.
    /// </summary>
    public delegate void GetDeviceCallback(DeviceInfo inDeviceInfo);

    /// <summary>
    /// Called when the configuration of a device was received.
    /// </summary>
    public delegate void GetDeviceConfigCallback(DeviceInfo inDeviceInfo);
}

namespace Torretia.LanBrowseWindow
{
    /// <summary>
    /// The first field of the text that ProcessBrowse is handed: what the rest of it is.
    /// </summary>
    public enum BrowseMode
    {
        /// <summary>
        /// The rest is a ScanFilter: scan for devices.
        /// </summary>
        ScanFilter = 0,
        /// <summary>
        /// The rest is a DeviceInfo: read its additional configuration.
        /// </summary>
        DeviceInfo = 1
    }
}

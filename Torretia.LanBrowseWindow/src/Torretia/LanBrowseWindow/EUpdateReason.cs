namespace Torretia.LanBrowseWindow
{
    /// <summary>
    /// Reason why a device entry was updated.
    /// </summary>
    public enum EUpdateReason
    {
        /// <summary>
        /// Zero is the default, so an unset reason reads as Name.
        /// </summary>
        Name = 0,
        Identify = 1,
        DeviceType = 2,
        Producer = 3
    }
}

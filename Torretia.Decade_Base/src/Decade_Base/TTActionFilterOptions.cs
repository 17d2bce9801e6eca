namespace Torretia.Decade_Base
{
    /// <summary>
    /// Indexes of TimeTableOperations.szTTOptionsSensorFilter, the pulse mode filter list: "---",
    /// "OFF" and then the cut-off frequencies.
    /// </summary>
    public enum TTActionFilterOptions
    {
        None = 0,
        Off = 1
    }
}

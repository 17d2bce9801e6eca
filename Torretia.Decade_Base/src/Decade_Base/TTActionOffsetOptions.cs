namespace Torretia.Decade_Base
{
    /// <summary>
    /// Indexes of TimeTableOperations.szTTOptionsSensorOffset: "---" and then "-50 [%]" to
    /// "50 [%]"; On is the first offset of the list, like On in the other option lists.
    /// </summary>
    public enum TTActionOffsetOptions
    {
        None = 0,
        On = 1
    }
}

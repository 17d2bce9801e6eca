namespace Torretia.Decade_Base
{
    /// <summary>
    /// Indexes of the time table range option lists, whose index 0 "---" means no change. The
    /// F members index TimeTableOperations.szTTOptionsSensorRange ("---" and then
    /// TOutputSettings.m_dOutputRanges_uA); the Roxy members index szRoxyTTOptionsSensorRange
    /// ("---" and then m_dRoxyOutputRanges_uA), where the same range sits at another index.
    /// </summary>
    public enum TTActionRangeOptions
    {
        None = 0,
        F100uA = 22,
        RoxyF100uA = 6
    }
}

namespace Torretia.Decade_Base
{
    /// <summary>
    /// Indexes of TimeTableOperations.szTTOptionsSensorAZ: "---" and "On".
    /// </summary>
    public enum TTActionImpGainOptions
    {
        None = 0,
        On = 1
    }
}

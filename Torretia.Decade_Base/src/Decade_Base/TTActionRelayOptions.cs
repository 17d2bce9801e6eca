namespace Torretia.Decade_Base
{
    /// <summary>
    /// Indexes of TimeTableOperations.szTTOptionsSensorOutRelay: "---", "On", "Off".
    /// </summary>
    public enum TTActionRelayOptions
    {
        None = 0,
        On = 1,
        Off = 2
    }
}

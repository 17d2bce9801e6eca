namespace Torretia.Decade_Base
{
    /// <summary>
    /// Indexes of TimeTableOperations.szTTOptionsSensorOutAux: "---", "On", "Off".
    /// </summary>
    public enum TTActionAuxOptions
    {
        None = 0,
        On = 1,
        Off = 2
    }
}

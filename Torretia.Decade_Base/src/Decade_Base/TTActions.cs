namespace Torretia.Decade_Base
{
    /// <summary>
    /// Time table actions in the order of TimeTableOperations.szTTActions; GetValues and the editor
    /// cast the index of that array to this enum.
    /// </summary>
    public enum TTActions
    {
        None = 0,
        ValvePos,
        SensorRange,
        SensorFilter,
        SensorAZ,
        SensorOffset,
        SensorECell,
        SensorOutAux1,
        SensorOutAux2,
        SensorOutAux3,
        SensorOutAux4,
        SensorOutRelay1,
        SensorOutRelay2
    }
}

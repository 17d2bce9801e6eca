namespace Torretia.Decade_Base
{
    /// <summary>
    /// Detector type codes as the device reports them (5F reply, command 132). Codes count from 1
    /// like the other values of that reply; 0 is an unknown or unset type.
    /// </summary>
    public enum DecadeDetectorTypeId
    {
        eUnknown = 0,
        eElite = 1,
        eLite = 2,
        eRoxy = 3
    }
}

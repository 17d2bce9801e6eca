namespace Torretia.Decade_Base
{
    /// <summary>
    /// Cell mode. DC and Pulse equal the "Mode" property and the editor's combo index; the device
    /// reports them one higher (1 DC, 2 Pulse), so its 0 becomes eNone.
    /// </summary>
    public enum ECellMode
    {
        eNone = -1,
        eDC = 0,
        ePulse = 1
    }
}

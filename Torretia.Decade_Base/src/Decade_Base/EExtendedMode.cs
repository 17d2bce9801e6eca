namespace Torretia.Decade_Base
{
    /// <summary>
    /// Extended pulse mode as the device reports it (5F reply, command 140): 1 off, 2 PAD1, 3 PAD2.
    /// </summary>
    public enum EExtendedMode
    {
        eOff = 1,
        ePAD1 = 2,
        ePAD2 = 3
    }
}

namespace Torretia.Decade_Base
{
    /// <summary>
    /// Analog output mode; the configuration text "I/E" selects eIE, any other text eDAC.
    /// </summary>
    public enum EAnOutputMode
    {
        eDAC = 0,
        eIE = 1
    }
}

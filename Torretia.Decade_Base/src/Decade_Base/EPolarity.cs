namespace Torretia.Decade_Base
{
    /// <summary>
    /// Output polarity, with the values of the "Output_DCPolarity" and "Output_PulsePolarity"
    /// properties.
    /// </summary>
    public enum EPolarity
    {
        eNegativePolarity = 0,
        ePositivePolarity = 1
    }
}

namespace Torretia.Decade_Base
{
    /// <summary>
    /// Detector types in the order of CmDecadeConfigInfo.DecadeTypes, which DecadeType casts its
    /// array index to. eRoxy is the type with the wide ranges (1 nA to 100 mA) and the ±4.9 V
    /// potential; eLite supports the DC mode only.
    /// </summary>
    public enum DecadeDetectorType
    {
        eElite = 0,
        eLite = 1,
        eRoxy = 2,
        eUnknown = 3
    }
}

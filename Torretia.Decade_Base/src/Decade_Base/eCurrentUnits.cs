namespace Torretia.Decade_Base
{
    /// <summary>
    /// Current units in the order of CmDecadeConfigInfo.DecadeUnits, so GetCurrUnitsIndex can be
    /// cast to this enum.
    /// </summary>
    public enum eCurrentUnits
    {
        eCurrentUnits_pA = 0,
        eCurrentUnits_nA = 1,
        eCurrentUnits_uA = 2,
        eCurrentUnits_mA = 3,
        eCurrentUnits_A = 4
    }
}

/*
 * Names sub-device categories by integer; None, zero, is the value an unset field reads as.
 */
namespace Torretia.LanBrowseWindow
{
    public enum eAsm21LSubDevCategory
    {
        None = 0,
        KValve = 1,
        VValve = 2,
        P21S = 3,
        P41S = 4,
        UVD21S = 5
    }
}

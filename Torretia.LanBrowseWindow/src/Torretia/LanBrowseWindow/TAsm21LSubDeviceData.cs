namespace Torretia.LanBrowseWindow
{
    /// <summary>
    /// One slot of an ASM21L unit as its ICONFIG answer gives it: the category and three
    /// parameters (for a valve Par1 is the port count and Par2 the position count).
    /// </summary>
    public struct TAsm21LSubDeviceData
    {
        public eAsm21LSubDevCategory SubDevCategory;
        public int Par1;
        public int Par2;
        public int Par3;
    }
}

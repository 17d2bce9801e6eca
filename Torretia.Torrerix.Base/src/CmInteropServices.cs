namespace Torretia.Torrerix.Base
{
    /// <summary>
    /// Reads the result codes the controller passes (status code layout: the two top bits hold
    /// the severity, 0 success, 1 informational, 2 warning, 3 error).
    /// </summary>
    public class CmInteropServices
    {
        private const uint cuiSeverityInformational = 1;

        /// <summary>
        /// True for codes of informational severity, e.g. 0x40000001.
        /// </summary>
        public static bool IsInformation(int iCode)
        {
            return ((uint)iCode >> 30) == cuiSeverityInformational;
        }
    }
}

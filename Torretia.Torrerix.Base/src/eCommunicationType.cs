/*
 * Names the link a device talks over, each with a fixed numeric code.
 */
namespace Torretia.Torrerix.Base
{
    public enum eCommunicationType
    {
        /// <summary>
        /// Zero means no link is set.
        /// </summary>
        eCommType_None = 0,
        eCommType_RS232 = 1,
        eCommType_GPIB = 2,
        eCommType_TCPIP = 3,
        eCommType_SCSI = 4,
        eCommType_ARCNET = 5,
        eCommType_PCI = 6,
        eCommType_USB = 7,

        // Internal Use Only:
        eCommType_KNET = 10,
    }
}

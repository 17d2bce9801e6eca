using System;

namespace Torretia.LanBrowseWindow
{
    /// <summary>
    /// handles command related to torretia xport
    /// see lantronix xport manual for more information
    /// </summary>
    class SXPortCommand
    {
        public byte[] abtFunction;

    }

    /// <summary>
    /// contains information about firmware, mac
    /// </summary>
    class SXPortFirmwareInfo : SXPortCommand
    {
        public byte[] abtImage;
        public byte[] abtDevInfo;
        public byte[] abtMAC;

        public SXPortFirmwareInfo()
        {
            // read flash image, d0......
            this.abtFunction = new byte[4] { 0x00,
                                             0x00,
                                             0x00,
                                             0xf7 };
            this.abtImage = new byte[16];
            this.abtDevInfo = new byte[4];
            this.abtMAC = new byte[6];
        }

        /// <summary>
        /// parse xport answer
        /// </summary>
        /// <param name="inData"></param>
        /// <returns></returns>
        public bool ParseXPortAnswer( byte[] inData)
        {
            // check incoming data first: the reply must be at least 30 bytes long
            if(inData.Length < 30)
            {
                return false;
            }
            for(int btIndex = this.abtFunction.Length - 1; btIndex > -1; btIndex--)
            {
                if(this.abtFunction[btIndex] != inData[btIndex])
                {
                    return false;
                }
            }

            // copy
            Array.Copy( inData, 0, this.abtFunction, 0, 4);
            // Layout of the reply: bytes 0 to 3 are the function, 4 to 19 the image, 20 to 23 the
            // device info, and 24 to 29 the MAC.
            Array.Copy( inData, 4, this.abtImage, 0, 16);
            Array.Copy( inData, 20, this.abtDevInfo, 0, 4);
            Array.Copy( inData, 24, this.abtMAC, 0, 6);

            return true;
        }

    }
}

/*
 * Holds the basic method settings: a packed version, run time in minutes and data rate in hertz,
 * with defaults 65537, 30.0 and 1.0. PutToByteArray writes them in that order at iOffset, resizes
 * the buffer to end exactly there, advances iOffset and returns the new end offset. Any exception
 * is swallowed and 0 is returned.
 */
using System;

namespace Torretia.Torrerix.Base
{
    public class CmMethodInfoBase
    {
        public UInt32 m_uiVersion;
        public Double m_dRunTimeMin;
        public Double m_dDataRateHz;

        public CmMethodInfoBase()
        {
            Int16 loVersion = 1;
            Int16 hiVersion = 1;
            m_uiVersion = (UInt32)((hiVersion << 16) + loVersion);
            m_dRunTimeMin = 30.0;
            m_dDataRateHz = 1.0;
        }

        public virtual int PutToByteArray(ref byte[] btArray, ref int iOffset)
        {
            Int32 size = 0;
            try
            {
                BinarySerialization bs = new BinarySerialization();

                bs.Add(m_uiVersion);
                bs.Add(m_dRunTimeMin);
                bs.Add(m_dDataRateHz);

                Array.Resize(ref btArray, iOffset + bs.Size);
                Buffer.BlockCopy(bs.Array, 0, btArray, iOffset, bs.Size);
                size = iOffset + bs.Size;
                iOffset += bs.Size;
            }

            catch (Exception)
            {
            }
            return size;
        }
    }
}

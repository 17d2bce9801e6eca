/*
 * Extends the method settings with detector options and with virtual hooks for derived detectors.
 * Here CheckValidity and CreateDefaultTTItemArray do nothing, DoSupportAutozero reports true, and
 * GetAcqChannelsNum returns m_iChannels. Serialization writes the base block first and appends
 * these fields after it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace Torretia.Torrerix.Base
{
    public class CmMethodInfoDetBase : CmMethodInfoBase
    {
        public Double m_dTimeConst;
        public Int32 m_iChannels;
        public bool m_bChannelOn;
        public bool m_bStartAZ;
        public bool m_bLampCntr;
        public bool m_bLampOffAtEnd;

        public CmMethodInfoDetBase()
            : base()
        {
            m_dTimeConst = 1.0;
            m_iChannels = 1;
            m_bChannelOn = true;
            m_bStartAZ = true;
            m_bLampCntr = true;
            m_bLampOffAtEnd = false;
        }

        public virtual void CheckValidity()
        { }

        public virtual Int32 GetAcqChannelsNum()
        {
            return m_iChannels;
        }

        public virtual void CreateDefaultTTItemArray(Int32[] Parameters, double dRunTimeMin)
        { }

        public virtual bool DoSupportAutozero()
        {
            return true;
        }

        public override int PutToByteArray(ref byte[] btArray, ref int iOffset)
        {
            Int32 size = 0;
            // The base call advances iOffset past its block, so these fields follow directly. If
            // the base call fails, iOffset is unchanged and these fields land at the original
            // offset. The return value is the final end offset.
            size = base.PutToByteArray(ref btArray, ref iOffset);

            try
            {
                BinarySerialization bs = new BinarySerialization();

                bs.Add(m_dTimeConst);
                bs.Add(m_iChannels);
                bs.Add(m_bChannelOn);
                bs.Add(m_bStartAZ);
                bs.Add(m_bLampCntr);
                bs.Add(m_bLampOffAtEnd);

                Array.Resize(ref btArray, iOffset + bs.Size);
                Buffer.BlockCopy(bs.Array, 0, btArray, iOffset, bs.Size);
                size = iOffset + bs.Size;
                iOffset += bs.Size;
            }

            catch (Exception exc)
            {
                Debugger.Log(0, Debugger.DefaultCategory, exc.Message);
            }
            return size;
        }
    }
}

using System;
using System.Diagnostics;

namespace Torretia.Torrerix.Base
{
    /// <summary>
    /// Status block a detector reports; derived classes append their fields after these.
    /// </summary>
    public class CmStatusInfoBase
    {
        /// <summary>
        /// Non-zero while the instrument reports that it communicates.
        /// </summary>
        public int m_iCommunicationOn;
        public double m_dSignal;

        public CmStatusInfoBase()
        {
            m_iCommunicationOn = 0;
            m_dSignal = 0.0;
        }

        public bool CommunicationStateOn()
        {
            return m_iCommunicationOn != 0;
        }

        /// <summary>
        /// Writes the fields at iOffset and resizes btArray to end after them. Returns the new end
        /// offset, or 0 on failure with iOffset unchanged.
        /// </summary>
        public virtual int PutToByteArray(ref byte[] btArray, ref int iOffset)
        {
            Int32 size = 0;
            try
            {
                BinarySerialization bs = new BinarySerialization();

                // The order must match GetFromByteArray.
                bs.Add(m_iCommunicationOn);
                bs.Add(m_dSignal);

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

        /// <summary>
        /// Reads the fields in the order PutToByteArray writes them. On failure returns false with
        /// iOffset unchanged.
        /// </summary>
        public virtual bool GetFromByteArray(byte[] btArray, ref int iOffset)
        {
            try
            {
                BinarySerialization bs = new BinarySerialization(btArray, iOffset);

                bs.Get(ref m_iCommunicationOn);
                bs.Get(ref m_dSignal);

                iOffset = bs.Offset;
                return true;
            }
            catch (Exception exc)
            {
                Debugger.Log(0, Debugger.DefaultCategory, exc.Message);
            }
            return false;
        }
    }
}

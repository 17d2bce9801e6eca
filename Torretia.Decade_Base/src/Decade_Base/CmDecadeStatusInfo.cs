using System;
using System.Diagnostics;
using Torretia.Torrerix.Base;

namespace Torretia.Decade_Base {
    /// <summary>
    /// Status block of the Decade detector: the base block, then the status of both cells, the
    /// oven temperature and its set point in °C, and the event and input bits.
    /// </summary>
    public class CmDecadeStatusInfo : CmStatusInfoBase {
        /// <summary>
        /// Values of a channel's acquisition state property.
        /// </summary>
        public enum AcquisitionStateFlag {
            No = 0,
            Yes = 1
        }

        public TCellStatus[] m_CellStatus;
        public double m_dTemperature;
        public double m_dSetTemp;
        public int m_iEvents;
        public int m_iInputs;

        public CmDecadeStatusInfo()
            : base()
        {
            m_CellStatus = new TCellStatus[CmDecadeConfigInfo.ciMaxOfChannels];
            for (int i = 0; i < m_CellStatus.Length; i++) {
                m_CellStatus[i] = new TCellStatus();
            }
            m_dTemperature = 0.0;
            m_dSetTemp = 0.0;
            m_iEvents = 0;
            m_iInputs = 0;
        }

        /// <summary>
        /// Appends this block after the base's. Returns the new end offset, or the base's result
        /// if this block fails.
        /// </summary>
        public override int PutToByteArray(ref byte[] btArray, ref int iOffset)
        {
            int size = base.PutToByteArray(ref btArray, ref iOffset);
            try
            {
                BinarySerialization bs = new BinarySerialization();
                for (int i = 0; i < m_CellStatus.Length; i++) {
                    m_CellStatus[i].Put(bs);
                }
                bs.Add(m_dTemperature);
                bs.Add(m_dSetTemp);
                bs.Add(m_iEvents);
                bs.Add(m_iInputs);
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
        /// Reads in the order PutToByteArray writes. On failure returns false with iOffset left
        /// after the base block, or unchanged if the base block failed.
        /// </summary>
        public override bool GetFromByteArray(byte[] btArray, ref int iOffset)
        {
            if (!base.GetFromByteArray(btArray, ref iOffset)) {
                return false;
            }
            try
            {
                BinarySerialization bs = new BinarySerialization(btArray, iOffset);
                for (int i = 0; i < m_CellStatus.Length; i++) {
                    m_CellStatus[i].Get(bs);
                }
                bs.Get(ref m_dTemperature);
                bs.Get(ref m_dSetTemp);
                bs.Get(ref m_iEvents);
                bs.Get(ref m_iInputs);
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

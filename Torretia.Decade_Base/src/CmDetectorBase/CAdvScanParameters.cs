/*
 * Holds advanced scan settings in a packed sequential layout and copies them to and from a byte
 * buffer in one fixed field order. PutToByteArray serializes the fields at a given offset and
 * advances that offset. GetFromByteArray reads the fields back in the same order and advances the
 * offset too. Both catch only ArgumentOutOfRangeException, log its message and signal failure
 * through their return value.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Torretia.Torrerix.Base;

namespace Torretia.CmDetectorBase
{
    /// <summary>
    /// This class summarizes :
    /// Structure which includes all fields to get&amp;set advanced scan parameters from&amp;to the instrument
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class CAdvScanParameters
    {
        public int m_bContQuickScans;
        public int m_bContQuickScansSingle;
        public int m_bOnFlyAnalysis;
        public int m_bScanMax;
        public uint m_nHeight_uAU;
        public uint m_nSlope_uAU;
        public double m_dDelayMin;
        public int m_nChannel;

        public CAdvScanParameters()
        {
            // Every new instance starts from the same defaults that Reset applies.
            Reset();
        }

        public void Reset()
        {
            m_bContQuickScans = 0;
            m_bContQuickScansSingle = 0;
            m_bOnFlyAnalysis = 0;
            m_bScanMax = 0;
            m_nHeight_uAU = 100;
            m_nSlope_uAU = 10;
            m_dDelayMin = 0;
            m_nChannel = 0;
        }

        public int PutToByteArray(ref byte[] btArray, ref int iOffset)
        {
            int iEnd = 0;
            try
            {
                BinarySerialization s = new BinarySerialization();
                s.Add(m_bContQuickScans);
                s.Add(m_bContQuickScansSingle);
                s.Add(m_bOnFlyAnalysis);
                s.Add(m_bScanMax);
                s.Add(m_nHeight_uAU);
                s.Add(m_nSlope_uAU);
                s.Add(m_dDelayMin);
                s.Add(m_nChannel);
                // The array is resized to exactly iOffset plus the payload size, so any bytes
                // already beyond the write position are dropped.
                Array.Resize(ref btArray, iOffset + s.Size);
                Buffer.BlockCopy(s.Array, 0, btArray, iOffset, s.Size);
                // The end position equals the new offset; after a caught exception the method
                // returns 0 and iOffset is left unchanged.
                iEnd = iOffset + s.Size;
                iOffset += s.Size;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                Debugger.Log(0, Debugger.DefaultCategory, ex.Message);
            }
            return iEnd;
        }

        public bool GetFromByteArray(byte[] btArray, ref int iOffset)
        {
            try
            {
                BinarySerialization s = new BinarySerialization(btArray, iOffset);
                // The read order must match the write order in PutToByteArray, or the values land
                // in the wrong fields.
                s.Get(ref m_bContQuickScans);
                s.Get(ref m_bContQuickScansSingle);
                s.Get(ref m_bOnFlyAnalysis);
                s.Get(ref m_bScanMax);
                s.Get(ref m_nHeight_uAU);
                s.Get(ref m_nSlope_uAU);
                s.Get(ref m_dDelayMin);
                s.Get(ref m_nChannel);
                // The offset is only moved after every field has been read; on failure it keeps
                // its old value.
                iOffset = s.Offset;
                return true;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                Debugger.Log(0, Debugger.DefaultCategory, ex.Message);
            }
            return false;
        }
    }
}

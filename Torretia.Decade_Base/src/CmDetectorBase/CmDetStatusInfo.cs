using System;

using Torretia.Torrerix.Base;

namespace Torretia.CmDetectorBase
{
    /// <summary>
    /// Status of a detector with lamps and several signal channels: lamp states (non-zero is on)
    /// and the current signal of each channel.
    /// </summary>
    public class CmDetStatusInfo : CmStatusInfoBase
    {
        public int m_bD2LampOn;
        public int m_bHALLampOn;
        public double[] m_dSignals;

        public CmDetStatusInfo(int iMaxOfChannels = 1)
            : base()
        {
            m_bD2LampOn = 0;
            m_bHALLampOn = 0;
            m_dSignals = new double[iMaxOfChannels];
        }
    }
}

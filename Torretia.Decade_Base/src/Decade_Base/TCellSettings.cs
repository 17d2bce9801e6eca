using System;
using Torretia.Torrerix.Base;

namespace Torretia.Decade_Base {
    /// <summary>
    /// Method settings of one measurement cell: on/off, mode, DC potential, the output settings and
    /// both pulse forms. Defaults are those of the driver's cell properties: on, DC, 0.5 V, PAD1.
    /// </summary>
    public class TCellSettings {
        /// <summary>
        /// Highest potential magnitude in V: ±4.9 V for eRoxy, ±2.5 V for every other type.
        /// </summary>
        public const double cdRoxyPotentialLimit = 4.9;
        public const double cdPotentialLimit = 2.5;

        public int m_bUsed;
        public ECellMode m_eCellMode;
        public double m_dE;
        public int m_bExtPulseSettings;
        public TOutputSettings m_OutputSettings;
        public TPulseSettings m_PulseSettings;
        public TPulseSettingsEx m_PulseSettingsEx;

        public TCellSettings() {
            m_bUsed = 1;
            m_eCellMode = ECellMode.eDC;
            m_dE = 0.5;
            m_bExtPulseSettings = 0;
            m_OutputSettings = new TOutputSettings();
            m_PulseSettings = new TPulseSettings();
            m_PulseSettingsEx = new TPulseSettingsEx();
        }

        public static double PotentialLimit(DecadeDetectorType DetType) {
            return (DecadeDetectorType.eRoxy == DetType) ? cdRoxyPotentialLimit : cdPotentialLimit;
        }

        /// <summary>
        /// The limits are included: 2.5 V is valid for an Elite, 2.51 V is not.
        /// </summary>
        public static bool IsPotentialValid(DecadeDetectorType DetType, double dE) {
            double dLimit = PotentialLimit(DetType);
            return (dE >= -dLimit - 1e-9) && (dE <= dLimit + 1e-9);
        }

        /// <summary>
        /// Writes used flag, mode, potential and the PAD1/PAD2 switch, then the output settings,
        /// PAD1 and PAD2 blocks in that order.
        /// </summary>
        public int PutToByteArray(ref byte[] btArray, ref int iOffset) {
            int size = 0;
            try {
                BinarySerialization bs = new BinarySerialization();
                bs.Add(m_bUsed);                // int
                bs.Add((int)m_eCellMode);       // int
                bs.Add(m_dE);                   // double
                bs.Add(m_bExtPulseSettings);    // int
                Array.Resize(ref btArray, iOffset + bs.Size);
                Buffer.BlockCopy(bs.Array, 0, btArray, iOffset, bs.Size);
                iOffset = iOffset + bs.Size;
                size = iOffset;
                size = m_OutputSettings.PutToByteArray(ref btArray, ref iOffset);
                size = m_PulseSettings.PutToByteArray(ref btArray, ref iOffset);
                size = m_PulseSettingsEx.PutToByteArray(ref btArray, ref iOffset);
            }
            catch (Exception xx) {
                System.Diagnostics.Debugger.Log(0, System.Diagnostics.Debugger.DefaultCategory, xx.Message);
            }
            return size;
        }
    }
}

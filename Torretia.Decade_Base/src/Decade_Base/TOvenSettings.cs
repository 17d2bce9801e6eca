using System;
using Torretia.Torrerix.Base;

namespace Torretia.Decade_Base {
    /// <summary>
    /// Method settings of the detector oven, in °C and minutes. Defaults are those of the driver's
    /// "Oven" properties: 35 °C, tolerance 1 °C, control off, no equilibration, limits 15 to 60 °C.
    /// </summary>
    public class TOvenSettings {
        public int m_bUseTemperatureControl;
        public int m_iTemperatureC;
        public int m_iToleranceC;
        public double m_dEqDurationMin;
        public int m_iLowerLimitC;
        public int m_iUpperLimitC;

        public TOvenSettings() {
            m_bUseTemperatureControl = 0;
            m_iTemperatureC = CmDecadeConfigInfo.cnDefTemperature;
            m_iToleranceC = 1;
            m_dEqDurationMin = 0.0;
            m_iLowerLimitC = 15;
            m_iUpperLimitC = 60;
        }

        public int PutToByteArray(ref byte[] btArray, ref int iOffset) {
            int size = 0;
            try {
                BinarySerialization bs = new BinarySerialization();
                bs.Add(m_bUseTemperatureControl);   // int
                bs.Add(m_iTemperatureC);            // int
                bs.Add(m_iToleranceC);              // int
                bs.Add(m_dEqDurationMin);           // double
                bs.Add(m_iLowerLimitC);             // int
                bs.Add(m_iUpperLimitC);             // int
                Array.Resize(ref btArray, iOffset + bs.Size);
                Buffer.BlockCopy(bs.Array, 0, btArray, iOffset, bs.Size);
                size = iOffset + bs.Size;
                iOffset = iOffset + bs.Size;
            }
            catch (Exception xx) {
                System.Diagnostics.Debugger.Log(0, System.Diagnostics.Debugger.DefaultCategory, xx.Message);
            }
            return size;
        }
    }
}

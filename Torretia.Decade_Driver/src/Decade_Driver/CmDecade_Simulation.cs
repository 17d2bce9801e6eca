using System;
using Torretia.CmDetBase_Driver;
using Torretia.Decade_Base;

namespace Torretia.Decade_Driver
{
    /// <summary>
    /// The Decade detector of the demo mode. The cell signal is the chromatogram of the base class
    /// in pA, which is the raw unit of the cell channel whatever its configured unit. The
    /// auxiliary trace is the uncompensated cell current: a background current that settles after
    /// the cell is switched on.
    /// </summary>
    public class CmDecade_Simulation : CmDet_Simulation
    {
        private string m_strAuxUnits;
        private double m_dBackgroundCurrent_nA;
        private double m_dSettlingCurrent_nA;
        private double m_dSettlingTimeMin;

        public CmDecade_Simulation()
        {
            m_strAuxUnits = "nA";
            m_dBackgroundCurrent_nA = 1.8;
            m_dSettlingCurrent_nA = 3.0;
            m_dSettlingTimeMin = 0.5;
        }

        /// <summary>
        /// Takes over the settings of the method: data rate, time constant and the unit of the
        /// auxiliary current trace. The unit of the cell channel needs nothing here, as its raw
        /// counts are pA in every unit.
        /// </summary>
        public void SetMethodSettings(double dDataRateHz, double dTimeConstSec, string strUnits, string strAuxUnits)
        {
            m_dDataRateHz = dDataRateHz;
            m_dTimeConstSec = dTimeConstSec;
            m_strAuxUnits = strAuxUnits;
        }

        /// <summary>
        /// Returns the uncompensated cell current at the given time since acquisition on, in the
        /// units of the auxiliary trace.
        /// </summary>
        /// <param name="dTimeMin">Time in minutes.</param>
        public double GetCurrentAuxDataPoint(double dTimeMin)
        {
            double dCurrent_nA = m_dBackgroundCurrent_nA + m_dSettlingCurrent_nA * Math.Exp(-dTimeMin / m_dSettlingTimeMin);
            // The cell signal rides on the background current: its raw counts are pA.
            dCurrent_nA += 0.001 * GetCurrentData(dTimeMin, 0);
            // SignalFactor converts a value in a unit to nA, so dividing converts nA to the unit.
            return dCurrent_nA / CmDecadeConfigInfo.GetDecadeSignalFactor(m_strAuxUnits);
        }
    }
}

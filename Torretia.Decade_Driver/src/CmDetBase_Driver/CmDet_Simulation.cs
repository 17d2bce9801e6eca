using System;

namespace Torretia.CmDetBase_Driver
{
    /// <summary>
    /// The detector of the demo mode: computes a chromatogram from the run time, a baseline with a
    /// slow drift, a set of Gaussian peaks and a small noise, in the raw counts the channel sends.
    /// </summary>
    public class CmDet_Simulation
    {
        /// <summary>
        /// One simulated peak: retention time and width (sigma) in minutes, height in counts.
        /// </summary>
        protected struct TSimPeak
        {
            public double m_dRetentionMin;
            public double m_dSigmaMin;
            public double m_dHeight;

            public TSimPeak(double dRetentionMin, double dSigmaMin, double dHeight)
            {
                m_dRetentionMin = dRetentionMin;
                m_dSigmaMin = dSigmaMin;
                m_dHeight = dHeight;
            }
        }

        protected TSimPeak[] m_Peaks;
        protected double m_dBaseline;
        protected double m_dDriftPerMin;
        protected double m_dNoise;
        protected double m_dDataRateHz;
        protected double m_dTimeConstSec;

        public CmDet_Simulation()
        {
            // Until Create is called only the baseline is delivered.
            m_Peaks = new TSimPeak[0];
            m_dBaseline = 0.0;
            m_dDriftPerMin = 0.0;
            m_dNoise = 0.0;
            m_dDataRateHz = 1.0;
            m_dTimeConstSec = 0.0;
        }

        /// <summary>
        /// Sets up the simulated sample: the peaks elute one after the other and get wider with
        /// their retention time, as on a column.
        /// </summary>
        /// <param name="strDriverPath">The path of the driver assembly; nothing is read from it,
        /// the sample is computed.</param>
        public virtual void Create(string strDriverPath)
        {
            double[] dRetentions = new double[] { 0.05, 0.30, 0.70, 1.20, 2.00 };
            double[] dHeights = new double[] { 800.0, 1500.0, 600.0, 1100.0, 400.0 };
            m_Peaks = new TSimPeak[dRetentions.Length];
            for (int i = 0; i < dRetentions.Length; i++)
            {
                m_Peaks[i] = new TSimPeak(dRetentions[i], 0.008 + 0.02 * dRetentions[i], dHeights[i]);
            }
            m_dBaseline = 50.0;
            m_dDriftPerMin = 5.0;
            m_dNoise = 4.0;
        }

        /// <summary>
        /// Returns the signal at the given time since acquisition on. A higher coordinate (another
        /// channel or wavelength) sees the same sample with a weaker response.
        /// </summary>
        /// <param name="dTimeMin">Time in minutes.</param>
        /// <param name="iCoordinate">The coordinate of the channel.</param>
        /// <returns>The signal in raw counts.</returns>
        public virtual int GetCurrentData(double dTimeMin, int iCoordinate)
        {
            double dResponse = 1.0 / (1.0 + Math.Abs(iCoordinate));
            double dTConstMin = m_dTimeConstSec / 60.0;
            double dSignal = m_dBaseline + m_dDriftPerMin * dTimeMin;
            for (int i = 0; i < m_Peaks.Length; i++)
            {
                // The time constant of the output filter widens each peak and lowers it, keeping
                // the area.
                double dSigma = Math.Sqrt(m_Peaks[i].m_dSigmaMin * m_Peaks[i].m_dSigmaMin + dTConstMin * dTConstMin);
                double dX = (dTimeMin - m_Peaks[i].m_dRetentionMin) / dSigma;
                dSignal += dResponse * m_Peaks[i].m_dHeight * (m_Peaks[i].m_dSigmaMin / dSigma) * Math.Exp(-0.5 * dX * dX);
            }
            // The filter also smooths the noise: a time constant over several samples averages
            // them.
            double dSmoothing = Math.Sqrt(1.0 + 2.0 * m_dTimeConstSec * m_dDataRateHz);
            dSignal += m_dNoise * Noise(dTimeMin) / dSmoothing;
            return (int)Math.Round(dSignal);
        }

        /// <summary>
        /// Noise in -1..1 computed from the time alone, so the same time gives the same value on
        /// every thread.
        /// </summary>
        protected static double Noise(double dTimeMin)
        {
            double dHash = Math.Sin(dTimeMin * 60000.0 * 12.9898) * 43758.5453;
            return 2.0 * (dHash - Math.Floor(dHash)) - 1.0;
        }
    }
}

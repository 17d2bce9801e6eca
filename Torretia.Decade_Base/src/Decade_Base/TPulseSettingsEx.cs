using System;
using System.Globalization;
using Torretia.Torrerix.Base;

namespace Torretia.Decade_Base {
    /// <summary>
    /// PAD2 (extended) pulse: a waveform of points, each a time t from the pulse start and the
    /// potential E from that time on. The PAD2 string is "N!t#E!t#E#S!...!t#E#E!": the number of
    /// points, then one field per point with t in ms and E in mV, each closed by '!'. "#S" marks the
    /// point where integration begins and "#E" the point where it ends. The fields hold t in s and
    /// E in V.
    /// </summary>
    public class TPulseSettingsEx {
        public const double cdTMaxSec = 4.0;
        /// <summary>
        /// Two points closer than this (in s) count as the same time.
        /// </summary>
        public const double cdTMinDiffSec = 0.001;

        public string m_PAD2String;
        public int m_bValid;
        public int m_iSteps;
        public double[] m_dTsec;
        public double[] m_dE;
        public int m_iSamplingIndBeg;
        public int m_iSamplingIndEnd;

        public TPulseSettingsEx() {
            m_PAD2String = "";
            m_bValid = 0;
            m_iSteps = 0;
            m_dTsec = new double[0];
            m_dE = new double[0];
            m_iSamplingIndBeg = -1;
            m_iSamplingIndEnd = -1;
        }

        /// <summary>
        /// Returns false, with m_bValid 0 and the other fields unchanged, when the count does not
        /// match the fields, a time or potential is not an integer, a mark is other than S or E, or
        /// there is not exactly one begin mark before exactly one end mark.
        /// </summary>
        public bool PAD2FromString(string sPAD2) {
            m_bValid = 0;
            if (sPAD2 == null) {
                return false;
            }
            string[] Items = sPAD2.Split('!');
            int iSteps;
            if (Items.Length < 2 || Items[Items.Length - 1].Trim() != "" ||
                !Int32.TryParse(Items[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out iSteps) ||
                iSteps != Items.Length - 2) {
                return false;
            }
            double[] dT = new double[iSteps];
            double[] dE = new double[iSteps];
            int iBeg = -1;
            int iEnd = -1;
            for (int i = 0; i < iSteps; i++) {
                string[] Parts = Items[i + 1].Split('#');
                int iT, iE;
                if (Parts.Length < 2 || Parts.Length > 3 ||
                    !Int32.TryParse(Parts[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out iT) ||
                    !Int32.TryParse(Parts[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out iE)) {
                    return false;
                }
                dT[i] = iT / 1000.0;
                dE[i] = iE / 1000.0;
                if (Parts.Length == 3) {
                    string sMark = Parts[2].Trim();
                    if (sMark == "S" && iBeg < 0 && iEnd < 0) {
                        iBeg = i;
                    }
                    else if (sMark == "E" && iBeg >= 0 && iEnd < 0) {
                        iEnd = i;
                    }
                    else {
                        return false;
                    }
                }
            }
            if (iBeg < 0 || iEnd < 0) {
                return false;
            }
            m_iSteps = iSteps;
            m_dTsec = dT;
            m_dE = dE;
            m_iSamplingIndBeg = iBeg;
            m_iSamplingIndEnd = iEnd;
            m_PAD2String = sPAD2;
            m_bValid = 1;
            return true;
        }

        public static bool PAD2FromString(string sPAD2, ref TPulseSettingsEx Pulse) {
            if (Pulse == null) {
                Pulse = new TPulseSettingsEx();
            }
            return Pulse.PAD2FromString(sPAD2);
        }

        /// <summary>
        /// The pulse lasts until its latest point, for example 600 ms for a last point at 600 ms;
        /// 0 without points.
        /// </summary>
        public double TotalPulseLength_mSec() {
            double dMax = 0.0;
            for (int i = 0; i < m_iSteps; i++) {
                dMax = Math.Max(dMax, m_dTsec[i]);
            }
            return dMax * 1000.0;
        }

        /// <summary>
        /// The limits the editor's extended pulse grid checks: every t within 0.00..4.00 s, every E
        /// within the potential range of the detector type, and no two points at the same time.
        /// </summary>
        public bool IsValid(DecadeDetectorType DetType, ref string sError) {
            if (m_bValid == 0) {
                sError = "Invalid PAD2 settings.";
                return false;
            }
            double dEMax = TCellSettings.PotentialLimit(DetType);
            for (int i = 0; i < m_iSteps; i++) {
                if (m_dTsec[i] < 0.0 || m_dTsec[i] > cdTMaxSec) {
                    sError = string.Format("PAD2, line {0}: invalid time t[s] ('{1:F2}'). Please enter the value between {2:F2} and {3:F2} sec.",
                        i + 1, m_dTsec[i], 0.0, cdTMaxSec);
                    return false;
                }
                if (!TCellSettings.IsPotentialValid(DetType, m_dE[i])) {
                    sError = string.Format("PAD2, line {0}: invalid Potential E[V] ('{1:F2}'). Please enter the value between {2:F2} and {3:F2} V.",
                        i + 1, m_dE[i], -dEMax, dEMax);
                    return false;
                }
                for (int j = 0; j < i; j++) {
                    if (Math.Abs(m_dTsec[i] - m_dTsec[j]) < cdTMinDiffSec) {
                        sError = string.Format("PAD2, lines {0} and {1} have the same time.", j + 1, i + 1);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the PAD2 string as a fixed field of 1000 characters, the length of the
        /// "PAD2_Settings" property.
        /// </summary>
        public int PutToByteArray(ref byte[] btArray, ref int iOffset) {
            int size = 0;
            try {
                BinarySerialization bs = new BinarySerialization();
                bs.Add(m_PAD2String == null ? "" : m_PAD2String, 1000);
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

using System;
using System.Globalization;
using Torretia.Torrerix.Base;

namespace Torretia.Decade_Base {
    /// <summary>
    /// PAD1 pulse: five steps of time t and potential E, then the sampling time ts. The PAD1 string
    /// is "11!t1!E1!t2!E2!t3!E3!t4!E4!t5!E5!ts!": the count of the eleven values that follow, t and
    /// ts in ms, E in mV, each field closed by '!'. The fields hold t in s and E in V.
    /// </summary>
    public class TPulseSettings {
        public const int ciPAD1Values = 11;
        public const double cdTMaxSec = 2.0;
        public const double cdT1MinSec = 0.1;
        public const int ciTsMinmSec = 20;
        public const int ciTsStepmSec = 20;
        /// <summary>
        /// ts may reach up to t1 (in ms) less this margin.
        /// </summary>
        public const int ciTsMarginmSec = 60;
        public static string DefaultPAD1String = "11!100!100!100!500!100!-300!100!500!100!-300!20!";

        public string m_PAD1String;
        public double m_dT1Sec;
        public double m_dT2Sec;
        public double m_dT3Sec;
        public double m_dT4Sec;
        public double m_dT5Sec;
        public double m_dE1;
        public double m_dE2;
        public double m_dE3;
        public double m_dE4;
        public double m_dE5;
        public int m_iTsmSec;
        /// <summary>
        /// 1 after a successful PAD1FromString, 0 after a failed one; IsValid fails while it is 0.
        /// </summary>
        public int m_bValid;

        public TPulseSettings() {
            PAD1FromString(DefaultPAD1String);
        }

        /// <summary>
        /// Returns false, with m_bValid 0 and the other fields unchanged, for a null string, a
        /// leading count other than 11, a missing or non-integer value, or text after the last '!'.
        /// </summary>
        public bool PAD1FromString(string sPAD1) {
            m_bValid = 0;
            if (sPAD1 == null) {
                return false;
            }
            string[] Items = sPAD1.Split('!');
            // The closing '!' leaves one empty item at the end.
            if (Items.Length != ciPAD1Values + 2 || Items[Items.Length - 1].Trim() != "") {
                return false;
            }
            int[] iValues = new int[ciPAD1Values + 1];
            for (int i = 0; i < iValues.Length; i++) {
                if (!Int32.TryParse(Items[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out iValues[i])) {
                    return false;
                }
            }
            if (iValues[0] != ciPAD1Values) {
                return false;
            }
            m_dT1Sec = iValues[1] / 1000.0;
            m_dE1 = iValues[2] / 1000.0;
            m_dT2Sec = iValues[3] / 1000.0;
            m_dE2 = iValues[4] / 1000.0;
            m_dT3Sec = iValues[5] / 1000.0;
            m_dE3 = iValues[6] / 1000.0;
            m_dT4Sec = iValues[7] / 1000.0;
            m_dE4 = iValues[8] / 1000.0;
            m_dT5Sec = iValues[9] / 1000.0;
            m_dE5 = iValues[10] / 1000.0;
            m_iTsmSec = iValues[11];
            m_PAD1String = sPAD1;
            m_bValid = 1;
            return true;
        }

        public static bool PAD1FromString(string sPAD1, ref TPulseSettings Pulse) {
            if (Pulse == null) {
                Pulse = new TPulseSettings();
            }
            return Pulse.PAD1FromString(sPAD1);
        }

        /// <summary>
        /// The sum of the five step times; the sampling time lies within the first step.
        /// </summary>
        public double TotalPulseLength_mSec() {
            return (m_dT1Sec + m_dT2Sec + m_dT3Sec + m_dT4Sec + m_dT5Sec) * 1000.0;
        }

        /// <summary>
        /// The limits the editor shows: t1 0.10..2.00 s, t2..t5 0.00..2.00 s, every E within the
        /// potential range of the detector type (TCellSettings.IsPotentialValid), and ts from 20 ms
        /// up to t1 less 60 ms in steps of 20 ms. The first failure is described in sError.
        /// </summary>
        public bool IsValid(DecadeDetectorType DetType, ref string sError) {
            if (m_bValid == 0) {
                sError = "Invalid PAD1 settings.";
                return false;
            }
            double[] dT = new double[] { m_dT1Sec, m_dT2Sec, m_dT3Sec, m_dT4Sec, m_dT5Sec };
            double[] dE = new double[] { m_dE1, m_dE2, m_dE3, m_dE4, m_dE5 };
            double dEMax = TCellSettings.PotentialLimit(DetType);
            for (int i = 0; i < dT.Length; i++) {
                double dTMin = (i == 0) ? cdT1MinSec : 0.0;
                if (dT[i] < dTMin - 0.0005 || dT[i] > cdTMaxSec + 0.0005) {
                    sError = string.Format("Invalid t{0} value ('{1:F2}'). Please enter the value between {2:F2} and {3:F2} s.",
                        i + 1, dT[i], dTMin, cdTMaxSec);
                    return false;
                }
                if (!TCellSettings.IsPotentialValid(DetType, dE[i])) {
                    sError = string.Format("Invalid E{0} value ('{1:F2}'). Please enter the value between {2:F2} and {3:F2} V.",
                        i + 1, dE[i], -dEMax, dEMax);
                    return false;
                }
            }
            int iTsMax = (int)(m_dT1Sec * 1000.0 + 0.5) - ciTsMarginmSec;
            if (m_iTsmSec < ciTsMinmSec || m_iTsmSec > iTsMax || (m_iTsmSec % ciTsStepmSec) != 0) {
                sError = string.Format("Invalid ts value. Please enter the value for ts between {0} and {1} ms with the step of {2} ms.",
                    ciTsMinmSec, iTsMax, ciTsStepmSec);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the PAD1 string as a fixed field of 500 characters, the length of the
        /// "PAD1_Settings" property.
        /// </summary>
        public int PutToByteArray(ref byte[] btArray, ref int iOffset) {
            int size = 0;
            try {
                BinarySerialization bs = new BinarySerialization();
                bs.Add(m_PAD1String == null ? "" : m_PAD1String, 500);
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

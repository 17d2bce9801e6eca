/*
 * Describes one detector output's settings and the static tables used to present them. The range
 * tables hold values in microamperes for DC and pulse modes of the standard and Roxy detector
 * types. GetRangeValue turns a table index into a label such as "50 [nA]", GetRangeDblValue
 * reverses that by regenerating the labels, and GetFilterValue labels filter indices. Instances
 * carry polarity, data rate, autozero, range, offset and filter, and PutToByteArray appends them
 * in a fixed binary layout.
 */
using System;
using System.Runtime.InteropServices;
using Torretia.Torrerix.Base;

namespace Torretia.Decade_Base {
    /// <summary>
    /// Sequential layout with 1-byte packing, together with the fixed 50-character marshalling of
    /// m_sRangeUnit, fixes the field layout for marshalling.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class TOutputSettings {
		/// <summary>
		/// DC ranges in µA, from 0.00001 µA (10 pA) up to 200 µA; a position in this list is the
		/// range index passed to GetRangeValue.
		/// </summary>
		public static double[] m_dOutputRanges_uA = new double[]{0.00001, 0.00002, 0.00005,
			0.0001, 0.0002, 0.0005, 0.001, 0.002, 0.005, 0.01,
			0.02, 0.05, 0.1, 0.2, 0.5, 1.0, 2.0, 5.0, 10.0, 20.0, 50.0, 100.0, 200.0};
		
        /// <summary>
        /// Equal to m_dOutputRanges_uA from index 9 (0.01 µA) onward, which is the relation
        /// DcPulseOutputRangesOffset = 9 records.
        /// </summary>
        public static double[] m_dPulseOutputRanges_uA = new double[]{
            0.01, 0.02, 0.05, 0.1, 0.2, 0.5, 1.0, 2.0, 5.0, 10.0, 20.0, 50.0, 100.0, 200.0
        } ;
        public static double[] m_dRoxyOutputRanges_uA = new double[]{0.001, 
			0.010, 0.100, 1, 10, 100, 1000, 10000, 100000};
		
        public static double[] m_dRoxyPulseOutputRanges_uA = new double[]{1, 
            10, 100 , 1000, 10000, 100000};
        public static int  DcPulseOutputRangesOffset = 9;

		/// <summary>
		/// Default indices: DC index 11 is 0.05 µA (50 nA), pulse index 6 is 1.0 µA, Roxy DC index
		/// 3 is 1 µA, and Roxy pulse index 0 is 1 µA.
		/// </summary>
		public static int DcOutputRangeDefInd=11;
		public static int PulseOutputRangeDefInd=6;
		public static int RoxyOutputRangeDefInd=3;
        public static int RoxyPulseOutputRangeDefInd = 0;
		/// <summary>
		/// Parallel to DCOutputFilterFrq, with 15 entries each: the data rate at index j belongs to
		/// the filter frequency at index j.
		/// </summary>
		public static int[] DcDataRatesHz = new int[]{ 100, 
			10, 100, 50, 20, 20, 10, 10, 10, 5, 2, 1, 1, 1, 1};
		public static double[] DCOutputFilterFrq=new double[] {100, 0, 10, 5, 2, 1, 0.5,
			0.2, 0.1, 0.05, 0.02, 0.01, 0.005, 0.002, 0.001};
		public static double[] PulseOutputFilterFrq=new double[] {0, 
			0.5, 0.2, 0.1, 0.05, 0.02, 0.01, 0.005, 0.002, 0.001};
		/// <summary>
		/// Finds the filter frequency within 0.0001 and returns the rate at the same index; for
		/// example 0.5 Hz is index 6 and gives 10 Hz. A frequency not in the table gives 1 Hz.
		/// </summary>
		public static int DCDataRateFromFilterFrq(double DCFilterFrq)
		{
			int i=-1; 
			for(int j=0; j<DCOutputFilterFrq.Length; j++)
			{
				if (CmMisc.IsEqual(DCOutputFilterFrq[j], DCFilterFrq, 0.0001)) 
				{
					i=j;
					break;
				}
				
			}
			if (i>=0) 
			{
				return DcDataRatesHz[i];
			}
			return 1;
		}
		
		/// <summary>
		/// Only indexes past the end are clamped to the last entry. In DC mode index 0 is "RAW" and
		/// index 1 is "OFF"; in pulse mode index 0 is "OFF". Other entries use three decimals in
		/// the current culture, so DC index 6 gives "0.500 Hz", or "0,500 Hz" where the comma is
		/// the decimal separator. Any other cell mode gives an empty string.
		/// </summary>
		public static string GetFilterValue(int CellMode, int Ind)
		{
			string sF ="";

			if((int)ECellMode.eDC == CellMode) //DC mode
			{
				if (Ind >= DCOutputFilterFrq.Length) { 
					Ind = DCOutputFilterFrq.Length-1;
				}
				if (0 == Ind)
				{
					sF = "RAW";
				}
				else if (1  == Ind)
				{
					sF = "OFF";
				}
				else
				{
					sF = String.Format("{0:F3} Hz", DCOutputFilterFrq[Ind]);
				}
			}
			else if ((int)ECellMode.ePulse == CellMode)
			{
				if (Ind >= PulseOutputFilterFrq.Length) { 
					Ind = PulseOutputFilterFrq.Length-1;
				}
				if (0 == Ind)
				{
					sF = "OFF"; 
				}
				else
				{
					sF = String.Format("{0:F3} Hz", PulseOutputFilterFrq[Ind]);
				}	
			}
			return sF;
		}

		/// <summary>
		/// Turns a µA table value into a rounded integer in a readable unit. For standard
		/// detectors, values below 0.0007 µA are shown in pA (0.00001 → "10 [pA]"), values below
		/// 0.7 µA in nA (0.05 → "50 [nA]"), and larger ones in µA. Roxy uses nA below 0.5, µA below
		/// 500 and mA above that (1000 → "1 [mA]"). Only the standard branch clamps Ind. A standard
		/// detector in a mode other than DC or pulse gets an empty string, while Roxy treats every
		/// non-DC mode as pulse.
		/// </summary>
		public static string GetRangeValue(DecadeDetectorType DetType, int CellMode, int Ind)
		{
			string s = "";
			if (DecadeDetectorType.eRoxy != DetType)
			{
				if ((int)ECellMode.eDC == CellMode)
				{
					if (Ind >= m_dOutputRanges_uA.Length)
					{
						Ind = m_dOutputRanges_uA.Length - 1;
					}

					if (m_dOutputRanges_uA[Ind] < 0.0007)
					{
						int i = (int) (m_dOutputRanges_uA[Ind] * 1000000 + 0.5);
						s = i.ToString() + " [pA]";
					}
					else if (m_dOutputRanges_uA[Ind] < 0.7)
					{
						int i =(int) (m_dOutputRanges_uA[Ind] * 1000 + 0.5);
						s =i.ToString() + " [nA]";
					}
					else
					{
						int i = (int)(m_dOutputRanges_uA[Ind] + 0.5);
						s =i.ToString() + " [µA]";
					}
				}
				else if ((int)ECellMode.ePulse == CellMode)
				{
					if (Ind >= m_dPulseOutputRanges_uA.Length)
					{
						Ind = m_dPulseOutputRanges_uA.Length - 1;
					}
					if (m_dPulseOutputRanges_uA[Ind] < 0.7)
					{
						int i = (int)(m_dPulseOutputRanges_uA[Ind] * 1000 + 0.5);
						s =i.ToString() + " [nA]";
					}
					else
					{
						int i = (int)(m_dPulseOutputRanges_uA[Ind] + 0.5);
						s = i.ToString() + " [µA]";
					}
				}
			}
			else 
			{
				if ((int)ECellMode.eDC == CellMode)
				{
					if (m_dRoxyOutputRanges_uA[Ind] < 0.5)
					{
						int i = (int)(m_dRoxyOutputRanges_uA[Ind] * 1000 + 0.5);
						s = i.ToString() + " [nA]";
					}
					else if (m_dRoxyOutputRanges_uA[Ind] < 500)
					{
						int i = (int)(m_dRoxyOutputRanges_uA[Ind]+ 0.5);
						s = i.ToString() + " [µA]";
					}
					else 
					{
						int i = (int)(m_dRoxyOutputRanges_uA[Ind]/1000 + 0.5);
						s = i.ToString() + " [mA]";
					}		
				}
				else
				{ 

					if (m_dRoxyPulseOutputRanges_uA[Ind] < 500)
					{
						int i = (int)(m_dRoxyPulseOutputRanges_uA[Ind] + 0.5);
						s = i.ToString() + " [µA]";
					}
					else 
					{
						int i = (int)(m_dRoxyPulseOutputRanges_uA[Ind] / 1000 + 0.5);
						s = i.ToString() + " [mA]";
					}		
				}
			}
			return s;
		}
        /// <summary>
        /// Reverse lookup over the DC tables only: it regenerates each DC label and returns the µA
        /// value whose label equals sValue exactly. No match returns 0, which is below every table
        /// entry.
        /// </summary>
        public static double GetRangeDblValue(DecadeDetectorType DetType, string sValue)
        {
            if (DecadeDetectorType.eRoxy != DetType)
            {
                for (int i = 0; i < m_dOutputRanges_uA.Length; i++)
                {
                    string sT = TOutputSettings.GetRangeValue(DetType, (int)ECellMode.eDC, i);
                    if (sT == sValue)
                    {
                        return m_dOutputRanges_uA[i];
                    }
                }
            }
            else 
            {
                for (int i = 0; i < m_dRoxyOutputRanges_uA.Length; i++)
                {
                    string sT = TOutputSettings.GetRangeValue(DetType, (int)ECellMode.eDC, i);
                    if (sT == sValue)
                    {
                        return m_dRoxyOutputRanges_uA[i];
                    }
                }
            }
            return 0;
        }
		/// <summary>
		/// Compares every field, with the filter frequency matched within 1e-12.
		/// </summary>
		private bool IsEqual(TOutputSettings Other)
		{
			double err=0.000000000001; 
			return (m_Polarity == Other.m_Polarity) &&(m_iDataRateHz == Other.m_iDataRateHz)
				&& (m_bAZOn == Other.m_bAZOn) && (m_iRange == Other.m_iRange) 
				&& (m_sRangeUnit == Other.m_sRangeUnit) 
				&& (m_iOffset == Other.m_iOffset)
				&& CmMisc.IsEqual(m_dFilter, Other.m_dFilter, err)
                && (m_iIfFilter == Other.m_iIfFilter);
		}
		public TOutputSettings() {
            m_Polarity = EPolarity.ePositivePolarity;
            m_bAZOn = 0;
            m_dFilter = 0.01;
            m_iDataRateHz = 10;
            m_iOffset = 0;
            m_iRange = 50;
            m_sRangeUnit = "uA";
            m_iIfFilter = 0;
		}

        public EPolarity m_Polarity; 
        public int m_iDataRateHz;
		public int m_bAZOn;
        public int m_iRange; 
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string m_sRangeUnit;
        public int m_iOffset;
        public double m_dFilter; 
        public int m_iIfFilter; 

        /// <summary>
        /// Appends polarity, data rate, autozero and range as ints, the unit as a 50-wide string,
        /// then offset, the filter as a double, and the filter flag. The return value and iOffset
        /// both become the new end offset. On an exception the message goes to the debugger log, 0
        /// is returned and iOffset keeps its old value.
        /// </summary>
        public int PutToByteArray(ref byte[] btArray, ref int iOffset)
        {
            int size = 0;
            try
            {
                BinarySerialization bs = new BinarySerialization();

                bs.Add((int)m_Polarity);    // int		
                bs.Add(m_iDataRateHz);    // int
                bs.Add(m_bAZOn);    // int
                bs.Add(m_iRange);    // int
                bs.Add(m_sRangeUnit, 50);    // wide string must be fixed width!
                bs.Add(m_iOffset);    // int
                bs.Add(m_dFilter);    // double
                // Recomputed from m_dFilter on every call, which also changes the stored field: a
                // filter below 0.0001 gives 0, anything else gives 1, so the default 0.01 gives 1.
                m_iIfFilter = (m_dFilter < 0.0001) ? 0 : 1;     // update
                bs.Add(m_iIfFilter);    // int

                Array.Resize(ref btArray, iOffset + bs.Size);
                Buffer.BlockCopy(bs.Array, 0, btArray, iOffset, bs.Size);
                size = iOffset + bs.Size;
                iOffset = iOffset + bs.Size;
            }
            catch (Exception xx)
            {
                System.Diagnostics.Debugger.Log(0, System.Diagnostics.Debugger.DefaultCategory, xx.Message);

            }
            return size;
        }
        
    }
}

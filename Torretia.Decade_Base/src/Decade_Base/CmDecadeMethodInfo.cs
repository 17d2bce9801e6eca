using System;
using System.Linq;
using Torretia.Torrerix.Base;

namespace Torretia.Decade_Base {
    /// <summary>
    /// Method block of the Decade detector: the detector base block, then the acquisition-only
    /// flag, the settings of both cells and the oven settings.
    /// </summary>
    public class CmDecadeMethodInfo : CmMethodInfoDetBase {
        /// <summary>
        /// Allowed time constants in s, sorted ascending: the driver takes the first and last as
        /// the property limits. The base default of 1.0 s is one of them.
        /// </summary>
        public static double[] m_dTConsts = new double[] {
            0.0, 0.1, 0.2, 0.5, 1.0, 2.0, 5.0, 10.0
        };
        /// <summary>
        /// DC data rates in Hz that the filter table can give, sorted: 1, 2, 5, 10, 20, 50, 100.
        /// </summary>
        public static int[] m_iDataRates = TOutputSettings.DcDataRatesHz.Distinct().OrderBy(i => i).ToArray();

        public int m_bDataAcqOnly;
        public TCellSettings[] m_CellSettings;
        public TOvenSettings m_OvenSettings;

        public CmDecadeMethodInfo()
            : base()
        {
            m_bDataAcqOnly = 0;
            m_CellSettings = new TCellSettings[CmDecadeConfigInfo.ciMaxOfChannels];
            for (int i = 0; i < m_CellSettings.Length; i++) {
                m_CellSettings[i] = new TCellSettings();
            }
            m_OvenSettings = new TOvenSettings();
        }

        /// <summary>
        /// The Decade method holds no time table items: its time table lines go to the device one
        /// by one as they come. The default table is therefore only the run time; Parameters may
        /// be null and is not used.
        /// </summary>
        public override void CreateDefaultTTItemArray(Int32[] Parameters, double dRunTimeMin)
        {
            m_dRunTimeMin = dRunTimeMin;
        }

        /// <summary>
        /// Appends this block after the base's; iOffset is moved past it and the returned size is
        /// the new end offset.
        /// </summary>
        public override int PutToByteArray(ref byte[] btArray, ref int iOffset)
        {
            int size = base.PutToByteArray(ref btArray, ref iOffset);
            try
            {
                BinarySerialization bs = new BinarySerialization();
                bs.Add(m_bDataAcqOnly);     // int
                Array.Resize(ref btArray, iOffset + bs.Size);
                Buffer.BlockCopy(bs.Array, 0, btArray, iOffset, bs.Size);
                iOffset = iOffset + bs.Size;
                size = iOffset;
                for (int i = 0; i < m_CellSettings.Length; i++)
                {
                    size = m_CellSettings[i].PutToByteArray(ref btArray, ref iOffset);
                }
                size = m_OvenSettings.PutToByteArray(ref btArray, ref iOffset);
            }
            catch (Exception exc)
            {
                System.Diagnostics.Debugger.Log(0, System.Diagnostics.Debugger.DefaultCategory, exc.Message);
            }
            return size;
        }
    }
}

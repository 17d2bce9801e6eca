// Tests of part 002's byte blocks and replies: the status block the driver decodes, the method
// block it downloads, the 5F reply items it reads settings from, and the editor's axis scale.
using Torretia.Decade_Base;
using Torretia.Torrerix.Base;
using Xunit;

namespace Torretia.Tests
{
    public class DecBaseBlockTests
    {
        [Fact]
        public void StatusBlock_ReadsBackWhatWasWritten()
        {
            CmDecadeStatusInfo s = new CmDecadeStatusInfo();
            s.m_iCommunicationOn = 1;
            s.m_dSignal = 12.5;
            s.m_CellStatus[1].iMode = 1;
            s.m_CellStatus[1].dICell = -3.25;
            s.m_CellStatus[1].ICellUnits = "µA";
            s.m_CellStatus[1].iStatusCode = TCellStatus.ciPADOverload;
            s.m_CellStatus[1].CellStatusEx = "PAD overload";
            s.m_CellStatus[1].dE = 0.75;
            s.m_dTemperature = 35.5;
            s.m_dSetTemp = 36;
            s.m_iEvents = 0x14;
            s.m_iInputs = 16;
            // The one-byte array is enlarged by PutToByteArray; afterwards the end offset, the
            // array length and the advanced ref offset are all equal.
            byte[] bt = new byte[1];
            int iOffset = 0;
            int iEnd = s.PutToByteArray(ref bt, ref iOffset);
            Assert.Equal(bt.Length, iEnd);
            Assert.Equal(iEnd, iOffset);

            CmDecadeStatusInfo r = new CmDecadeStatusInfo();
            int iRead = 0;
            Assert.True(r.GetFromByteArray(bt, ref iRead));
            Assert.Equal(iEnd, iRead);
            Assert.Equal(1, r.m_iCommunicationOn);
            Assert.Equal(12.5, r.m_dSignal);
            Assert.Equal(1, r.m_CellStatus[1].iMode);
            Assert.Equal(-3.25, r.m_CellStatus[1].dICell);
            Assert.Equal("µA", r.m_CellStatus[1].ICellUnits);
            Assert.Equal("PAD overload", r.m_CellStatus[1].CellStatusEx);
            // Cell 0 was never touched, so its status text reads back empty.
            Assert.Equal("", r.m_CellStatus[0].CellStatus);
            // ciPADOverload counts as a PAD overload but not as a plain overload, so the two
            // checks test different codes.
            Assert.True(TCellStatus.IsPADOverload(r.m_CellStatus[1].iStatusCode));
            Assert.False(TCellStatus.IsOverload(r.m_CellStatus[1].iStatusCode));
            Assert.Equal(0.75, r.m_CellStatus[1].dE);
            Assert.Equal(35.5, r.m_dTemperature);
            Assert.Equal(36.0, r.m_dSetTemp);
            Assert.Equal(0x14, r.m_iEvents);
            Assert.Equal(16, r.m_iInputs);

            // A block cut short is refused and leaves the offset after the part that was read.
            byte[] btShort = new byte[iEnd - 4];
            System.Array.Copy(bt, btShort, btShort.Length);
            iRead = 0;
            Assert.False(new CmDecadeStatusInfo().GetFromByteArray(btShort, ref iRead));
            Assert.NotEqual(iEnd, iRead);
        }

        [Fact]
        public void MethodBlock_AppendsCellsAndOvenAfterTheDetectorBlock()
        {
            CmDecadeMethodInfo m = new CmDecadeMethodInfo();
            m.m_dRunTimeMin = 12.0;
            m.m_bDataAcqOnly = 1;
            m.m_CellSettings[1].m_eCellMode = ECellMode.ePulse;
            m.m_CellSettings[1].m_dE = -0.4;
            m.m_CellSettings[1].m_bExtPulseSettings = 1;
            m.m_CellSettings[1].m_OutputSettings.m_iRange = 200;
            m.m_CellSettings[1].m_OutputSettings.m_sRangeUnit = "nA";
            m.m_CellSettings[1].m_PulseSettingsEx.PAD2FromString("2!0#100#S!200#500#E!");
            m.m_OvenSettings.m_iTemperatureC = 40;
            byte[] bt = new byte[1];
            int iOffset = 0;
            int iEnd = m.PutToByteArray(ref bt, ref iOffset);
            Assert.Equal(bt.Length, iEnd);

            // The block is read back field by field to check its layout: a detector part starting
            // with the version and the run time of 12.0, two cell records, then an oven record;
            // the final Offset check shows nothing follows.
            BinarySerialization bs = new BinarySerialization(bt, 0);
            uint uiVersion = 0; double d = 0; int i = 0; bool b = false; string s = "";
            bs.Get(ref uiVersion); bs.Get(ref d);
            Assert.Equal(12.0, d);
            bs.Get(ref d); bs.Get(ref d); bs.Get(ref i); bs.Get(ref b); bs.Get(ref b); bs.Get(ref b); bs.Get(ref b);
            Assert.Equal(1, bs.Get(ref i));                              // data acquisition only
            // Cell 0 keeps the defaults of a new CmDecadeMethodInfo (used, DC, E 0.5, range 50 uA,
            // no PAD2), while cell 1 carries the values set above, so each expected value switches
            // on iCell.
            for (int iCell = 0; iCell < 2; iCell++)
            {
                Assert.Equal(1, bs.Get(ref i));                          // used
                Assert.Equal(iCell, bs.Get(ref i));                      // mode: DC, then Pulse
                Assert.Equal(iCell == 0 ? 0.5 : -0.4, bs.Get(ref d));
                Assert.Equal(iCell, bs.Get(ref i));                      // PAD2 on
                bs.Get(ref i); bs.Get(ref i); bs.Get(ref i);             // polarity, rate, autozero
                Assert.Equal(iCell == 0 ? 50 : 200, bs.Get(ref i));
                // Strings are fixed-width fields read with GetEx: 50 chars for the range unit, 500
                // for PAD1 and 1000 for PAD2, each returned without its padding.
                Assert.Equal(iCell == 0 ? "uA" : "nA", bs.GetEx(ref s, 50));
                bs.Get(ref i); bs.Get(ref d); bs.Get(ref i);             // offset, filter, filter on
                // Both cells hold the default PAD1 string, since only cell 1's PAD2 was changed.
                Assert.Equal(TPulseSettings.DefaultPAD1String, bs.GetEx(ref s, 500));
                Assert.Equal(iCell == 0 ? "" : "2!0#100#S!200#500#E!", bs.GetEx(ref s, 1000));
            }
            // The oven record follows the cells; its second int is the 40 set as m_iTemperatureC,
            // and the last int, 60, is a value the test never sets.
            bs.Get(ref i);
            Assert.Equal(40, bs.Get(ref i));
            bs.Get(ref i); bs.Get(ref d); bs.Get(ref i);
            Assert.Equal(60, bs.Get(ref i));
            Assert.Equal(iEnd, bs.Offset);
        }

        /// <summary>
        /// The number is read from the front of the text and the rest, trimmed, is the unit: "10Hz"
        /// needs no space, "2,5 V" takes the comma as a decimal point, and "LM35", which starts
        /// with no number, is all unit with both values 0.
        /// </summary>
        [Theory]
        [InlineData("200 µA", 200, 200.0, "µA")]
        [InlineData("10Hz", 10, 10.0, "Hz")]
        [InlineData("-0.50", 0, -0.5, "")]
        [InlineData("2,5 V", 2, 2.5, "V")]
        [InlineData("LM35", 0, 0.0, "LM35")]
        public void CymetraCommand_SplitsNumberAndUnit(string sValue, int iValue, double dValue, string sUnit)
        {
            CCymetraCommand c = new CCymetraCommand(2, 0x87, sValue);
            Assert.Equal(sValue, c.stringValue);
            // In every row intValue equals doubleValue cut toward zero: -0.5 gives 0 and 2.5 gives
            // 2.
            Assert.Equal(iValue, c.intValue);
            Assert.Equal(dValue, c.doubleValue, 9);
            Assert.Equal(sUnit, c.Unit);
        }

        /// <summary>
        /// Gbeg is the first multiple of GStep at or above min in each row: 0 for min 0 with step
        /// 0.1, -0.2 for min -0.3 with step 0.2, and 1.0 for min 0.05 with step 1.
        /// </summary>
        [Theory]
        [InlineData(0.0, 0.6, 0.1, 0.02, 0.0)]
        [InlineData(-0.3, 0.7, 0.2, 0.05, -0.2)]
        [InlineData(0.05, 4.0, 1.0, 0.2, 1.0)]
        public void AxisScale_PicksRoundSteps(double dMin, double dMax, double dGStep, double dLStep, double dGbeg)
        {
            HLP_TYPE h = new HLP_TYPE();
            h.Reset();
            h.min = dMin;
            h.max = dMax;
            // interv is set by hand to max - min, giving 0.6, 1.0 and 3.95 in the three rows for
            // steps of 0.1, 0.2 and 1.
            h.interv = dMax - dMin;
            h.DetScl();
            h.DetBeg();
            Assert.Equal(dGStep, h.GStep, 9);
            Assert.Equal(dLStep, h.LStep, 9);
            Assert.Equal(dGbeg, h.Gbeg, 9);
        }
    }
}

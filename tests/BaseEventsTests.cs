// Tests of part 001's event and command packing: events codes, MAKEDWORD and the latch list that
// decodes what the driver latched between a latch and a sync.
using System.Drawing;
using System.Text;
using Dionex.Chromeleon.DDK;
using Dionex.Chromeleon.Symbols;
using Torretia.Torrerix.Base;
using Xunit;

namespace Torretia.Tests
{
    public class BaseEventsTests
    {
        /// <summary>
        /// Event i takes bits 2i and 2i+1, lowest first: {1,3,0,2,3,3} gives 1 + 3·4 + 2·64 + 3·256
        /// + 3·1024 = 0xF8D, and a lone 1 in the sixth slot gives 1 &lt;&lt; 10 = 0x400.
        /// </summary>
        [Theory]
        [InlineData(new byte[] { 1, 3, 0, 2, 3, 3 }, 0xF8D)]
        [InlineData(new byte[] { 3, 3, 3, 3, 3, 3 }, 0xFFF)]
        [InlineData(new byte[] { 0, 0, 0, 0, 0, 1 }, 0x400)]
        public void EventsCode_PacksTwoBitsPerEvent_AndUnpacksTheSame(byte[] btEvents, int iCode)
        {
            // Starting from -1 makes the test fail unless the method replaces the ref value
            // instead of adding bits to it.
            int iPacked = -1;
            CmMisc.ConvertBytes2EventsCode(btEvents, ref iPacked, 6);
            Assert.Equal(iCode, iPacked);
            byte[] btBack = new byte[6];
            CmMisc.ConvertEventsCode2Bytes(iPacked, ref btBack, 6);
            Assert.Equal(btEvents, btBack);
        }

        /// <summary>
        /// The high word is shifted up 16 bits and the low word enters as its 16-bit pattern, so -1
        /// becomes 0xFFFF and (1, -300) becomes 0x10000 + 0xFED4 = 0x1FED4.
        /// </summary>
        [Theory]
        [InlineData(0, 35, 35u)]
        [InlineData(0, -1, 0xFFFFu)]
        [InlineData(1, -300, 0x1FED4u)]
        public void MAKEDWORD_PutsHighAndLowWord(short sHi, short sLo, uint uiDword)
        {
            Assert.Equal(uiDword, CmMisc.MAKEDWORD(sHi, sLo));
        }

        [Fact]
        public void LatchList_DropsHoldContinuePairs_DecodesEventsAndWavelengths()
        {
            TDevLatchList l = new TDevLatchList(2, 6);
            l.Clear();
            l.AddCommand(eCmCommand.eHold, 0);
            // 131073 is (2 << 16) + 1, with 2 in the high word and 1 in the low, and after
            // processing slot 2 of m_btEvents holds 1; likewise SetWL's (1 << 16) + 254 puts 254
            // in m_iWLs[1], while slot 0 keeps -1.
            l.AddCommand(eCmCommand.eSetEvent, (2 << 16) + 1);
            l.AddCommand(eCmCommand.eContinue, 0);
            l.AddCommand(eCmCommand.eSetWL, (1 << 16) + 254);
            l.ProcessList();

            // The eHold/eContinue pair is dropped, leaving the event and wavelength commands;
            // reading past them at index 2 gives stInvalidPoint.
            Assert.Equal(2, l.CommandsCount);
            Assert.Equal(new Point((int)eCmCommand.eSetEvent, 131073), l.GetAt(0));
            Assert.Equal(new byte[] { DigEvents.FilledInByte, 3, 1, 3, 3, 3 }, l.m_btEvents);
            Assert.Equal(new[] { -1, 254 }, l.m_iWLs);
            Assert.Equal(TDevLatchList.stInvalidPoint, l.GetAt(2));
        }

        [Fact]
        public void TraceSteps_ListsTheProgram_OnlyForParsedModules()
        {
            Ddk ddk = new Ddk();
            IDevice dev = ddk.CreateDevice("ECD", "");
            IDoubleProperty rate = dev.CreateProperty("Rate", "", ddk.CreateDouble(1, 100, 1));
            ProgramSteps steps = new ProgramSteps(
                new PropertyAssignmentStep(-0.5, new DoublePropertyValue(rate, 10)),
                new BroadcastStep(0, Broadcast.HoldOff),
                new LatchStep(1));
            ProgramParser p = new ProgramParser();
            p.m_iParsedModules = ProgramParser.ciParseModules_MW1Det;

            // TraceSteps leaves the builder alone for a module outside m_iParsedModules; for
            // MW1Det the "kept" text is gone, so it starts a new text rather than appending, with
            // times and values to three decimals.
            StringBuilder sb = new StringBuilder("kept");
            p.TraceSteps(steps, ref sb, ProgramParser.ciParseModules_P1Pump);
            Assert.Equal("kept", sb.ToString());
            p.TraceSteps(steps, ref sb, ProgramParser.ciParseModules_MW1Det);
            Assert.Equal("Table of timed events:\nRetention -0.500: ECD.Rate=10.000\nRetention 0.000: HoldOff\nRetention 1.000: Latch Step\n", sb.ToString());
        }
    }
}

// Tests of part 002's pulse forms: PAD1 and PAD2 strings as the driver (005) and the editor pages
// (006) parse and check them.
using Torretia.Decade_Base;
using Xunit;

namespace Torretia.Tests
{
    public class DecBasePulseTests
    {
        // The driver's demo PAD1 and PAD2 strings.
        const string Pad1 = "11!100!100!100!500!200!-300!100!500!100!-300!20!";
        const string Pad2 = "12!0#-200!40#-200!50#0!210#110#S!220#220!460#220!470#0!560#0#E!570#-2000!580#-2000!590#600!600#-200!";

        [Fact]
        public void Pad1_GoodString_GivesSecondsVoltsAndLength()
        {
            // The static overload is handed a null reference and fills it with a new settings
            // object.
            TPulseSettings p = null;
            Assert.True(TPulseSettings.PAD1FromString(Pad1, ref p));
            // After the count come five pairs of time (ms) and potential (mV), then ts: t3 = 200
            // ms reads as 0.2 s and E5 = -300 mV as -0.3, while ts stays 20 in ms.
            Assert.Equal(0.2, p.m_dT3Sec, 9);
            Assert.Equal(-0.3, p.m_dE5, 9);
            Assert.Equal(20, p.m_iTsmSec);
            // The length is the sum of the five times, 100 + 100 + 200 + 100 + 100 = 600 ms.
            Assert.Equal(600.0, p.TotalPulseLength_mSec(), 6);
            string s = "";
            Assert.True(p.IsValid(DecadeDetectorType.eElite, ref s));
        }

        [Theory]
        [InlineData("10!100!100!100!500!200!-300!100!500!100!-300!20!")] // count is not 11
        [InlineData("11!100!100!1x0!500!200!-300!100!500!100!-300!20!")] // not an integer
        [InlineData("11!100!100!100!500!200!-300!100!500!100!-300!")]    // ts missing
        [InlineData("11!100!100!100!500!200!-300!100!500!100!-300!20")]  // not closed by '!'
        [InlineData("")]
        public void Pad1_BadString_IsRejected(string sPad1)
        {
            TPulseSettings p = new TPulseSettings();
            // A failed parse leaves the settings marked invalid, so IsValid returns false with the
            // parse message rather than a limit message.
            Assert.False(p.PAD1FromString(sPad1));
            string s = "";
            Assert.False(p.IsValid(DecadeDetectorType.eElite, ref s));
            Assert.Equal("Invalid PAD1 settings.", s);
        }

        /// <summary>
        /// ROXY accepts the E1 of 3 V that Elite refuses, yet refuses an E5 of -5 V; zero times for
        /// t2 to t5 pass.
        /// </summary>
        [Theory]
        [InlineData("11!100!3000!100!0!100!0!100!0!100!0!20!", DecadeDetectorType.eElite, false)] // E1 3 V
        [InlineData("11!100!3000!100!0!100!0!100!0!100!0!20!", DecadeDetectorType.eRoxy, true)]
        [InlineData("11!100!0!100!0!100!0!100!0!100!-5000!20!", DecadeDetectorType.eRoxy, false)] // E5 -5 V
        [InlineData("11!50!0!100!0!100!0!100!0!100!0!20!", DecadeDetectorType.eElite, false)]     // t1 below 0.1 s
        [InlineData("11!100!0!100!0!100!0!100!0!2100!0!20!", DecadeDetectorType.eElite, false)]   // t5 above 2 s
        [InlineData("11!100!0!0!0!0!0!0!0!0!0!40!", DecadeDetectorType.eElite, true)]             // ts = t1 - 60 ms
        [InlineData("11!100!0!100!0!100!0!100!0!100!0!60!", DecadeDetectorType.eElite, false)]    // ts above t1 - 60 ms
        [InlineData("11!500!0!100!0!100!0!100!0!100!0!30!", DecadeDetectorType.eElite, false)]    // ts not a step of 20 ms
        public void Pad1_Limits_DependOnDetectorType(string sPad1, DecadeDetectorType Type, bool bValid)
        {
            // ts must not exceed t1 - 60 ms and must be a step of 20 ms: with t1 = 100, ts 40
            // passes and 60 fails; with t1 = 500, ts 30 fails.
            TPulseSettings p = new TPulseSettings();
            Assert.True(p.PAD1FromString(sPad1));
            string s = "";
            Assert.Equal(bValid, p.IsValid(Type, ref s));
            // The message is empty exactly when the settings are valid.
            Assert.Equal(bValid, s == "");
        }

        [Fact]
        public void Pad2_GoodString_GivesPointsMarksAndLength()
        {
            TPulseSettingsEx p = new TPulseSettingsEx();
            Assert.True(TPulseSettingsEx.PAD2FromString(Pad2, ref p));
            // Points are time#potential, and S and E mark where sampling begins and ends: S on the
            // fourth point gives index 3 and E on the eighth gives 7; point 3 is 210 ms (0.21 s)
            // and point 8 is -2000 mV.
            Assert.Equal(12, p.m_iSteps);
            Assert.Equal(3, p.m_iSamplingIndBeg);
            Assert.Equal(7, p.m_iSamplingIndEnd);
            Assert.Equal(0.21, p.m_dTsec[3], 9);
            Assert.Equal(-2.0, p.m_dE[8], 9);
            // Here the length equals the last point's time, 600 ms.
            Assert.Equal(600.0, p.TotalPulseLength_mSec(), 6);
            string s = "";
            Assert.True(p.IsValid(DecadeDetectorType.eLite, ref s));
        }

        [Theory]
        [InlineData("4!0#100!200#500#S!400#100#E!")]   // count does not match
        [InlineData("2!0#100#E!200#500#S!")]           // end before begin
        [InlineData("3!0#100#S!200#500#S!400#100#E!")] // two begins
        [InlineData("2!0#100#S!200#500!")]             // no end
        [InlineData("2!0#100#S!200#500#X!")]           // unknown mark
        [InlineData("2!0#1.5#S!200#500#E!")]           // not an integer
        public void Pad2_BadString_IsRejected(string sPad2)
        {
            TPulseSettingsEx p = new TPulseSettingsEx();
            Assert.False(p.PAD2FromString(sPad2));
            // A rejected PAD2 string clears m_bValid, and IsValid then returns false.
            Assert.Equal(0, p.m_bValid);
            string s = "";
            Assert.False(p.IsValid(DecadeDetectorType.eElite, ref s));
        }

        [Theory]
        [InlineData("2!0#100#S!4500#500#E!", DecadeDetectorType.eElite, false)]  // t above 4 s
        [InlineData("2!0#-3000#S!400#0#E!", DecadeDetectorType.eElite, false)]   // E below -2.5 V
        [InlineData("2!0#-3000#S!400#0#E!", DecadeDetectorType.eRoxy, true)]
        [InlineData("3!0#0#S!200#100!200#0#E!", DecadeDetectorType.eElite, false)] // same time twice
        public void Pad2_Limits_DependOnDetectorType(string sPad2, DecadeDetectorType Type, bool bValid)
        {
            TPulseSettingsEx p = new TPulseSettingsEx();
            Assert.True(p.PAD2FromString(sPad2));
            string s = "";
            // The same -3 V string passes for ROXY, so the lower potential limit depends on the
            // detector type.
            Assert.Equal(bValid, p.IsValid(Type, ref s));
        }
    }
}

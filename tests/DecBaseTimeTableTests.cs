// Tests of part 002's time table rules and output ranges: the option lists by cell mode and
// detector type that the driver (005) checks time table lines with and the editor (006) offers.
using Torretia.Decade_Base;
using Xunit;

namespace Torretia.Tests
{
    public class DecBaseTimeTableTests
    {
        /// <summary>
        /// Each row looks the action up by its label, then parses the value with GetValues for an
        /// Elite detector. iIndex is the value's position in the option list that the mode and the
        /// action select. A value missing from that list gives false and -1. For example, "OFF" is
        /// index 1 under ePulse but 2 under eDC.
        /// </summary>
        [Theory]
        [InlineData("Sensor filter", "OFF", ECellMode.ePulse, true, 1)]
        [InlineData("Sensor filter", "OFF", ECellMode.eDC, true, 2)]   // DC list starts with RAW
        [InlineData("Sensor filter", "RAW", ECellMode.ePulse, false, -1)]
        [InlineData("Valve position", "Inject", ECellMode.eDC, true, 2)]
        [InlineData("Sensor output relay 2", "Off", ECellMode.eDC, true, 2)]
        [InlineData("Sensor offset", "-45 [%]", ECellMode.eDC, true, 2)]
        [InlineData("Sensor autozero", "Off", ECellMode.eDC, false, -1)]
        public void GetValues_IndexesTheOptionListOfTheAction(string sAction, string sValue, ECellMode Mode, bool bOk, int iIndex)
        {
            // iValue starts at 0, so the -1 that the failing rows expect shows that GetValues
            // writes -1 itself rather than leaving the ref untouched.
            int iValue = 0;
            double dValue = 0;
            int iAction = TimeTableOperations.IndexFromTTActionsString(sAction);
            // The detector type stays eElite in every row; only the mode, the action and the value
            // vary.
            Assert.Equal(bOk, TimeTableOperations.GetValues(DecadeDetectorType.eElite, Mode, iAction, sValue, ref iValue, ref dValue));
            Assert.Equal(iIndex, iValue);
        }

        /// <summary>
        /// The rows check both detector types against their range lists. "100 [mA]" is valid for
        /// Roxy but not for Elite, "10 [pA]" is valid for Elite only in DC mode, and "---" is
        /// refused. "Sensor E Cell" accepts "3" only for Roxy and refuses "-5" even there.
        /// </summary>
        [Theory]
        [InlineData(DecadeDetectorType.eElite, ECellMode.eDC, "Sensor range", "10 [pA]", true)]
        [InlineData(DecadeDetectorType.eElite, ECellMode.ePulse, "Sensor range", "10 [pA]", false)] // below the pulse ranges
        [InlineData(DecadeDetectorType.eElite, ECellMode.ePulse, "Sensor range", "10 [nA]", true)]
        [InlineData(DecadeDetectorType.eElite, ECellMode.eDC, "Sensor range", "---", false)]
        [InlineData(DecadeDetectorType.eRoxy, ECellMode.eDC, "Sensor range", "100 [mA]", true)]
        [InlineData(DecadeDetectorType.eRoxy, ECellMode.ePulse, "Sensor range", "1 [nA]", false)]
        [InlineData(DecadeDetectorType.eElite, ECellMode.eDC, "Sensor range", "100 [mA]", false)]
        [InlineData(DecadeDetectorType.eElite, ECellMode.eDC, "Sensor E Cell", "3", false)]
        [InlineData(DecadeDetectorType.eRoxy, ECellMode.eDC, "Sensor E Cell", "3", true)]
        [InlineData(DecadeDetectorType.eRoxy, ECellMode.eDC, "Sensor E Cell", "-5", false)]
        public void IsValueValid_LimitsByTypeAndMode(DecadeDetectorType Type, ECellMode Mode, string sAction, string sValue, bool bValid)
        {
            // The action index comes from the label table that OptionEnums_IndexTheirLists checks,
            // so these rows depend on the texts in szTTActions.
            int iAction = TimeTableOperations.IndexFromTTActionsString(sAction);
            Assert.Equal(bValid, TimeTableOperations.IsValueValid(Type, Mode, iAction, sValue));
        }

        /// <summary>
        /// Pins each option enum to the string at its position in the matching list, so an entry
        /// inserted into a list without a change to its enum shows up here. The Elite and Roxy
        /// range lists both hold "100 [µA]", at the positions of F100uA and RoxyF100uA.
        /// </summary>
        [Fact]
        public void OptionEnums_IndexTheirLists()
        {
            Assert.Equal("Sensor E Cell", TimeTableOperations.szTTActions[(int)TTActions.SensorECell]);
            Assert.Equal("Sensor output relay 2", TimeTableOperations.szTTActions[(int)TTActions.SensorOutRelay2]);
            Assert.Equal("100 [µA]", TimeTableOperations.szTTOptionsSensorRange[(int)TTActionRangeOptions.F100uA]);
            Assert.Equal("100 [µA]", TimeTableOperations.szRoxyTTOptionsSensorRange[(int)TTActionRangeOptions.RoxyF100uA]);
            Assert.Equal("OFF", TimeTableOperations.szTTOptionsSensorFilter[(int)TTActionFilterOptions.Off]);
            Assert.Equal("Load", TimeTableOperations.szTTOptionsValvePos[(int)TTActionValvePositionOptions.Load]);
            Assert.Equal("On", TimeTableOperations.szTTOptionsSensorOutAux[(int)TTActionAuxOptions.On]);
        }

        /// <summary>
        /// iMode 0 selects the DC list and 1 the pulse list; this matches IsValueValid above, where
        /// "10 [pA]" is valid only in DC mode and "10 [nA]" is a pulse range. The same index 0
        /// therefore gives "10 [pA]" or "10 [nA]" for Elite, and "1 [nA]" or "1 [µA]" for Roxy.
        /// </summary>
        [Theory]
        [InlineData(DecadeDetectorType.eElite, 0, 0, "10 [pA]")]
        [InlineData(DecadeDetectorType.eLite, 0, 22, "200 [µA]")]
        [InlineData(DecadeDetectorType.eElite, 1, 0, "10 [nA]")]
        [InlineData(DecadeDetectorType.eRoxy, 0, 0, "1 [nA]")]
        [InlineData(DecadeDetectorType.eRoxy, 0, 8, "100 [mA]")]
        [InlineData(DecadeDetectorType.eRoxy, 1, 0, "1 [µA]")]
        public void OutputRanges_LabelsByTypeAndMode(DecadeDetectorType Type, int iMode, int iInd, string sLabel)
        {
            Assert.Equal(sLabel, TOutputSettings.GetRangeValue(Type, iMode, iInd));
        }

        /// <summary>
        /// GetRangeDblValue finds the label in the list of the given type and returns the range in
        /// µA: "50 [nA]" gives 0.05 and "10 [mA]" gives 10000. A label missing from the type's
        /// list, such as "10 [mA]" for Elite, gives 0.0 rather than an error.
        /// </summary>
        [Theory]
        [InlineData(DecadeDetectorType.eRoxy, "10 [mA]", 10000.0)]
        [InlineData(DecadeDetectorType.eElite, "50 [nA]", 0.05)]
        [InlineData(DecadeDetectorType.eElite, "10 [mA]", 0.0)]
        public void RangeDblValue_FindsTheLabelOfTheType(DecadeDetectorType Type, string sLabel, double dRange)
        {
            // The comparison rounds to 9 decimal places because a value such as 0.05 has no exact
            // binary form.
            Assert.Equal(dRange, TOutputSettings.GetRangeDblValue(Type, sLabel), 9);
        }

        /// <summary>
        /// Each filter cutoff of the table maps to its own data rate: 0.5 gives 10, 100 gives 100
        /// and 0.001 gives 1. A cutoff that is off the table, such as 3.3, falls back to rate 1.
        /// </summary>
        [Theory]
        [InlineData(0.5, 10)]
        [InlineData(100.0, 100)]
        [InlineData(0.001, 1)]
        [InlineData(3.3, 1)] // not a filter of the table
        public void DCDataRate_FollowsTheFilter(double dFilter, int iRate)
        {
            Assert.Equal(iRate, TOutputSettings.DCDataRateFromFilterFrq(dFilter));
        }
    }
}

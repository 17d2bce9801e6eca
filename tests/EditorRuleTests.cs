// Tests of the rules part 006's cell page rests on: the PAD1 string built from the pulse fields and
// the chart axis steps of the extended pulse trace.
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Dionex.Chromeleon.Symbols;
using Xunit;

namespace Torretia.Tests
{
    public class EditorRuleTests
    {
        // t in ms and E in mV, rounded; a field that does not parse, or a ts that is no integer,
        // leaves the method's PAD1 string as it was (the driver's, so no step).
        [Theory]
        [InlineData("TxtBoxT1_Pulse", "0.1234", "11!123!100!100!500!200!-300!100!500!100!-300!20!")]
        [InlineData("TxtBoxE2_Pulse", "-1.5", "11!100!100!100!-1500!200!-300!100!500!100!-300!20!")]
        [InlineData("TxtBoxTs_Pulse", "20.0", null)]
        [InlineData("TxtBoxE3_Pulse", "x", null)]
        public void PAD1StringBuiltFromFields(string sField, string sText, string sPAD1)
        {
            using (EditorHost h = new EditorHost())
            {
                h.Find<ComboBox>(0, "CmbBoxCellMode").SelectedIndex = 1;
                h.Find<TextBox>(0, sField).Text = sText;
                Assert.Equal(sPAD1, h.Step("Decade_Cell1.PAD1_Settings"));
            }
        }

        // Grid steps of 1, 2 or 5 times a power of ten, about five per span, minor steps below them;
        // the first X grid line on the next step above the minimum.
        [Theory]
        [InlineData("12!0#-200!40#-200!50#0!210#110#S!220#220!460#220!470#0!560#0#E!570#-2000!580#-2000!590#600!600#-200!", 0.1, 0.02, 0.0, 0.5, 0.1)]
        [InlineData("3!50#0!100#300#S!140#100#E!", 0.02, 0.005, 0.01, 0.05, 0.01)]
        public void AxisStepsOfTheTrace(string sPAD2, double dXStep, double dXMinor, double dXOffset, double dYStep, double dYMinor)
        {
            using (EditorHost h = new EditorHost(Prepare: Ddk => ((StringProperty)Ddk.Child("Decade_Cell1.PAD2_Settings")).Update(sPAD2)))
            {
                ChartArea Area = h.Find<Chart>(0, "chart1").ChartAreas[0];
                Assert.Equal(dXStep, Area.AxisX.MajorTickMark.Interval, 9);
                Assert.Equal(dXMinor, Area.AxisX.MinorTickMark.Interval, 9);
                Assert.Equal(dXOffset, Area.AxisX.MajorTickMark.IntervalOffset, 9);
                Assert.Equal(dYStep, Area.AxisY.MajorTickMark.Interval, 9);
                Assert.Equal(dYMinor, Area.AxisY.MinorTickMark.Interval, 9);
            }
        }
    }
}

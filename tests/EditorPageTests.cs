// Tests of part 006's method editor pages, as the host joins them: the driver's device symbol handed
// to the plug-in, the pages editing the method through their controls.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Xunit;

namespace Torretia.Tests
{
    public class EditorPageTests
    {
        // The driver's demo PAD2 string.
        const string csPAD2 = "12!0#-200!40#-200!50#0!210#110#S!220#220!460#220!470#0!560#0#E!570#-2000!580#-2000!590#600!600#-200!";

        /// <summary>
        /// Index 1 of the cell mode box is the mode that CellPageWritesModePotentialAndPAD1 reads
        /// back as "Pulse". DoEvents then runs the queued window messages, so the extended pulse
        /// grid and chart are in place before a test reads them.
        /// </summary>
        static void ExtendedPulse(EditorHost h)
        {
            h.Find<ComboBox>(0, "CmbBoxCellMode").SelectedIndex = 1;
            h.Find<CheckBox>(0, "ChkBExtPulseMode").Checked = true;
            Application.DoEvents();
        }

        /// <summary>
        /// Each data row becomes "c0|c1|c2" from its first three cells, and the placeholder new row
        /// is skipped. Convert.ToString turns a null cell into "", so an empty cell compares equal
        /// to "".
        /// </summary>
        static string[] Grid(DataGridView Grid)
        {
            return Grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                .Select(r => string.Join("|", r.Cells.Cast<DataGridViewCell>().Take(3).Select(c => Convert.ToString(c.Value)))).ToArray();
        }

        [Fact]
        public void CellPageWritesModePotentialAndPAD1()
        {
            // Each test builds its own EditorHost in a using block, so the form is closed and the
            // driver exits even when an assertion throws.
            using (EditorHost h = new EditorHost())
            {
                h.Find<ComboBox>(0, "CmbBoxCellMode").SelectedIndex = 1;
                h.Find<TextBox>(0, "TxtBoxECell").Text = "0.75";
                // The field is in seconds and the PAD1 string holds milliseconds, so 0.25 is
                // written as 250 in the second field.
                h.Find<TextBox>(0, "TxtBoxT1_Pulse").Text = "0.25";
                // Step with no stage or time reads the Initial stage at 0 minutes.
                Assert.Equal("Pulse", h.Step("Decade_Cell1.Mode"));
                Assert.Equal("0.75", h.Step("Decade_Cell1.Potential"));
                Assert.Equal("11!250!100!100!500!200!-300!100!500!100!-300!20!", h.Step("Decade_Cell1.PAD1_Settings"));
            }
        }

        [Fact]
        public void PAD2GridEditRebuildsStringAndTrace()
        {
            using (EditorHost h = new EditorHost())
            {
                ExtendedPulse(h);
                DataGridView Grid = h.Find<DataGridView>(0, "ExtPulseGridView");
                // Row 4 is the fifth entry of csPAD2, 220#220. Setting its value cell to 0.30
                // turns that entry into 220#300, so the grid value is stored times 1000.
                Grid.Rows[4].Cells[1].Value = "0.30";
                Assert.Equal(csPAD2.Replace("220#220", "220#300"), h.Step("Decade_Cell1.PAD2_Settings"));
                Series Trace = h.Find<Chart>(0, "chart1").Series[0];
                Assert.Equal(0.30, Trace.Points[4].YValues[0], 6);
                // There are 12 points, one per entry of csPAD2, whose leading field is also 12.
                Assert.Equal(12, Trace.Points.Count);
                // A row without a time before the marks leaves the red segment from mark to mark.
                Grid.Rows[1].Cells[0].Value = "";
                // The second series spans the S and E marks of csPAD2, at 210 and 560, scaled by
                // 1/1000.
                Series Integration = h.Find<Chart>(0, "chart1").Series[1];
                Assert.Equal(new[] { 0.21, 0.56 }, new[] { Integration.Points.First().XValue, Integration.Points.Last().XValue });
            }
        }

        [Fact]
        public void TimeTableStoredAsStepsAndReadBack()
        {
            using (EditorHost h = new EditorHost())
            {
                DataGridView TT = h.Find<DataGridView>(0, "dataGridViewTT");
                int r = TT.Rows.Add();
                TT.Rows[r].Cells[0].Value = "1.50";
                TT.Rows[r].Cells[1].Value = "Sensor E Cell";
                TT.Rows[r].Cells[2].Value = "0.30";
                // The step is checked only after switching to page 1. Back on page 0, the cleared
                // grid is filled again from the stored step.
                h.Editor.Select(1);
                Assert.Equal("Sensor E Cell:0.30", h.Step("Decade_Cell1.TimeTable_Line", SeparationMethodStage.Timetableitems, 1.5));

                TT.Rows.Clear();
                h.Editor.Select(0);
                Assert.Equal(new[] { "1.50|Sensor E Cell|0.30" }, Grid(TT));
            }
        }

        [Theory]
        [InlineData("DECADE LITE", "20", "Only the DC mode is supported for DECADE LITE")]
        [InlineData("DECADE ELITE", "30", "with the step of 20 ms")]
        [InlineData("DECADE ELITE", "60", "between 20 and 40 ms")]
        public void ValidationFailsOnLitePulseAndBadTs(string sType, string sTs, string sFailure)
        {
            // Save is called in Variable mode, and its messages are joined so one Contains check
            // covers them all. A ts of 30 fails on the 20 ms step and 60 fails on the range.
            using (EditorHost h = new EditorHost(sType, EditMode.Variable))
            {
                h.Find<ComboBox>(0, "CmbBoxCellMode").SelectedIndex = 1;
                h.Find<TextBox>(0, "TxtBoxTs_Pulse").Text = sTs;
                Assert.Contains(sFailure, string.Join(" ", h.Editor.Save()));
            }
        }

        // Answers a file dialog with a path; closes any other modal window (a message box) and
        // keeps its caption.
        static Action<Form> Answer(string sPath, System.Collections.Generic.List<string> Boxes)
        {
            return f =>
            {
                // A file dialog is told apart from a message box by a button captioned Save or
                // Open.
                Button Ok = f.Controls.OfType<Button>().FirstOrDefault(b => b.Text == "Save" || b.Text == "Open");
                if (Ok == null)
                {
                    Boxes.Add(f.Text);
                    f.Close();
                    return;
                }
                // The exact ComboBox type is required, so subclasses are skipped. The box whose
                // text holds "*." is the file-type filter, so the first other one takes the path.
                f.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && !c.Text.Contains("*.")).Text = sPath;
                Ok.PerformClick();
            };
        }

        [Fact]
        public void WaveformFileSavedOpenedAndRefused()
        {
            // The GUID in the name keeps runs from sharing a file.
            string sPath = Path.Combine(Path.GetTempPath(), "editor-wave-" + Guid.NewGuid().ToString("N") + ".txt");
            System.Collections.Generic.List<string> Boxes = new System.Collections.Generic.List<string>();
            using (EditorHost h = new EditorHost())
            {
                ExtendedPulse(h);
                DataGridView Wave = h.Find<DataGridView>(0, "ExtPulseGridView");
                Button Open = h.Find<Button>(0, "btnOpenPulseTable");
                string[] Saved = Grid(Wave);
                EditorHost.WithModals(() => h.Find<Button>(0, "btnSavePulseTable").PerformClick(), Answer(sPath, Boxes));
                // A saved waveform file starts with the page's MagicString.
                Assert.StartsWith(Torretia.Decade_Driver.EditorPlugIn.DetectorCombiPage.MagicString, File.ReadAllText(sPath));

                Wave.Rows[4].Cells[1].Value = "0.30";
                // Opening the saved file replaces the edited row 4 with the saved rows.
                EditorHost.WithModals(() => Open.PerformClick(), Answer(sPath, Boxes));
                Assert.Equal(Saved, Grid(Wave));

                // Without the MagicString at its start, the file is refused: the grid keeps the
                // edited rows.
                File.WriteAllText(sPath, File.ReadAllText(sPath).Replace(Torretia.Decade_Driver.EditorPlugIn.DetectorCombiPage.MagicString, "Waveform"));
                Wave.Rows[4].Cells[1].Value = "0.30";
                string[] Edited = Grid(Wave);
                EditorHost.WithModals(() => Open.PerformClick(), Answer(sPath, Boxes));
                Assert.Equal(Edited, Grid(Wave));
                // Boxes collects from all three runs, so a single "Error" also shows that the save
                // and the first open raised no message box.
                Assert.Equal(new[] { "Error" }, Boxes);
            }
            File.Delete(sPath);
        }

        [Fact]
        public void OvenPageWritesNominal()
        {
            using (EditorHost h = new EditorHost())
            {
                // The oven page is taken as the last page.
                int iDetectorPage = h.Editor.Pages.Count - 1;
                h.Editor.Select(iDetectorPage);
                h.Find<TextBox>(iDetectorPage, "txtBTemp").Text = "40";
                // Step prefixes "Decade.", so the oven temperature is the symbol
                // Decade.Oven.Nominal.
                Assert.Equal("40", h.Step("Oven.Nominal"));
            }
        }
    }
}

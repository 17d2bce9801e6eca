using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Reflection;

using Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Dionex.Chromeleon.DDK.V2.Symbols;
using Dionex.Chromeleon.DDK.V2.Symbols.Client;

using Torretia.Torrerix.Base;
using Torretia.Decade_Base;

namespace Torretia.Decade_Driver.EditorPlugIn
{
  // Must not be abstract! 
  public class DetectorCombiPage : UserControl, IInitPage
  {
    /// <summary>
    /// Must appear in a file for btnOpenPulseTable to accept it, and btnSavePulseTable writes it as
    /// the first line.
    /// </summary>
    public static string MagicString = "DECADE Elite Waveform file";

    private readonly IEditorPlugIn m_EditorPlugIn;
    private IPage m_Page;
    private IEditorComponent m_EditorComponent;
    private IEditMethod m_editMethod;
    private string[] m_SymbolPaths;

    private int m_OwnChannel = -1;
    /// <summary>
    /// Replaces the 'Decade_Cell1' prefix of every designer symbol path and names this channel's
    /// time table symbol.
    /// </summary>
    private string m_ChannelName = "";
    /// <summary>
    /// Stays Unknown unless InstrumentInfo.DetectorType is found in the constructor.
    /// </summary>
    private DecadeDetectorType m_DecadeDetectorType = DecadeDetectorType.eUnknown;

    /// <summary>
    /// Set while SetCurrentRangeToCmbEx or CmbBoxRangeEx_SelectedIndexChanged copies a range index,
    /// so the copy does not echo back.
    /// </summary>
    private bool Locked = false;
    /// <summary>
    /// Suppresses rebuilding the PAD1 string from the pulse text boxes.
    /// </summary>
    private bool PulseTabLocked = false;
    /// <summary>
    /// While set, grid changes neither rebuild the PAD2 string nor redraw the chart.
    /// </summary>
    private bool ExtPulseGridLocked = false;
    /// <summary>
    /// While set, time table cell changes are neither processed nor mark the method changed.
    /// </summary>
    private bool TTEventsGridLocked = false;
    /// <summary>
    /// One-shot flags: the first change of the PAD1 or PAD2 string loads the pulse tab or the
    /// extended grid from it.
    /// </summary>
    private bool PulseTabFirstUpdate = false;
    private bool ExtPulseGridFirstUpdate = false;

    /// <summary>
    /// Pulse t1..t5 and E1..E5 text boxes, with index 0 for step 1.
    /// </summary>
    TextBox[] PAD1_TControls;
    TextBox[] PAD1_EControls;

    /// <summary>
    /// Time the Output panel was last shown; RAW filter changes within one second of it are
    /// ignored.
    /// </summary>
    private DateTime EnterPanel2Time;

    /// <summary>
    /// Current chart data limits, in s for X and in V for Y.
    /// </summary>
    double dAbsMinX = 0.0;
    double dAbsMinY = -1;
    double dAbsMaxX = 1;
    double dAbsMaxY = 1;
    /// <summary>
    /// Multiplies both Y limits in SetYValueRange before they are rounded to whole numbers.
    /// </summary>
    public double yScalingFactor { get; set; } 

    /// <summary>
    /// Blue trace drawn from the extended grid, with t in s and E in V.
    /// </summary>
    List<PointDM> PotentialTrace;
    /// <summary>
    /// Red overlay: the PotentialTrace points from the integration begin mark to the end mark, both
    /// included.
    /// </summary>
    List<PointDM> IntegrationTrace;

    private System.Windows.Forms.Timer m_timer;

    /// <summary>
    /// Range label texts. PulseELabelString switches to ±4.90 V for ROXY in Initialize.
    /// </summary>
    String PulseELabelString = string.Format("[{0:F2}...{1:F2} V]", -TCellSettings.cdPotentialLimit, TCellSettings.cdPotentialLimit);
    String PulseTLabelString = string.Format("[{0:F2}...{1:F2} s]", 0.0, TPulseSettings.cdTMaxSec);
    String PulseT1LabelString = string.Format("[{0:F2}...{1:F2} s]", TPulseSettings.cdT1MinSec, TPulseSettings.cdTMaxSec);

    private bool EnablePotentialTraceRefresh = true;

    public const string XAxisTitleDefault = "Time [s]";
    public const string YAxisTitleDefault = "Potential [V]";

    private IContainer components;
    private TabControl tabControl1;
    private TabPage tabPageMain;
    private TabPage tabPageOutput;
    private TabPage tabPageTTable;
    private Panel panel1;
    private PropertyStepCheckBox ChBCellOn;
    private PropertyStepComboBox CmbBoxCellMode;
    private Label lblMode;
    private GroupBox grBoxSensor;
    private Panel panelSensorDC;
    private Label lblRate;
    private PropertyStepComboBox CmbBoxDCRate;
    private PropertyRangeLabel RangeLblDCRate;
    private PropertyStepTextBox TxtBoxECell;
    private Label lblECell;
    private PropertyRangeLabel RangeLblECell;
    private Panel panelSensorPulse;
    private TextBox TxtBoxE1_Pulse;
    private Label RangeLblE1_Pulse;
    private Label lblE1_Pulse;
    private Label lblRate_Pulse;
    private ComboBox CmbBox_RatePulse;
    private TextBox TxtBoxT1_Pulse;
    private Label RangeLblT1_Pulse;
    private Label lblT1_Pulse;
    private TextBox TxtBoxT5_Pulse;
    private Label lblT5_Pulse;
    private TextBox TxtBoxE5_Pulse;
    private Label RangeLblE5_Pulse;
    private Label lblE5_Pulse;
    private TextBox TxtBoxT4_Pulse;
    private Label RangeLblT4_Pulse;
    private Label lblT4_Pulse;
    private TextBox TxtBoxE4_Pulse;
    private Label RangeLblE4_Pulse;
    private Label lblE4_Pulse;
    private TextBox TxtBoxT3_Pulse;
    private Label RangeLblT3_Pulse;
    private Label lblT3_Pulse;
    private TextBox TxtBoxE3_Pulse;
    private Label RangeLblE3_Pulse;
    private Label lblE3_Pulse;
    private TextBox TxtBoxT2_Pulse;
    private Label RangeLblT2_Pulse;
    private Label lblT2_Pulse;
    private TextBox TxtBoxE2_Pulse;
    private Label RangeLblE2_Pulse;
    private Label lblE2_Pulse;
    private Label lblTs_Pulse;
    private Panel panel2;
    private PropertyStepCheckBox ChkBox_Compensation;
    private PropertyStepComboBox CmbBoxRange;
    private Label lblRange;
    private PropertyRangeLabel RangeLblOffset;
    private PropertyRangeLabel RangeLblRange;
    private PropertyStepComboBox CmbBoxOffset;
    private Label lblOffset;
    private PropertyRangeLabel RangeLblDCFilter;
    private PropertyStepComboBox CmbBoxDCFilter;
    private PropertyStepComboBox CmbBoxPolarity;
    private Label lblPolarity;
    private PropertyStepCheckBox ChkBExtPulseMode;
    private Panel panelSensorAdvancedPulse;
    private DataGridView ExtPulseGridView;
    private Button btnPAD2Profile;
    private Chart chart1;
    private ComboBox CmbBoxRangeEx;
    private Label lblRate_PulseExt;
    private ComboBox CmbBox_RatePulseExt;
    private DataGridView dataGridViewTT;
    private DataGridViewTextBoxColumn TTColumnT;
    private DataGridViewComboBoxColumn TTColumnPar;
    private DataGridViewTextBoxColumn TTColumnValue;
    private Button btnOpenPulseTable;
    private Button btnSavePulseTable;
    private Button button2;
    private PropertyRangeLabel RangeLblPulseFilter;
    private PropertyStepComboBox CmbBoxPulseFilter;
    private DataGridViewTextBoxColumn ColumnT;
    private DataGridViewTextBoxColumn ColumnE;
    private DataGridViewCheckBoxColumn ColumnM;
    private Label RangeLblRangeEx;
    private TextBox TxtBoxTs_Pulse;
    private Label RangeLblExTs_Pulse;
    private PropertyStepComboBox CmbBoxPulsePolarity;
    private Label label1;
    private PropertyStepComboBox CmbBoxPulseOffset;
    private Label label2;
    private Label label3;
    private Label label4;
    private PropertyStepComboBox CmbBoxPulseRange;
    private Label label5;
    private PropertyStepTextBox TxtBoxPAD2String;
    private PropertyStepTextBox TxtBoxPAD1String;
    private Label RangeLblT5_Pulse;
    private Label lblFilter;

    /// <summary>
    /// Construction
    /// </summary>
    /// <param name="plugIn"></param>
    public DetectorCombiPage(IEditorPlugIn plugIn, int Channel, string ChannelName)
    {
      m_OwnChannel = Channel;
      m_ChannelName = ChannelName;

      // The lock flags are raised before InitializeComponent because the designer code fires
      // TextChanged, RowsAdded and CellValueChanged while it sets up controls. With the flags up,
      // those handlers neither rebuild the PAD1/PAD2 strings nor process time table cell changes.
      ExtPulseGridLocked = true;  // Do not start refreshing of PotentialTrace !!!
      TTEventsGridLocked = true;  // Global grid refreshing PotentialTrace locking variable.
      PulseTabLocked = true;  // Do not start refreshing of PotentialTrace after clall InitializeComponent() !!!

      InitializeComponent();

      ExtPulseGridLocked = false;  // Set to the unlocaked state after calling InitializeComponent() !!!
      TTEventsGridLocked = false;
      PulseTabLocked = false;
      // Both first-update flags start false, so the first TextChanged of the hidden PAD1 and PAD2
      // text boxes after construction fills the pulse tab and the extended grid once.
      PulseTabFirstUpdate = false;
      ExtPulseGridFirstUpdate = false;

      // Must run after InitializeComponent, which sets the designer symbol paths that are
      // rewritten here for this channel.
      InitializeSymbolPaths(m_OwnChannel, m_ChannelName);

      ChBCellOn.Enabled = true;
      ChkBExtPulseMode.Enabled = true;
      // The DC rate combo stays disabled; ProcessDataRate enables it only for the RAW filter.
      CmbBoxDCRate.Enabled = false;

      // Start time for the one-second guard in ProcessDataRate. panel2_VisibleChanged resets it
      // each time the Output panel becomes visible.
      EnterPanel2Time = DateTime.Now;

      // Init refresh timer
      m_timer = new System.Windows.Forms.Timer();

      m_EditorPlugIn = plugIn;

      // Logs the whole symbol tree under the device symbol, one line per descendant.
      CmLog.LOGUI(string.Format("EnumerateSymbol: '{0}' ------------------------>", m_EditorPlugIn.Symbol.Name));
      EnumerateSymbol(m_EditorPlugIn.Symbol);
      CmLog.LOGUI(string.Format("EnumerateSymbol: ------------------------<"));

      // When InstrumentInfo.DetectorType is absent, the type stays Unknown. Every check below
      // treats Unknown as neither ROXY nor DECADE LITE, so the narrower ranges apply and
      // Pulse mode is not blocked.
      ISymbol symbolDecadeDetectorType = m_EditorPlugIn.Symbol.Child("InstrumentInfo.DetectorType");
      if (symbolDecadeDetectorType != null)
      {
        CmLog.LOGUI(string.Format("symbolDecadeDetectorType: '{0}'", (symbolDecadeDetectorType as IStringProperty).Value));
        m_DecadeDetectorType = CmDecadeConfigInfo.DecadeType((symbolDecadeDetectorType as IStringProperty).Value); // lite or elite/pro
      }
      else 
      {
        CmLog.LOGUI("symbolDecadeDetectorType of InstrumentInfo.DetectorType is null!");
      }

      // Create arrays of pulse tab TextBox objects
      PAD1_TControls = new TextBox[5];
      PAD1_EControls = new TextBox[5];

      // Index i holds t(i+1) and E(i+1). PAD1StringFromTESettings walks both arrays in this order,
      // so the order sets the field order of the PAD1 string.
      PAD1_TControls[0] = TxtBoxT1_Pulse;
      PAD1_TControls[1] = TxtBoxT2_Pulse;
      PAD1_TControls[2] = TxtBoxT3_Pulse;
      PAD1_TControls[3] = TxtBoxT4_Pulse;
      PAD1_TControls[4] = TxtBoxT5_Pulse;

      PAD1_EControls[0] = TxtBoxE1_Pulse;
      PAD1_EControls[1] = TxtBoxE2_Pulse;
      PAD1_EControls[2] = TxtBoxE3_Pulse;
      PAD1_EControls[3] = TxtBoxE4_Pulse;
      PAD1_EControls[4] = TxtBoxE5_Pulse;

      // First build default chart labels and ranges. Call RefreshPotentialTrace() after an item of the extended pulse grid is selected 
      dAbsMinX = 0.0;
      // These defaults only size the chart built in Initialize; RefreshPotentialTrace recomputes
      // them from the trace.
      dAbsMinY = -1;
      dAbsMaxX = 1;
      dAbsMaxY = 1;
      // A factor of 1 leaves the Y limits of SetYValueRange unscaled.
      yScalingFactor = 1;

      PotentialTrace = new List<PointDM>();
      // Two points 0.01 s apart form a flat line at 0 V, so the first chart has a trace to draw
      // before any grid data is loaded.
      PointDM pt = new PointDM(0.0, 0.0, false);
      PotentialTrace.Add(pt);
      pt = new PointDM(0.01, 0.0, false);
      PotentialTrace.Add(pt);

      IntegrationTrace = new List<PointDM>();
    }

    /// <summary>
    /// IInitPage.Initialize
    /// </summary>
    /// <param name="page"></param>
    /// <param name="editMethod"></param>
    public void Initialize(IPage page, IEditMethod editMethod)
    {
      m_Page = page;
      m_EditorComponent = page.Component;
      m_editMethod = editMethod;

      // Set default refresh rates
      CmbBox_RatePulse.SelectedIndex = 0;
      CmbBox_RatePulseExt.SelectedIndex = 0;

      // Locked again because InitializeTimeTableGrid sets a cell value. Without the lock, the time
      // table handler would call SetModified on a method the user has not changed.
      ExtPulseGridLocked = true;  // Do not start refreshing of PotentialTrace !!!
      TTEventsGridLocked = true; 

      InitializeExtPulseGrid();
      InitializeChart();
      InitializeTimeTableGrid();

      ExtPulseGridLocked = false;  // Allow refreshing of PotentialTrace
      TTEventsGridLocked = false;
      
      // Handlers are attached here rather than in the constructor because they use m_editMethod
      // and m_Page, set above.
      m_Page.Component.PageEnterEvent += Component_PageEnterEvent;
      m_Page.Component.PageLeaveEvent += Component_PageLeaveEvent;
      m_Page.Component.PageValidationEvent += Component_PageValidationEvent;
      m_Page.ShowHelp += ShowHelpEvent;

      ChkBox_Compensation.ThreeState = false;

      // Controls of Output|Pulse mode and Output|DC mode are placed on the same location and the tab's OnVisibleChanged is used for switching them.
      CmbBoxRangeEx.Location = CmbBoxRange.Location;  // Switch of the CmbBoxRangeEx place on the place of the CmbBoxRange
      // CmbBoxRangeEx has no symbol path. It is the visible proxy for the range combo of the
      // current cell mode (CmbBoxRange for DC, CmbBoxPulseRange for Pulse), and its selection is
      // written into that combo.
      CmbBoxRange.SendToBack();  // Hide the CmbBoxRange using the tab's OnVisibleChanged, CmbBoxRange.Selectedindex will be used as a source for the CmbBoxRangeEx!!!        

      // Controls of Output|Pulse mode and Output|DC mode are placed on the same location and the tab's OnVisibleChanged is used for switching them.
      CmbBoxPulseFilter.Location = CmbBoxDCFilter.Location; 
      // The pulse and DC filter controls share one position; CmbBoxCellMode_SelectedIndexChanged
      // shows only the pair for the current mode.
      RangeLblPulseFilter.Location = RangeLblDCFilter.Location;

      // Controls of Output|Pulse mode and Output|DC mode are placed on the same location and the tab's OnVisibleChanged is used for switching them.
      CmbBoxPulseOffset.Location = CmbBoxOffset.Location;

      // Controls of Output|Pulse mode and Output|DC mode are placed on the same location and the tab's OnVisibleChanged is used for switching them.
      CmbBoxPulseRange.Location = CmbBoxRange.Location;
      CmbBoxPulsePolarity.Location = CmbBoxPolarity.Location;
      /////////////////////////////////////////////////////////////

      // Elite, other Elite or Pro?
      if (DecadeDetectorType.eRoxy == m_DecadeDetectorType) // Elite, other Elite or Pro?
      {
        // The ROXY range label and the ±4.9 V potential label must be set before the
        // labels below copy PulseELabelString.
        RangeLblRangeEx.Text = "[1 nA...100 mA]";
        PulseELabelString = string.Format("[{0:F2}...{1:F2} V]", -TCellSettings.cdRoxyPotentialLimit, TCellSettings.cdRoxyPotentialLimit);
      }

      // All five potential labels share one range. t1 has its own lower limit of 0.1 s, while the
      // other times start at 0.
      RangeLblE1_Pulse.Text = RangeLblE2_Pulse.Text = RangeLblE3_Pulse.Text = RangeLblE4_Pulse.Text = RangeLblE5_Pulse.Text = PulseELabelString;
      RangeLblT1_Pulse.Text = PulseT1LabelString;
      RangeLblT2_Pulse.Text = 
      RangeLblT3_Pulse.Text = 
      RangeLblT4_Pulse.Text = 
      RangeLblT5_Pulse.Text = PulseTLabelString;

      ////////////////////////////////////////////////////////

      m_timer.Tick += new System.EventHandler(Timer_Tick);
      // Timer_Tick stops the timer on its first tick, so enabling it gives one tick 1000 ms later.
      // It starts disabled.
      m_timer.Interval = 1000;
      m_timer.Enabled = false;
    }

    /// <summary>
    /// Calculates the scale steps and start positions of an axis
    /// </summary>
    /// <param name="AxsBeg"></param>
    /// <param name="AxsEnd"></param>
    /// <param name="Hlp"></param>
    /// <returns></returns>
    private bool CalcAxes(double AxsBeg, double AxsEnd, ref HLP_TYPE Hlp)
    {
      // Fills Hlp for one axis from its start and end. interval is the absolute span and must be
      // non-zero, which RefreshPotentialTrace ensures by widening spans under 1E-09 to 1.
      Hlp.bOrderDraw = false;
      Hlp.min = AxsBeg;
      Hlp.max = AxsEnd;
      Hlp.interv = Math.Abs(AxsEnd - AxsBeg);
      Hlp.DetScl();
      Hlp.Limit = AxsEnd + Hlp.LStep / 10.0;
      Hlp.Add = 0.5;

      // When the values sit far from zero compared with their span, the axis is shifted to centre
      // on zero and the shift is kept in AddShift. Example: min 1000 and max 1000.5 give (1000 +
      // 1000.5) / 0.5 = 4001 > 1000, so the shift is 1000.25, min becomes -0.25 and max 0.25.
      if ((Math.Abs(Hlp.min) + Math.Abs(Hlp.max)) / Hlp.interv > 1000.0)
      {
        Hlp.bConstAdd = true;
        double shift = (Hlp.min + Hlp.max) / 2.0;
        Hlp.max -= shift;
        Hlp.min -= shift;
        Hlp.Limit -= shift;
        Hlp.AddShift = shift;
        Hlp.DetBeg();
      }
      else
      {
        Hlp.AddShift = 0.0;
        Hlp.bConstAdd = false;
        Hlp.DetBeg();
        Hlp.Limit = AxsEnd + Hlp.LStep / 10.0;
        Hlp.Add = 0.5;
      }

      Hlp.CurPos = Hlp.Gbeg;
      Hlp.current = Hlp.Lbeg;
      Hlp.MaxLen = 1;
      // Always returns true; the callers ignore the result.
      return true;
    }

    /// <summary>
    /// Shows help file
    /// </summary>
    private void ShowHelp()
    {
      // Falls back to MthMain.htm when the Main tab shows a cell mode other than DC or Pulse, or
      // when the tab index is unknown.
      string helpPage = "MthMain.htm";

      switch (tabControl1.SelectedIndex)
      {
        case 0: // Main
          {
            switch (CmbBoxCellMode.SelectedIndex)
            {
              case 0: // DC
                {
                  helpPage = "DC.htm";
                  break;
                }

              case 1: // Pulse
                {
                  if (ChkBExtPulseMode.Checked)
                  {
                    helpPage = "Pulse_type_2.htm";
                  }
                  else
                  {
                    helpPage = "Pulse.htm";
                  }
                  break;
                }
            }
            break;
          }

        case 1: // Output
          {
            helpPage = "MthOutput.htm";
            break;
          }

        case 2: // Time Table
          {
            helpPage = "MthTime_Table.htm";
            break;
          }
      }

      Help.ShowHelp(this, CmHelp.GetUIHelpPath(GetDriverPath()), helpPage);
    }

    /// <summary>
    /// Returns current Driver path
    /// </summary>
    /// <returns></returns>
    public string GetDriverPath()
    {
      // Full path of the assembly containing this page, not of the host executable.
      Assembly assembly = Assembly.GetExecutingAssembly();
      return assembly.Location;
    }

    /// <summary>
    /// Handler for HelpRequest event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="hlpevent"></param>
    private void DetectorCombiPage_HelpRequested(object sender, HelpEventArgs hlpevent)
    {
      ShowHelp();
    }

    /// <summary>
    /// Handler for HelpRequest event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DetectorCombiPage_HelpButtonClicked(object sender, CancelEventArgs e)
    {
      // The form's help button always opens Method1.htm, whichever tab is selected; F1 goes
      // through ShowHelp instead.
      string helpPage = "Method1.htm";
      Help.ShowHelp(this, CmHelp.GetUIHelpPath(GetDriverPath()), helpPage);
    }

    /// <summary>
    /// Shows all the control's Symbol names and Symbol paths in the message log
    /// </summary>
    /// <param name="deviceSymbol"></param>
    public static void EnumerateSymbol(ISymbol deviceSymbol)
    {
      string Line;
      // Depth-first: each symbol is logged before its children, so the log reads as the tree in
      // order.
      foreach (ISymbol symbol in deviceSymbol.Children)
      {
        Line = string.Format("{0}: '{1}'",symbol.Name,symbol.Path);
        CmLog.LOGUI(Line);
        // Always true, so the walk covers every descendant.
        bool fRecursive = true; 
        if (fRecursive)
        {
          EnumerateSymbol(symbol);
        }
      }
    }

    /// <summary>
    /// Click on the 'Add' button in the TimeTable tab - currently is not used.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnAdd_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Click on the 'Insert' button in the TimeTable tab - currently is not used.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnInsert_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Click on the 'Remove' button in the TimeTable tab - currently is not used.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnRemove_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    ///Click on the 'Sort' button in the TimeTable tab- currently is not used.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnSort_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Changing 'Cell mode' selection - here the 'Filter' and 'Range' controls are filled and their active ranges are refreshed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CmbBoxCellMode_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Index 0 is DC and 1 is Pulse, as in ShowHelp and the validation.
      int cellMode = CmbBoxCellMode.SelectedIndex;

      if (0 == cellMode)
      {
        ChkBExtPulseMode.Visible = false;
        panelSensorAdvancedPulse.Visible = false;
        panelSensorPulse.Visible = false;
        panelSensorDC.Visible = true;
        
        // Filter
        CmbBoxPulseFilter.Visible = false;
        CmbBoxDCFilter.Visible = true;
        RangeLblPulseFilter.Visible = false;
        RangeLblDCFilter.Visible = true;
        
        // Range
        if (DecadeDetectorType.eRoxy != m_DecadeDetectorType)
          RangeLblRangeEx.Text = "[10 pA...200 µA]";
        else
          RangeLblRangeEx.Text = "[1 nA...100 mA]";

        // Switching controls of Output | PulseMode to the controls of DCMode
        CmbBoxPulseOffset.Visible = false;
        CmbBoxPulseRange.Visible = false;
        CmbBoxPulsePolarity.Visible = false;

        CmbBoxOffset.Visible = true;
        CmbBoxRange.Visible = true;
        CmbBoxPolarity.Visible = true;
      }
      else
      {
        // m_editMethod is null until Initialize runs, so a mode change before then skips the
        // DECADE LITE check.
        if (null != m_editMethod) // This can happen at start of the Message Log, but not during the user is working with GUI
        {
          // In constant edit mode a DECADE LITE detector cannot select Pulse. Resetting to index 0
          // raises this handler again, and that run takes the DC branch and does the layout and
          // range refresh, so this call returns early.
          if ((m_editMethod.Mode == EditMode.Constant) && (DecadeDetectorType.eLite == m_DecadeDetectorType))
          {
            CmError.ShowError("Invalid cell mode [Pulse]. Only the DC mode is supported for DECADE LITE");
            CmbBoxCellMode.SelectedIndex = 0;
            return;
          }
        }

        ChkBExtPulseMode.Visible = true;
        // Which pulse panel is shown still follows the extended-mode checkbox.
        panelSensorAdvancedPulse.Visible = ChkBExtPulseMode.Checked;
        panelSensorPulse.Visible = !ChkBExtPulseMode.Checked;
        panelSensorDC.Visible = false;

        // Filter
        CmbBoxPulseFilter.Visible = true;
        CmbBoxDCFilter.Visible = false;
        RangeLblPulseFilter.Visible = true;
        RangeLblDCFilter.Visible = false;

        // Range
        if (DecadeDetectorType.eRoxy != m_DecadeDetectorType)
          RangeLblRangeEx.Text = "[10 nA...200 µA]";
        else
          RangeLblRangeEx.Text = "[1 µA...100 mA]";

        // Switching controls of Output | PulseMode to the controls of DCMode
        CmbBoxPulseOffset.Visible = true;
        CmbBoxPulseRange.Visible = true;
        CmbBoxPulsePolarity.Visible = true;

        CmbBoxOffset.Visible = false;
        CmbBoxRange.Visible = false;
        CmbBoxPolarity.Visible = false;
      }

      // Refresh the items ot the 'Range' combo, make previous selection if there is a valid
      RefreshRangeCmbEx();

      // RefreshRangeCmbEx must run first, because SetCurrentRangeToCmbEx maps the CmbBoxRange or
      // CmbBoxPulseRange index into the list just built. SetDefaultRange then runs without the
      // Locked guard, so the default range it picks is written back to the range combo for the
      // current mode and replaces the restored selection.
      SetCurrentRangeToCmbEx();

      // Set default range
      SetDefaultRange(cellMode);
    }

    /// <summary>
    /// Internal usage (FillPulseTabFromData())
    /// </summary>
    private void FillPulseTabFromData()
    {
      // Loads the ten t/E boxes and ts from the PAD1 string. An empty or unparsable string loads
      // fixed defaults instead: all t 0.10 s, ts 20 ms, E 0.10/0.50/-0.30/0.50/-0.30 V.
      string PAD1String = TxtBoxPAD1String.Text;

      TPulseSettings Pad1 = new TPulseSettings();
      
      String s = "";
      String v = "";
      if (string.Empty == PAD1String || false == Pad1.PAD1FromString(PAD1String))
      {
        s = string.Format("{0:F2}", 0.1);

        // Each assignment raises TextChanged, which rebuilds and stores the PAD1 string unless
        // PulseTabLocked is set. While some boxes still hold unparsable text, the rebuilt string
        // is empty and the stored one is kept.
        TxtBoxT1_Pulse.Text = TxtBoxT2_Pulse.Text = TxtBoxT3_Pulse.Text = TxtBoxT4_Pulse.Text = TxtBoxT5_Pulse.Text = s;
        TxtBoxTs_Pulse.Text = "20";

        v = string.Format("{0:F2}", 0.1);
        TxtBoxE1_Pulse.Text = v;
        v = string.Format("{0:F2}", 0.5);
        TxtBoxE2_Pulse.Text = v;
        v = string.Format("{0:F2}", -0.3);
        TxtBoxE3_Pulse.Text = v;
        v = string.Format("{0:F2}", 0.5);
        TxtBoxE4_Pulse.Text = v;
        v = string.Format("{0:F2}", -0.3);
        TxtBoxE5_Pulse.Text = v;

        return;
      }
      s = string.Format("{0:F2}", Pad1.m_dT1Sec);
      TxtBoxT1_Pulse.Text = s;
      s = string.Format("{0:F2}", Pad1.m_dT2Sec);
      TxtBoxT2_Pulse.Text = s;
      s = string.Format("{0:F2}", Pad1.m_dT3Sec);
      TxtBoxT3_Pulse.Text = s;
      s = string.Format("{0:F2}", Pad1.m_dT4Sec);
      TxtBoxT4_Pulse.Text = s;
      s = string.Format("{0:F2}", Pad1.m_dT5Sec);
      TxtBoxT5_Pulse.Text = s;
      // ts is written without decimals, since PAD1StringFromTESettings parses it as an integer.
      s = string.Format("{0}", Pad1.m_iTsmSec);
      TxtBoxTs_Pulse.Text = s;

      v = string.Format("{0:F2}", Pad1.m_dE1);
      TxtBoxE1_Pulse.Text = v;
      v = string.Format("{0:F2}", Pad1.m_dE2);
      TxtBoxE2_Pulse.Text = v;
      v = string.Format("{0:F2}", Pad1.m_dE3);
      TxtBoxE3_Pulse.Text = v;
      v = string.Format("{0:F2}", Pad1.m_dE4);
      TxtBoxE4_Pulse.Text = v;
      v = string.Format("{0:F2}", Pad1.m_dE5);
      TxtBoxE5_Pulse.Text = v;
    }

    /// <summary>
    /// Changing PulseMode/ExtendedPulseMode - simultaneous switching controls of Cell|PulseMode and Cell|ExtPulseMode tabs
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ChkBExtPulseMode_CheckedChanged(object sender, EventArgs e)
    {
      // The two pulse panels are always shown exclusively of each other.
      panelSensorAdvancedPulse.Visible = ChkBExtPulseMode.Checked;
      panelSensorPulse.Visible = !ChkBExtPulseMode.Checked;
    }

    /// <summary>
    /// Handler for the ShowHelp event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ShowHelpEvent(object sender, HandledEventArgs e)
    {
      ShowHelp();
      e.Handled = true;
    }

    /// <summary>
    /// Refresh controls reatings when the page ia opened
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Component_PageEnterEvent(object sender, PageEnterArgs e)
    {
      // In constant edit mode the cell is always switched on when the page opens.
      if (m_editMethod.Mode == EditMode.Constant) ChBCellOn.Checked = true;

      // The pulse tab and the extended grid are refilled from their PAD strings first, then the
      // time table from the method's time steps.
      FillPulseTabFromData();
      FillExtPulseGridFromData();
      FillTimeTableGridFromData();

      ParentForm.HelpButtonClicked += DetectorCombiPage_HelpButtonClicked;
    }

    /// <summary>
    /// Store the control's data to the method when the page is closed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Component_PageLeaveEvent(object sender, PageLeaveArgs e)
    {
      // Writes the grids back into the PAD2 string and the method's time steps. The pulse tab
      // needs no step here, because every edit already updated the PAD1 string.
      StoreExtPulseDataFromGrid();  
      StoreTimeTableDataFromGrid();

      ParentForm.HelpButtonClicked -= DetectorCombiPage_HelpButtonClicked;
    }

    /// <summary>
    /// Data validation at closing EMP with saving the method
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Component_PageValidationEvent(object sender, PageValidationArgs e)
    {
      String s = "";
      
      // Checks run in this order and stop at the first failure: LITE/Pulse, PAD1 settings and ts,
      // the extended grid, then the time table, which is checked in every mode.
      int cellMode = CmbBoxCellMode.SelectedIndex;

      if (1 == cellMode && DecadeDetectorType.eLite == m_DecadeDetectorType)
      {
        s = "Invalid cell mode [Pulse]. Only the DC mode is supported for DECADE LITE";
        e.Fail(s);
        return;
      }

      // Pulse?
      if (1 == cellMode && !ChkBExtPulseMode.Checked)
      {
        // Pulse PAD1
        String CmdString = PAD1StringFromTESettings();

        // The PAD1 string is rebuilt from the boxes rather than taken from TxtBoxPAD1String, so
        // unsaved edits are checked too. An empty string from unparsable boxes is passed to
        // IsValid as it is.
        TPulseSettings Pref = new TPulseSettings();
        Pref.PAD1FromString(CmdString);

        if (false == Pref.IsValid(m_DecadeDetectorType, ref s))
        {
          e.Fail(s);
          return;
        }

        // t_s sampling value check
        double dts = 0.0;
        if (false == double.TryParse(TxtBoxTs_Pulse.Text, out dts))
        {
          s = "Invalid ts [ms] value. Please enter the valid value for ts [ms].";
          e.Fail(s);
          return;
        }

        double t1Sec = 0.0;
        if (false == double.TryParse(TxtBoxT1_Pulse.Text, out t1Sec))
        {
          s = "Invalid t1 value. Please enter the valid value for t1.";
          e.Fail(s);
          return;
        }

        // Max value of sampling time = t1 * 1000 - 60
        int TsMax = (int)(t1Sec * 1000.0 + 0.5) - TPulseSettings.ciTsMarginmSec;

        // TsMax is t1 in ms minus 60. t1 = 0.10 s gives 40 ms, so ts may be 20 or 40; t1 = 0.50 s
        // gives 440 ms.
        if (dts > TsMax)
        {
          s = string.Format("Invalid ts value. Please enter the value for ts between 20 and {0} ms.", TsMax);
          e.Fail(s);
          return;
        }

        // ts must be a whole multiple of 20 ms.
        if (dts % TPulseSettings.ciTsStepmSec != 0.0)
        {
          s = string.Format("Invalid ts value. Please enter the value for ts between 20 and {0} ms with the step of 20 ms.", TsMax);
          e.Fail(s);
          return;
        }

      }

      // Pulse Ext Mode
      if (1 == cellMode && ChkBExtPulseMode.Checked)
      {
        if (false == ValidateExtPulseGrid(ref s))
        {
          e.Fail(s);
          return;
        }
      }

      if (false == ValidateTimeTableGrid(ref s))
      {
        e.Fail(s);
        return;
      }
    }

    /// <summary>
    /// Not used
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ExtPulseGridView_VisibleChanged(object sender, EventArgs e)
    {
    }



    /* 
     * Methods to work with range combo box
     */


    /// <summary>
    /// Build up the items of the 'Range' combo according to the Decade Type, Cell Mode and Output selection
    /// </summary>
    private void RefreshRangeCmbEx()
    {
      // Rebuilds the range list from scratch. ROXY uses its own DC and pulse tables;
      // the other types share m_dOutputRanges_uA and m_dPulseOutputRanges_uA. An exception stops
      // the fill and leaves a partial list.
      try
      {
        string Item = "";

        CmbBoxRangeEx.Items.Clear();

        int cellMode = CmbBoxCellMode.SelectedIndex;

        // Selection of the range according to the Cell Mode and Output Mode and detector type
        if (DecadeDetectorType.eRoxy == m_DecadeDetectorType) // Elite, other Elite or Pro?
        {
          if (0 == cellMode)
          {
            // ROXY DC+Pulse
            for (int i = 0; i < TOutputSettings.m_dRoxyOutputRanges_uA.Length; i++)
            {
              // The item text comes from GetRangeValue with the same index, so the combo index
              // equals the table index.
              Item = TOutputSettings.GetRangeValue(m_DecadeDetectorType, cellMode, i);
              CmbBoxRangeEx.Items.Add(Item);
            }
          }
          else
          {
            // ROXY DC+Pulse
            for (int i = 0; i < TOutputSettings.m_dRoxyPulseOutputRanges_uA.Length; i++)
            {
              Item = TOutputSettings.GetRangeValue(m_DecadeDetectorType, cellMode, i);
              CmbBoxRangeEx.Items.Add(Item);
            }
          }
        }
        else
        {
          // Lite, Pro - The same sets of ranges for the DC+Pulse modes
          
          if (0 == cellMode)
          {
            for (int i = 0; i < TOutputSettings.m_dOutputRanges_uA.Length; i++)
            {
              Item = TOutputSettings.GetRangeValue(m_DecadeDetectorType, cellMode, i);
              CmbBoxRangeEx.Items.Add(Item);
            }
          }
          else
          {
            for (int i = 0; i < TOutputSettings.m_dPulseOutputRanges_uA.Length; i++)
            {
              Item = TOutputSettings.GetRangeValue(m_DecadeDetectorType, cellMode, i);
              CmbBoxRangeEx.Items.Add(Item);
            }
          }
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Set current selection to the 'Cell|DC mode|Range' combobox
    /// </summary>
    private void SetCurrentRangeToCmbEx()
    {
      // Locked stops CmbBoxRangeEx_SelectedIndexChanged from writing the index straight back to
      // the combo it was read from.
      Locked = true;

      try
      {
        int cellMode = CmbBoxCellMode.SelectedIndex;
        // The CmbBoxRange/CmbBoxPulseRange index counts positions in the full list. For
        // non-ROXY pulse mode, the proxy list starts DcPulseOutputRangesOffset entries
        // later.
        int RangeInd = (0 == cellMode) ? CmbBoxRange.SelectedIndex : CmbBoxPulseRange.SelectedIndex;

        if (DecadeDetectorType.eRoxy != m_DecadeDetectorType)
        {
          int NumItems = CmbBoxRangeEx.Items.Count;
          // Pulse mode is recognised by list length. This works only while the non-ROXY
          // DC list has at least 20 entries and the pulse list has fewer.
          if (NumItems < 20) // pulse mode
          {
            // Example: with an offset of k, range index k + 2 selects proxy item 2.
            RangeInd -= TOutputSettings.DcPulseOutputRangesOffset;
          }
        }

        // A range index below the offset, or no selection (-1), falls back to the first item.
        if (RangeInd < 0) RangeInd = 0;

        CmbBoxRangeEx.SelectedIndex = RangeInd;
      }
      catch (Exception)
      {
      }

      // Reset even after an exception, since the catch swallows it.
      Locked = false;
    }

    /// <summary>
    /// Selection changing in the 'Cell|DC Mode|Output|Range' combobox
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CmbBoxRangeEx_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Skips changes made by SetCurrentRangeToCmbEx.
      if (Locked) return;

      Locked = true;

      try
      {
        int cellMode = CmbBoxCellMode.SelectedIndex;
        int IndexRangeEx = CmbBoxRangeEx.SelectedIndex;

        if (DecadeDetectorType.eRoxy != m_DecadeDetectorType)
        {
          int NumItems = CmbBoxRangeEx.Items.Count;
          if (NumItems < 20) // pulse mode
          {
            // This is the inverse of the mapping in SetCurrentRangeToCmbEx: proxy item 2 becomes
            // range index k + 2.
            IndexRangeEx += TOutputSettings.DcPulseOutputRangesOffset;
          }
        }

        // Assign current selection to index storing variable only.
        if (0 == cellMode)
          CmbBoxRange.SelectedIndex = IndexRangeEx;
        else
          CmbBoxPulseRange.SelectedIndex = IndexRangeEx;
      }
      catch (Exception)
      {
      }

      // Writing the range combo raises CmbBoxRange_SelectedIndexChanged, which maps the same index
      // back and clears Locked early. The flag is cleared here again either way.
      Locked = false;
    }

    /// <summary>
    /// Changing the selected index in the 'Cell|DC mode|Output|Range' combobox
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CmbBoxRange_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Any change of CmbBoxRange or CmbBoxPulseRange, whether from the method or from the proxy,
      // refreshes the proxy selection.
      SetCurrentRangeToCmbEx();
    }

    /// <summary>
    /// Set default range
    /// </summary>
    /// <param name="CellModeInd"></param>
    private void SetDefaultRange(int CellModeInd)
    {
      // SetDefaultRange is not wrapped in Locked, so the default also reaches CmbBoxRange or
      // CmbBoxPulseRange through CmbBoxRangeEx_SelectedIndexChanged. An index beyond the list
      // throws and is swallowed, which leaves the selection unchanged.
      try
      {
        // ROXY DC+Pulse
        if (DecadeDetectorType.eRoxy == m_DecadeDetectorType)
        {
          if (0 == CellModeInd)
          {
            CmbBoxRangeEx.SelectedIndex = TOutputSettings.RoxyOutputRangeDefInd; // ROXY DC+Pulse
          }
          else
          {
            CmbBoxRangeEx.SelectedIndex = TOutputSettings.RoxyPulseOutputRangeDefInd; // ROXY DC+Pulse
          }
        }
        else
        {
          if (0 == CellModeInd)
          {
            CmbBoxRangeEx.SelectedIndex = TOutputSettings.DcOutputRangeDefInd; // Pro, Lite
          }
          else
          {
            CmbBoxRangeEx.SelectedIndex = TOutputSettings.PulseOutputRangeDefInd; // Pro, Lite
          }
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Calculates the 'Rate' according to the 'Data Rate' value in the Cell|DC mode oн the base of its selectedIndex
    /// </summary>
    private void ProcessDataRate()
    {
      // Only DC mode derives a rate, from the DC filter selection. OFF fixes 10. RAW sets 100 and
      // lets the user edit it. Any other entry takes DcDataRatesHz at the filter's index, so that
      // table must follow the filter list order.
      try
      {
        string RowDCRate = "";

        int cellMode = CmbBoxCellMode.SelectedIndex;

        // Only in the 'Cell|DC mode' case
        if (0 == cellMode)
        {
          string FilterStr = CmbBoxDCFilter.Text;
          int FilterInd = CmbBoxDCFilter.SelectedIndex;

          bool FilterOn = ("OFF" != FilterStr); // OFF, ON
          if (false == FilterOn) // OFF, ON
          {
            CmbBoxDCRate.Text = "10";
            CmbBoxDCRate.Enabled = false;
          }
          else
          {
            if ("RAW" == FilterStr)  // RAW
            {
              // RAW changes within one second after the Output panel became visible are ignored,
              // leaving the rate combo as it was.
              if ((DateTime.Now - EnterPanel2Time).TotalMilliseconds > 1000)
              {
                CmbBoxDCRate.Text = "100";
                CmbBoxDCRate.Enabled = true;
              }
            }
            else
            {
              // An index past the end of the table throws and is swallowed, leaving the rate
              // unchanged.
              int Rate = TOutputSettings.DcDataRatesHz[FilterInd];
              RowDCRate = Rate.ToString();
              CmbBoxDCRate.Text = RowDCRate;
              CmbBoxDCRate.Enabled = false;
            }
          }
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Refreshes the 'Rate' value when the user changes the 'Filter'
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CmbBoxFilter_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Only changes made while the combo has focus count; programmatic changes leave the rate
      // alone. Both filter combos use this handler, but ProcessDataRate acts in DC mode only.
      if ((sender as ComboBox).Focused)  // To refresh data rate if 'Filter' value changed by user with a key board
      {
        ProcessDataRate();
      }
    }

    /// <summary>
    /// Common handler when the user leaves an edit control in the 'Cell|Pulse mode'
    /// </summary>
    private void TxtBoxT_Pulse_Leave()
    {
    }

    /// <summary>
    /// Handler when the user leaves the currently selected edit control in the 'Cell|Pulse mode'
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtBoxT1_Pulse_Leave(object sender, EventArgs e)
    {
      TxtBoxT_Pulse_Leave();
    }

    /// <summary>
    /// Handler when the user leaves the currently selected edit control in the 'Cell|Pulse mode'
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtBoxT2_Pulse_Leave(object sender, EventArgs e)
    {
      TxtBoxT_Pulse_Leave();
    }

    /// <summary>
    /// Handler when the user leaves the currently selected edit control in the 'Cell|Pulse mode'
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtBoxT3_Pulse_Leave(object sender, EventArgs e)
    {
      TxtBoxT_Pulse_Leave();
    }

    /// <summary>
    /// Handler when the user leaves the currently selected edit control in the 'Cell|Pulse mode'
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtBoxT4_Pulse_Leave(object sender, EventArgs e)
    {
      TxtBoxT_Pulse_Leave();
    }

    /// <summary>
    /// Handler when the user leaves the currently selected edit control in the 'Cell|Pulse mode'
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtBoxT5_Pulse_Leave(object sender, EventArgs e)
    {
      TxtBoxT_Pulse_Leave();
    }

    /// <summary>
    /// Handler for the OnEnter event - allow the panel to switch the checkbox value between checked and unchecked
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void panel2_Enter(object sender, EventArgs e)
    {
      // PropertyStepCheckBox can be three-state; once the user enters the panel, the checkboxes
      // only toggle between checked and unchecked.
      ChkBExtPulseMode.ThreeState = false;
      ChkBox_Compensation.ThreeState = false;
    }

    /// <summary>
    /// Handler for the OnEnter event - allow the panel to switch the checkbox value between checked and unchecked
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void panel1_Enter(object sender, EventArgs e)
    {
      ChBCellOn.ThreeState = false;
      ChkBExtPulseMode.ThreeState = false;
    }

    /// <summary>
    /// Stops the update timer
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Timer_Tick(object sender, EventArgs e)
    {
      m_timer.Stop();
    }

    /// <summary>
    /// Not used
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void panel1_VisibleChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Prevents the refreshing data rate on the data page if the change filter occured in 1 sec. after the output panel is shown first time 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void panel2_VisibleChanged(object sender, EventArgs e)
    {
      // Only showing the panel restarts the guard; hiding it leaves the old time.
      if (panel2.Visible)
      {
        EnterPanel2Time = DateTime.Now;
      }
    }

    /// <summary>
    /// Calculates max allowed value for the sampling time 't_s'. It depends on t1: t_s = t_1 - 60 /ms/
    /// </summary>
    private void RefreshTsMaxLimit()
    {
      // Updates only the ts range label; validation recomputes the same limit independently.
      double dBindValue = 0.0;
      if (double.TryParse(TxtBoxT1_Pulse.Text, out dBindValue))
      {
        // Below 0.1 s, or when t1 does not parse, the label keeps its previous text.
        if (dBindValue < TPulseSettings.cdT1MinSec) // Min limit for t1 is 100 ms
          return;
        // Max value of sampling time = t1 * 1000 - 60
        int TsMax = (int)(dBindValue * 1000.0 + 0.5) - TPulseSettings.ciTsMarginmSec;

        // For example, t1 = 0.25 s gives [20...190 ms].
        RangeLblExTs_Pulse.Text = "[20..." + TsMax.ToString() + " ms]";
      }
    }

    /// <summary>
    /// Builds the PAD1 string: a fixed leading '11' field, then t in ms and E in mV for each of the
    /// five steps, then ts in ms, each field closed by '!'. The defaults give
    /// 11!100!100!100!500!100!-300!100!500!100!-300!20!. Returns an empty string if any box fails
    /// to parse.
    /// </summary>
    private string PAD1StringFromTESettings()
    {
      String Res = "11!";
      double E, t;

      // Parsing uses the current culture, so the decimal separator follows the user's locale.
      for (int i = 0; i < 5; i++)
      {
        //t sec value
        if (false == double.TryParse(PAD1_TControls[i].Text, out t))
          return string.Empty; // error
        //E V value
        if (false == double.TryParse(PAD1_EControls[i].Text, out E))
          return string.Empty; // error
        //Add to the result string t in ms and E in mV values
        Res = Res + (CmMisc.RoundValue(t * 1000.0)).ToString() + "!" + CmMisc.RoundValue(E * 1000.0).ToString() + "!";
      }

      int Tss;

      // ts must be an integer: '20' is accepted, but '20.0' makes the whole result empty.
      if (false == int.TryParse(TxtBoxTs_Pulse.Text, out Tss))
      {
        return string.Empty; // error
      }

      Res = Res + (Tss).ToString() + "!";
      return Res;
    }

    /// <summary>
    /// Shared by all t, E and ts boxes. An empty result leaves the stored PAD1 string as it was, so
    /// half-typed input never reaches the method.
    /// </summary>
    private void TxtBoxPulse_TextChanged()
    {
      if (PulseTabLocked) return;

      String PAD1String = PAD1StringFromTESettings();
      if (string.Empty != PAD1String)
      {
        TxtBoxPAD1String.Text = PAD1String;
      }
    }

    /// <summary>
    /// Handler for editing E1 value
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtBoxE1_Pulse_TextChanged(object sender, EventArgs e)
    {
      TxtBoxPulse_TextChanged();
    }

    /// <summary>
    /// Handler for editing E2 value
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtBoxE2_Pulse_TextChanged(object sender, EventArgs e)
    {
      TxtBoxPulse_TextChanged();
    }

    /// <summary>
    /// Handler for editing E3 value
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtBoxE3_Pulse_TextChanged(object sender, EventArgs e)
    {
      TxtBoxPulse_TextChanged();
    }

    /// <summary>
    /// Handler for editing E4 value
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtBoxE4_Pulse_TextChanged(object sender, EventArgs e)
    {
      TxtBoxPulse_TextChanged();
    }

    /// <summary>
    /// Handler for editing E5 value
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtBoxE5_Pulse_TextChanged(object sender, EventArgs e)
    {
      TxtBoxPulse_TextChanged();
    }

    /// <summary>
    /// Handler for editing t1 value
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtBoxT1_Pulse_TextChanged(object sender, EventArgs e)
    {
      // t1 also sets the upper limit for ts, so its label is refreshed before the PAD1 string.
      RefreshTsMaxLimit();
      TxtBoxPulse_TextChanged();
    }

    /// <summary>
    /// Handler for editing t2 value
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtBoxT2_Pulse_TextChanged(object sender, EventArgs e)
    {
      TxtBoxPulse_TextChanged();
    }

    /// <summary>
    /// Handler for editing t3 value
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtBoxT3_Pulse_TextChanged(object sender, EventArgs e)
    {
      TxtBoxPulse_TextChanged();
    }

    /// <summary>
    /// Handler for editing t4 value
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtBoxT4_Pulse_TextChanged(object sender, EventArgs e)
    {
      TxtBoxPulse_TextChanged();
    }

    /// <summary>
    /// Handler for editing t5 value
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtBoxT5_Pulse_TextChanged(object sender, EventArgs e)
    {
      TxtBoxPulse_TextChanged();
    }

    /// <summary>
    /// Handler for editing ts value
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtBoxTs_Pulse_TextChanged(object sender, EventArgs e)
    {
      TxtBoxPulse_TextChanged();
    }

    /// <summary>
    /// PAD1 changed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtBoxPAD1String_TextChanged(object sender, EventArgs e)
    {
      // After switching to the CellMode panel we should fill TimeEventsGrid from the design-time data if they are visible first time.
      // After initializing form controls fire the OnEnter event for the CellMode panel to refresh the data
      if (!PulseTabFirstUpdate)
      {
        // The flag is set before the fill because filling the boxes writes TxtBoxPAD1String again,
        // which would otherwise re-enter here. Later PAD1 changes are never copied back into the
        // boxes.
        PulseTabFirstUpdate = true; // One-time flag only !!!!!!!!!!!
        FillPulseTabFromData(); // Refresh PotentialTrace, graph - should be called by EMP after its preparation for displaying
      }
    }

    /// <summary>
    /// Shows help for the extended pulse chart
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="hlpevent"></param>
    private void chart1_HelpRequested(object sender, HelpEventArgs hlpevent)
    {
      String helpPage = "Pulse_type_2.htm";
      Help.ShowHelp(this, CmHelp.GetUIHelpPath(GetDriverPath()), helpPage);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the page controls
    /// </summary>
    private void InitializeComponent()
    {
      ChartArea chartArea1 = new ChartArea();
      Series series1 = new Series();
      tabControl1 = new TabControl();
      tabPageMain = new TabPage();
      panel1 = new Panel();
      btnPAD2Profile = new Button();
      ChkBExtPulseMode = new PropertyStepCheckBox();
      grBoxSensor = new GroupBox();
      panelSensorAdvancedPulse = new Panel();
      TxtBoxPAD2String = new PropertyStepTextBox();
      button2 = new Button();
      btnSavePulseTable = new Button();
      btnOpenPulseTable = new Button();
      CmbBox_RatePulseExt = new ComboBox();
      lblRate_PulseExt = new Label();
      chart1 = new Chart();
      ExtPulseGridView = new DataGridView();
      ColumnT = new DataGridViewTextBoxColumn();
      ColumnE = new DataGridViewTextBoxColumn();
      ColumnM = new DataGridViewCheckBoxColumn();
      panelSensorPulse = new Panel();
      TxtBoxPAD1String = new PropertyStepTextBox();
      RangeLblExTs_Pulse = new Label();
      lblTs_Pulse = new Label();
      TxtBoxTs_Pulse = new TextBox();
      TxtBoxT5_Pulse = new TextBox();
      RangeLblT5_Pulse = new Label();
      lblT5_Pulse = new Label();
      TxtBoxE5_Pulse = new TextBox();
      RangeLblE5_Pulse = new Label();
      lblE5_Pulse = new Label();
      TxtBoxT4_Pulse = new TextBox();
      RangeLblT4_Pulse = new Label();
      lblT4_Pulse = new Label();
      TxtBoxE4_Pulse = new TextBox();
      RangeLblE4_Pulse = new Label();
      lblE4_Pulse = new Label();
      TxtBoxT3_Pulse = new TextBox();
      RangeLblT3_Pulse = new Label();
      lblT3_Pulse = new Label();
      TxtBoxE3_Pulse = new TextBox();
      RangeLblE3_Pulse = new Label();
      lblE3_Pulse = new Label();
      TxtBoxT2_Pulse = new TextBox();
      RangeLblT2_Pulse = new Label();
      lblT2_Pulse = new Label();
      TxtBoxE2_Pulse = new TextBox();
      RangeLblE2_Pulse = new Label();
      lblE2_Pulse = new Label();
      TxtBoxT1_Pulse = new TextBox();
      RangeLblT1_Pulse = new Label();
      lblT1_Pulse = new Label();
      CmbBox_RatePulse = new ComboBox();
      TxtBoxE1_Pulse = new TextBox();
      RangeLblE1_Pulse = new Label();
      lblE1_Pulse = new Label();
      lblRate_Pulse = new Label();
      panelSensorDC = new Panel();
      TxtBoxECell = new PropertyStepTextBox();
      RangeLblECell = new PropertyRangeLabel();
      RangeLblDCRate = new PropertyRangeLabel();
      CmbBoxDCRate = new PropertyStepComboBox();
      lblECell = new Label();
      lblRate = new Label();
      CmbBoxCellMode = new PropertyStepComboBox();
      lblMode = new Label();
      ChBCellOn = new PropertyStepCheckBox();
      tabPageOutput = new TabPage();
      panel2 = new Panel();
      label3 = new Label();
      label4 = new Label();
      label5 = new Label();
      label2 = new Label();
      label1 = new Label();
      CmbBoxPulseOffset = new PropertyStepComboBox();
      RangeLblRangeEx = new Label();
      CmbBoxRangeEx = new ComboBox();
      RangeLblPulseFilter = new PropertyRangeLabel();
      RangeLblDCFilter = new PropertyRangeLabel();
      RangeLblOffset = new PropertyRangeLabel();
      RangeLblRange = new PropertyRangeLabel();
      CmbBoxPulseFilter = new PropertyStepComboBox();
      CmbBoxDCFilter = new PropertyStepComboBox();
      CmbBoxOffset = new PropertyStepComboBox();
      lblFilter = new Label();
      lblOffset = new Label();
      CmbBoxPulsePolarity = new PropertyStepComboBox();
      CmbBoxPolarity = new PropertyStepComboBox();
      lblPolarity = new Label();
      CmbBoxPulseRange = new PropertyStepComboBox();
      CmbBoxRange = new PropertyStepComboBox();
      lblRange = new Label();
      ChkBox_Compensation = new PropertyStepCheckBox();
      tabPageTTable = new TabPage();
      dataGridViewTT = new DataGridView();
      TTColumnT = new DataGridViewTextBoxColumn();
      TTColumnPar = new DataGridViewComboBoxColumn();
      TTColumnValue = new DataGridViewTextBoxColumn();
      tabControl1.SuspendLayout();
      tabPageMain.SuspendLayout();
      panel1.SuspendLayout();
      grBoxSensor.SuspendLayout();
      panelSensorAdvancedPulse.SuspendLayout();
      ((ISupportInitialize)chart1).BeginInit();
      ((ISupportInitialize)ExtPulseGridView).BeginInit();
      panelSensorPulse.SuspendLayout();
      panelSensorDC.SuspendLayout();
      tabPageOutput.SuspendLayout();
      panel2.SuspendLayout();
      tabPageTTable.SuspendLayout();
      ((ISupportInitialize)dataGridViewTT).BeginInit();
      SuspendLayout();
      // 
      // tabControl1
      // 
      tabControl1.Controls.Add(tabPageMain);
      tabControl1.Controls.Add(tabPageOutput);
      tabControl1.Controls.Add(tabPageTTable);
      tabControl1.Dock = DockStyle.Fill;
      tabControl1.Location = new Point(0, 0);
      tabControl1.Name = "tabControl1";
      tabControl1.SelectedIndex = 0;
      tabControl1.Size = new Size(864, 519);
      tabControl1.TabIndex = 0;
      // 
      // tabPageMain
      // 
      tabPageMain.Controls.Add(panel1);
      tabPageMain.Location = new Point(4, 22);
      tabPageMain.Name = "tabPageMain";
      tabPageMain.Padding = new Padding(3);
      tabPageMain.Size = new Size(856, 493);
      tabPageMain.TabIndex = 0;
      tabPageMain.Text = "Main";
      tabPageMain.UseVisualStyleBackColor = true;
      // 
      // panel1
      // 
      panel1.BackColor = SystemColors.ButtonFace;
      panel1.Controls.Add(btnPAD2Profile);
      panel1.Controls.Add(ChkBExtPulseMode);
      panel1.Controls.Add(grBoxSensor);
      panel1.Controls.Add(CmbBoxCellMode);
      panel1.Controls.Add(lblMode);
      panel1.Controls.Add(ChBCellOn);
      panel1.Dock = DockStyle.Fill;
      panel1.Location = new Point(3, 3);
      panel1.Name = "panel1";
      panel1.Size = new Size(850, 487);
      panel1.TabIndex = 0;
      panel1.VisibleChanged += new EventHandler(panel1_VisibleChanged);
      panel1.Enter += new EventHandler(panel1_Enter);
      // 
      // btnPAD2Profile
      // 
      btnPAD2Profile.Location = new Point(745, 67);
      btnPAD2Profile.Name = "btnPAD2Profile";
      btnPAD2Profile.Size = new Size(75, 23);
      btnPAD2Profile.TabIndex = 6;
      btnPAD2Profile.Text = "PAD2 Profile";
      btnPAD2Profile.UseVisualStyleBackColor = true;
      btnPAD2Profile.Visible = false;
      btnPAD2Profile.Click += new EventHandler(btnPAD2Profile_Click);
      // 
      // ChkBExtPulseMode
      // 
      ChkBExtPulseMode.AutoSize = true;
      ChkBExtPulseMode.Location = new Point(322, 13);
      ChkBExtPulseMode.Name = "ChkBExtPulseMode";
      ChkBExtPulseMode.Size = new Size(130, 17);
      ChkBExtPulseMode.SymbolPath = "Decade_Cell1.ExtPulse_Mode";
      ChkBExtPulseMode.TabIndex = 5;
      ChkBExtPulseMode.Text = "Extended Pulse Mode";
      ChkBExtPulseMode.UseVisualStyleBackColor = true;
      ChkBExtPulseMode.CheckedChanged += new EventHandler(ChkBExtPulseMode_CheckedChanged);
      // 
      // grBoxSensor
      // 
      grBoxSensor.Controls.Add(panelSensorAdvancedPulse);
      grBoxSensor.Controls.Add(panelSensorPulse);
      grBoxSensor.Controls.Add(panelSensorDC);
      grBoxSensor.Location = new Point(14, 48);
      grBoxSensor.Name = "grBoxSensor";
      grBoxSensor.Size = new Size(701, 392);
      grBoxSensor.TabIndex = 3;
      grBoxSensor.TabStop = false;
      grBoxSensor.Text = "Sensor";
      // 
      // panelSensorAdvancedPulse
      // 
      panelSensorAdvancedPulse.Controls.Add(TxtBoxPAD2String);
      panelSensorAdvancedPulse.Controls.Add(button2);
      panelSensorAdvancedPulse.Controls.Add(btnSavePulseTable);
      panelSensorAdvancedPulse.Controls.Add(btnOpenPulseTable);
      panelSensorAdvancedPulse.Controls.Add(CmbBox_RatePulseExt);
      panelSensorAdvancedPulse.Controls.Add(lblRate_PulseExt);
      panelSensorAdvancedPulse.Controls.Add(chart1);
      panelSensorAdvancedPulse.Controls.Add(ExtPulseGridView);
      panelSensorAdvancedPulse.Location = new Point(3, 16);
      panelSensorAdvancedPulse.Name = "panelSensorAdvancedPulse";
      panelSensorAdvancedPulse.Size = new Size(693, 373);
      panelSensorAdvancedPulse.TabIndex = 28;
      // 
      // TxtBoxPAD2String
      // 
      TxtBoxPAD2String.Enabled = false;
      TxtBoxPAD2String.Location = new Point(275, 9);
      TxtBoxPAD2String.Name = "TxtBoxPAD2String";
      TxtBoxPAD2String.Size = new Size(403, 20);
      TxtBoxPAD2String.SymbolPath = "Decade_Cell1.PAD2_Settings";
      TxtBoxPAD2String.TabIndex = 7;
      TxtBoxPAD2String.TextChanged += new EventHandler(TxtBoxPAD2String_TextChanged);
      // 
      // button2
      // 
      button2.Location = new Point(184, 338);
      button2.Name = "button2";
      button2.Size = new Size(83, 23);
      button2.TabIndex = 6;
      button2.Text = "New Profile...";
      button2.UseVisualStyleBackColor = true;
      button2.Click += new EventHandler(btnNewPulseTable_Click);
      // 
      // btnSavePulseTable
      // 
      btnSavePulseTable.Location = new Point(95, 338);
      btnSavePulseTable.Name = "btnSavePulseTable";
      btnSavePulseTable.Size = new Size(85, 23);
      btnSavePulseTable.TabIndex = 6;
      btnSavePulseTable.Text = "Save Profile...";
      btnSavePulseTable.UseVisualStyleBackColor = true;
      btnSavePulseTable.Click += new EventHandler(btnSavePulseTable_Click);
      // 
      // btnOpenPulseTable
      // 
      btnOpenPulseTable.Location = new Point(7, 338);
      btnOpenPulseTable.Name = "btnOpenPulseTable";
      btnOpenPulseTable.Size = new Size(85, 23);
      btnOpenPulseTable.TabIndex = 6;
      btnOpenPulseTable.Text = "Open Profile...";
      btnOpenPulseTable.UseVisualStyleBackColor = true;
      btnOpenPulseTable.Click += new EventHandler(btnOpenPulseTable_Click);
      // 
      // CmbBox_RatePulseExt
      // 
      CmbBox_RatePulseExt.DropDownStyle = ComboBoxStyle.DropDownList;
      CmbBox_RatePulseExt.FormattingEnabled = true;
      CmbBox_RatePulseExt.Items.AddRange(new object[] {
        "1/pulse duration"});
      CmbBox_RatePulseExt.Location = new Point(53, 8);
      CmbBox_RatePulseExt.Name = "CmbBox_RatePulseExt";
      CmbBox_RatePulseExt.Size = new Size(122, 21);
      CmbBox_RatePulseExt.TabIndex = 3;
      // 
      // lblRate_PulseExt
      // 
      lblRate_PulseExt.AutoSize = true;
      lblRate_PulseExt.Location = new Point(11, 11);
      lblRate_PulseExt.Name = "lblRate_PulseExt";
      lblRate_PulseExt.Size = new Size(33, 13);
      lblRate_PulseExt.TabIndex = 2;
      lblRate_PulseExt.Text = "Rate:";
      // 
      // chart1
      // 
      chartArea1.Name = "ChartArea1";
      chart1.ChartAreas.Add(chartArea1);
      chart1.Location = new Point(272, 52);
      chart1.Name = "chart1";
      series1.ChartArea = "ChartArea1";
      series1.ChartType = SeriesChartType.FastLine;
      series1.Name = "Series1";
      chart1.Series.Add(series1);
      chart1.Size = new Size(406, 278);
      chart1.TabIndex = 1;
      chart1.Text = "chart1";
      chart1.HelpRequested += new HelpEventHandler(chart1_HelpRequested);
      // 
      // ExtPulseGridView
      // 
      ExtPulseGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      ExtPulseGridView.Columns.AddRange(new DataGridViewColumn[] {
        ColumnT,
        ColumnE,
        ColumnM});
      ExtPulseGridView.Location = new Point(6, 52);
      ExtPulseGridView.Name = "ExtPulseGridView";
      ExtPulseGridView.Size = new Size(260, 278);
      ExtPulseGridView.TabIndex = 0;
      ExtPulseGridView.CellLeave += new DataGridViewCellEventHandler(ExtPulseGridView_CellLeave);
      ExtPulseGridView.CellValueChanged += new DataGridViewCellEventHandler(ExtPulseGridView_CellValueChanged);
      ExtPulseGridView.DataError += new DataGridViewDataErrorEventHandler(ExtPulseGridView_DataError);
      ExtPulseGridView.RowsAdded += new DataGridViewRowsAddedEventHandler(ExtPulseGridView_RowsAdded);
      ExtPulseGridView.RowsRemoved += new DataGridViewRowsRemovedEventHandler(ExtPulseGridView_RowsRemoved);
      ExtPulseGridView.VisibleChanged += new EventHandler(ExtPulseGridView_VisibleChanged);
      // 
      // ColumnT
      // 
      ColumnT.HeaderText = "Time t[s]";
      ColumnT.MaxInputLength = 10;
      ColumnT.Name = "ColumnT";
      ColumnT.Resizable = DataGridViewTriState.False;
      ColumnT.Width = 50;
      // 
      // ColumnE
      // 
      ColumnE.HeaderText = "Potential E[V]";
      ColumnE.MaxInputLength = 10;
      ColumnE.Name = "ColumnE";
      ColumnE.Resizable = DataGridViewTriState.False;
      ColumnE.Width = 70;
      // 
      // ColumnM
      // 
      ColumnM.HeaderText = "Integration Begin / End";
      ColumnM.Name = "ColumnM";
      ColumnM.Width = 70;
      // 
      // panelSensorPulse
      // 
      panelSensorPulse.Controls.Add(TxtBoxPAD1String);
      panelSensorPulse.Controls.Add(RangeLblExTs_Pulse);
      panelSensorPulse.Controls.Add(lblTs_Pulse);
      panelSensorPulse.Controls.Add(TxtBoxTs_Pulse);
      panelSensorPulse.Controls.Add(TxtBoxT5_Pulse);
      panelSensorPulse.Controls.Add(RangeLblT5_Pulse);
      panelSensorPulse.Controls.Add(lblT5_Pulse);
      panelSensorPulse.Controls.Add(TxtBoxE5_Pulse);
      panelSensorPulse.Controls.Add(RangeLblE5_Pulse);
      panelSensorPulse.Controls.Add(lblE5_Pulse);
      panelSensorPulse.Controls.Add(TxtBoxT4_Pulse);
      panelSensorPulse.Controls.Add(RangeLblT4_Pulse);
      panelSensorPulse.Controls.Add(lblT4_Pulse);
      panelSensorPulse.Controls.Add(TxtBoxE4_Pulse);
      panelSensorPulse.Controls.Add(RangeLblE4_Pulse);
      panelSensorPulse.Controls.Add(lblE4_Pulse);
      panelSensorPulse.Controls.Add(TxtBoxT3_Pulse);
      panelSensorPulse.Controls.Add(RangeLblT3_Pulse);
      panelSensorPulse.Controls.Add(lblT3_Pulse);
      panelSensorPulse.Controls.Add(TxtBoxE3_Pulse);
      panelSensorPulse.Controls.Add(RangeLblE3_Pulse);
      panelSensorPulse.Controls.Add(lblE3_Pulse);
      panelSensorPulse.Controls.Add(TxtBoxT2_Pulse);
      panelSensorPulse.Controls.Add(RangeLblT2_Pulse);
      panelSensorPulse.Controls.Add(lblT2_Pulse);
      panelSensorPulse.Controls.Add(TxtBoxE2_Pulse);
      panelSensorPulse.Controls.Add(RangeLblE2_Pulse);
      panelSensorPulse.Controls.Add(lblE2_Pulse);
      panelSensorPulse.Controls.Add(TxtBoxT1_Pulse);
      panelSensorPulse.Controls.Add(RangeLblT1_Pulse);
      panelSensorPulse.Controls.Add(lblT1_Pulse);
      panelSensorPulse.Controls.Add(CmbBox_RatePulse);
      panelSensorPulse.Controls.Add(TxtBoxE1_Pulse);
      panelSensorPulse.Controls.Add(RangeLblE1_Pulse);
      panelSensorPulse.Controls.Add(lblE1_Pulse);
      panelSensorPulse.Controls.Add(lblRate_Pulse);
      panelSensorPulse.Dock = DockStyle.Fill;
      panelSensorPulse.Location = new Point(3, 16);
      panelSensorPulse.Name = "panelSensorPulse";
      panelSensorPulse.Size = new Size(695, 373);
      panelSensorPulse.TabIndex = 4;
      // 
      // TxtBoxPAD1String
      // 
      TxtBoxPAD1String.Enabled = false;
      TxtBoxPAD1String.Location = new Point(302, 8);
      TxtBoxPAD1String.Name = "TxtBoxPAD1String";
      TxtBoxPAD1String.Size = new Size(266, 20);
      TxtBoxPAD1String.SymbolPath = "Decade_Cell1.PAD1_Settings";
      TxtBoxPAD1String.TabIndex = 29;
      TxtBoxPAD1String.TextChanged += new EventHandler(TxtBoxPAD1String_TextChanged);
      // 
      // RangeLblExTs_Pulse
      // 
      RangeLblExTs_Pulse.AutoSize = true;
      RangeLblExTs_Pulse.Location = new Point(389, 198);
      RangeLblExTs_Pulse.Name = "RangeLblExTs_Pulse";
      RangeLblExTs_Pulse.Size = new Size(68, 13);
      RangeLblExTs_Pulse.TabIndex = 28;
      RangeLblExTs_Pulse.Text = "[20...100 ms]";
      // 
      // lblTs_Pulse
      // 
      lblTs_Pulse.AutoSize = true;
      lblTs_Pulse.Location = new Point(272, 198);
      lblTs_Pulse.Name = "lblTs_Pulse";
      lblTs_Pulse.Size = new Size(24, 13);
      lblTs_Pulse.TabIndex = 15;
      lblTs_Pulse.Text = "ts:  ";
      // 
      // TxtBoxTs_Pulse
      // 
      TxtBoxTs_Pulse.Location = new Point(302, 195);
      TxtBoxTs_Pulse.Name = "TxtBoxTs_Pulse";
      TxtBoxTs_Pulse.Size = new Size(58, 20);
      TxtBoxTs_Pulse.TabIndex = 14;
      TxtBoxTs_Pulse.TextChanged += new EventHandler(TxtBoxTs_Pulse_TextChanged);
      TxtBoxTs_Pulse.Leave += new EventHandler(TxtBoxT5_Pulse_Leave);
      // 
      // TxtBoxT5_Pulse
      // 
      TxtBoxT5_Pulse.Location = new Point(302, 165);
      TxtBoxT5_Pulse.Name = "TxtBoxT5_Pulse";
      TxtBoxT5_Pulse.Size = new Size(58, 20);
      TxtBoxT5_Pulse.TabIndex = 14;
      TxtBoxT5_Pulse.TextChanged += new EventHandler(TxtBoxT5_Pulse_TextChanged);
      TxtBoxT5_Pulse.Leave += new EventHandler(TxtBoxT5_Pulse_Leave);
      // 
      // RangeLblT5_Pulse
      // 
      RangeLblT5_Pulse.AutoSize = true;
      RangeLblT5_Pulse.Location = new Point(389, 168);
      RangeLblT5_Pulse.Name = "RangeLblT5_Pulse";
      RangeLblT5_Pulse.Size = new Size(71, 13);
      RangeLblT5_Pulse.TabIndex = 13;
      RangeLblT5_Pulse.Text = "[012...456 xx]";
      // 
      // lblT5_Pulse
      // 
      lblT5_Pulse.AutoSize = true;
      lblT5_Pulse.Location = new Point(272, 168);
      lblT5_Pulse.Name = "lblT5_Pulse";
      lblT5_Pulse.Size = new Size(25, 13);
      lblT5_Pulse.TabIndex = 12;
      lblT5_Pulse.Text = "t5:  ";
      // 
      // TxtBoxE5_Pulse
      // 
      TxtBoxE5_Pulse.Location = new Point(52, 165);
      TxtBoxE5_Pulse.Name = "TxtBoxE5_Pulse";
      TxtBoxE5_Pulse.Size = new Size(58, 20);
      TxtBoxE5_Pulse.TabIndex = 11;
      TxtBoxE5_Pulse.TextChanged += new EventHandler(TxtBoxE5_Pulse_TextChanged);
      // 
      // RangeLblE5_Pulse
      // 
      RangeLblE5_Pulse.AutoSize = true;
      RangeLblE5_Pulse.Location = new Point(139, 168);
      RangeLblE5_Pulse.Name = "RangeLblE5_Pulse";
      RangeLblE5_Pulse.Size = new Size(71, 13);
      RangeLblE5_Pulse.TabIndex = 10;
      RangeLblE5_Pulse.Text = "[012...456 xx]";
      // 
      // lblE5_Pulse
      // 
      lblE5_Pulse.AutoSize = true;
      lblE5_Pulse.Location = new Point(19, 168);
      lblE5_Pulse.Name = "lblE5_Pulse";
      lblE5_Pulse.Size = new Size(26, 13);
      lblE5_Pulse.TabIndex = 9;
      lblE5_Pulse.Text = "E5: ";
      lblE5_Pulse.TextAlign = ContentAlignment.TopRight;
      // 
      // TxtBoxT4_Pulse
      // 
      TxtBoxT4_Pulse.Location = new Point(302, 135);
      TxtBoxT4_Pulse.Name = "TxtBoxT4_Pulse";
      TxtBoxT4_Pulse.Size = new Size(58, 20);
      TxtBoxT4_Pulse.TabIndex = 26;
      TxtBoxT4_Pulse.TextChanged += new EventHandler(TxtBoxT4_Pulse_TextChanged);
      TxtBoxT4_Pulse.Leave += new EventHandler(TxtBoxT4_Pulse_Leave);
      // 
      // RangeLblT4_Pulse
      // 
      RangeLblT4_Pulse.AutoSize = true;
      RangeLblT4_Pulse.Location = new Point(389, 138);
      RangeLblT4_Pulse.Name = "RangeLblT4_Pulse";
      RangeLblT4_Pulse.Size = new Size(71, 13);
      RangeLblT4_Pulse.TabIndex = 25;
      RangeLblT4_Pulse.Text = "[012...456 xx]";
      // 
      // lblT4_Pulse
      // 
      lblT4_Pulse.AutoSize = true;
      lblT4_Pulse.Location = new Point(272, 138);
      lblT4_Pulse.Name = "lblT4_Pulse";
      lblT4_Pulse.Size = new Size(25, 13);
      lblT4_Pulse.TabIndex = 24;
      lblT4_Pulse.Text = "t4:  ";
      // 
      // TxtBoxE4_Pulse
      // 
      TxtBoxE4_Pulse.Location = new Point(52, 135);
      TxtBoxE4_Pulse.Name = "TxtBoxE4_Pulse";
      TxtBoxE4_Pulse.Size = new Size(58, 20);
      TxtBoxE4_Pulse.TabIndex = 23;
      TxtBoxE4_Pulse.TextChanged += new EventHandler(TxtBoxE4_Pulse_TextChanged);
      // 
      // RangeLblE4_Pulse
      // 
      RangeLblE4_Pulse.AutoSize = true;
      RangeLblE4_Pulse.Location = new Point(139, 138);
      RangeLblE4_Pulse.Name = "RangeLblE4_Pulse";
      RangeLblE4_Pulse.Size = new Size(71, 13);
      RangeLblE4_Pulse.TabIndex = 22;
      RangeLblE4_Pulse.Text = "[012...456 xx]";
      // 
      // lblE4_Pulse
      // 
      lblE4_Pulse.AutoSize = true;
      lblE4_Pulse.Location = new Point(19, 138);
      lblE4_Pulse.Name = "lblE4_Pulse";
      lblE4_Pulse.Size = new Size(26, 13);
      lblE4_Pulse.TabIndex = 21;
      lblE4_Pulse.Text = "E4: ";
      lblE4_Pulse.TextAlign = ContentAlignment.TopRight;
      // 
      // TxtBoxT3_Pulse
      // 
      TxtBoxT3_Pulse.Location = new Point(302, 105);
      TxtBoxT3_Pulse.Name = "TxtBoxT3_Pulse";
      TxtBoxT3_Pulse.Size = new Size(58, 20);
      TxtBoxT3_Pulse.TabIndex = 20;
      TxtBoxT3_Pulse.TextChanged += new EventHandler(TxtBoxT3_Pulse_TextChanged);
      TxtBoxT3_Pulse.Leave += new EventHandler(TxtBoxT3_Pulse_Leave);
      // 
      // RangeLblT3_Pulse
      // 
      RangeLblT3_Pulse.AutoSize = true;
      RangeLblT3_Pulse.Location = new Point(389, 108);
      RangeLblT3_Pulse.Name = "RangeLblT3_Pulse";
      RangeLblT3_Pulse.Size = new Size(71, 13);
      RangeLblT3_Pulse.TabIndex = 19;
      RangeLblT3_Pulse.Text = "[012...456 xx]";
      // 
      // lblT3_Pulse
      // 
      lblT3_Pulse.AutoSize = true;
      lblT3_Pulse.Location = new Point(272, 108);
      lblT3_Pulse.Name = "lblT3_Pulse";
      lblT3_Pulse.Size = new Size(25, 13);
      lblT3_Pulse.TabIndex = 18;
      lblT3_Pulse.Text = "t3:  ";
      // 
      // TxtBoxE3_Pulse
      // 
      TxtBoxE3_Pulse.Location = new Point(52, 105);
      TxtBoxE3_Pulse.Name = "TxtBoxE3_Pulse";
      TxtBoxE3_Pulse.Size = new Size(58, 20);
      TxtBoxE3_Pulse.TabIndex = 17;
      TxtBoxE3_Pulse.TextChanged += new EventHandler(TxtBoxE3_Pulse_TextChanged);
      // 
      // RangeLblE3_Pulse
      // 
      RangeLblE3_Pulse.AutoSize = true;
      RangeLblE3_Pulse.Location = new Point(139, 108);
      RangeLblE3_Pulse.Name = "RangeLblE3_Pulse";
      RangeLblE3_Pulse.Size = new Size(71, 13);
      RangeLblE3_Pulse.TabIndex = 16;
      RangeLblE3_Pulse.Text = "[012...456 xx]";
      // 
      // lblE3_Pulse
      // 
      lblE3_Pulse.AutoSize = true;
      lblE3_Pulse.Location = new Point(19, 108);
      lblE3_Pulse.Name = "lblE3_Pulse";
      lblE3_Pulse.Size = new Size(26, 13);
      lblE3_Pulse.TabIndex = 15;
      lblE3_Pulse.Text = "E3: ";
      lblE3_Pulse.TextAlign = ContentAlignment.TopRight;
      // 
      // TxtBoxT2_Pulse
      // 
      TxtBoxT2_Pulse.Location = new Point(302, 75);
      TxtBoxT2_Pulse.Name = "TxtBoxT2_Pulse";
      TxtBoxT2_Pulse.Size = new Size(58, 20);
      TxtBoxT2_Pulse.TabIndex = 14;
      TxtBoxT2_Pulse.TextChanged += new EventHandler(TxtBoxT2_Pulse_TextChanged);
      TxtBoxT2_Pulse.Leave += new EventHandler(TxtBoxT2_Pulse_Leave);
      // 
      // RangeLblT2_Pulse
      // 
      RangeLblT2_Pulse.AutoSize = true;
      RangeLblT2_Pulse.Location = new Point(389, 78);
      RangeLblT2_Pulse.Name = "RangeLblT2_Pulse";
      RangeLblT2_Pulse.Size = new Size(71, 13);
      RangeLblT2_Pulse.TabIndex = 13;
      RangeLblT2_Pulse.Text = "[012...456 xx]";
      // 
      // lblT2_Pulse
      // 
      lblT2_Pulse.AutoSize = true;
      lblT2_Pulse.Location = new Point(272, 78);
      lblT2_Pulse.Name = "lblT2_Pulse";
      lblT2_Pulse.Size = new Size(25, 13);
      lblT2_Pulse.TabIndex = 12;
      lblT2_Pulse.Text = "t2:  ";
      // 
      // TxtBoxE2_Pulse
      // 
      TxtBoxE2_Pulse.Location = new Point(52, 75);
      TxtBoxE2_Pulse.Name = "TxtBoxE2_Pulse";
      TxtBoxE2_Pulse.Size = new Size(58, 20);
      TxtBoxE2_Pulse.TabIndex = 11;
      TxtBoxE2_Pulse.TextChanged += new EventHandler(TxtBoxE2_Pulse_TextChanged);
      // 
      // RangeLblE2_Pulse
      // 
      RangeLblE2_Pulse.AutoSize = true;
      RangeLblE2_Pulse.Location = new Point(139, 78);
      RangeLblE2_Pulse.Name = "RangeLblE2_Pulse";
      RangeLblE2_Pulse.Size = new Size(71, 13);
      RangeLblE2_Pulse.TabIndex = 10;
      RangeLblE2_Pulse.Text = "[012...456 xx]";
      // 
      // lblE2_Pulse
      // 
      lblE2_Pulse.AutoSize = true;
      lblE2_Pulse.Location = new Point(19, 78);
      lblE2_Pulse.Name = "lblE2_Pulse";
      lblE2_Pulse.Size = new Size(26, 13);
      lblE2_Pulse.TabIndex = 9;
      lblE2_Pulse.Text = "E2: ";
      lblE2_Pulse.TextAlign = ContentAlignment.TopRight;
      // 
      // TxtBoxT1_Pulse
      // 
      TxtBoxT1_Pulse.Location = new Point(302, 45);
      TxtBoxT1_Pulse.Name = "TxtBoxT1_Pulse";
      TxtBoxT1_Pulse.Size = new Size(58, 20);
      TxtBoxT1_Pulse.TabIndex = 8;
      TxtBoxT1_Pulse.TextChanged += new EventHandler(TxtBoxT1_Pulse_TextChanged);
      TxtBoxT1_Pulse.Leave += new EventHandler(TxtBoxT1_Pulse_Leave);
      // 
      // RangeLblT1_Pulse
      // 
      RangeLblT1_Pulse.AutoSize = true;
      RangeLblT1_Pulse.Location = new Point(389, 48);
      RangeLblT1_Pulse.Name = "RangeLblT1_Pulse";
      RangeLblT1_Pulse.Size = new Size(71, 13);
      RangeLblT1_Pulse.TabIndex = 7;
      RangeLblT1_Pulse.Text = "[012...456 xx]";
      // 
      // lblT1_Pulse
      // 
      lblT1_Pulse.AutoSize = true;
      lblT1_Pulse.Location = new Point(272, 48);
      lblT1_Pulse.Name = "lblT1_Pulse";
      lblT1_Pulse.Size = new Size(25, 13);
      lblT1_Pulse.TabIndex = 6;
      lblT1_Pulse.Text = "t1:  ";
      // 
      // CmbBox_RatePulse
      // 
      CmbBox_RatePulse.DropDownStyle = ComboBoxStyle.DropDownList;
      CmbBox_RatePulse.FormattingEnabled = true;
      CmbBox_RatePulse.Items.AddRange(new object[] {
        "1/pulse duration"});
      CmbBox_RatePulse.Location = new Point(53, 8);
      CmbBox_RatePulse.Name = "CmbBox_RatePulse";
      CmbBox_RatePulse.Size = new Size(122, 21);
      CmbBox_RatePulse.TabIndex = 4;
      // 
      // TxtBoxE1_Pulse
      // 
      TxtBoxE1_Pulse.Location = new Point(52, 45);
      TxtBoxE1_Pulse.Name = "TxtBoxE1_Pulse";
      TxtBoxE1_Pulse.Size = new Size(58, 20);
      TxtBoxE1_Pulse.TabIndex = 3;
      TxtBoxE1_Pulse.TextChanged += new EventHandler(TxtBoxE1_Pulse_TextChanged);
      // 
      // RangeLblE1_Pulse
      // 
      RangeLblE1_Pulse.AutoSize = true;
      RangeLblE1_Pulse.Location = new Point(139, 48);
      RangeLblE1_Pulse.Name = "RangeLblE1_Pulse";
      RangeLblE1_Pulse.Size = new Size(71, 13);
      RangeLblE1_Pulse.TabIndex = 2;
      RangeLblE1_Pulse.Text = "[012...456 xx]";
      // 
      // lblE1_Pulse
      // 
      lblE1_Pulse.AutoSize = true;
      lblE1_Pulse.Location = new Point(19, 48);
      lblE1_Pulse.Name = "lblE1_Pulse";
      lblE1_Pulse.Size = new Size(26, 13);
      lblE1_Pulse.TabIndex = 0;
      lblE1_Pulse.Text = "E1: ";
      lblE1_Pulse.TextAlign = ContentAlignment.TopRight;
      // 
      // lblRate_Pulse
      // 
      lblRate_Pulse.AutoSize = true;
      lblRate_Pulse.Location = new Point(11, 11);
      lblRate_Pulse.Name = "lblRate_Pulse";
      lblRate_Pulse.Size = new Size(33, 13);
      lblRate_Pulse.TabIndex = 0;
      lblRate_Pulse.Text = "Rate:";
      lblRate_Pulse.TextAlign = ContentAlignment.TopRight;
      // 
      // panelSensorDC
      // 
      panelSensorDC.Controls.Add(TxtBoxECell);
      panelSensorDC.Controls.Add(RangeLblECell);
      panelSensorDC.Controls.Add(RangeLblDCRate);
      panelSensorDC.Controls.Add(CmbBoxDCRate);
      panelSensorDC.Controls.Add(lblECell);
      panelSensorDC.Controls.Add(lblRate);
      panelSensorDC.Dock = DockStyle.Fill;
      panelSensorDC.Location = new Point(3, 16);
      panelSensorDC.Name = "panelSensorDC";
      panelSensorDC.Size = new Size(695, 373);
      panelSensorDC.TabIndex = 0;
      // 
      // TxtBoxECell
      // 
      TxtBoxECell.Location = new Point(320, 8);
      TxtBoxECell.Name = "TxtBoxECell";
      TxtBoxECell.Size = new Size(58, 20);
      TxtBoxECell.SymbolPath = "Decade_Cell1.Potential";
      TxtBoxECell.TabIndex = 3;
      // 
      // RangeLblECell
      // 
      RangeLblECell.AutoSize = true;
      RangeLblECell.Location = new Point(407, 11);
      RangeLblECell.Name = "RangeLblECell";
      RangeLblECell.Size = new Size(71, 13);
      RangeLblECell.SymbolPath = "Decade_Cell1.Potential";
      RangeLblECell.TabIndex = 2;
      RangeLblECell.Text = "[012...456 xx]";
      // 
      // RangeLblDCRate
      // 
      RangeLblDCRate.AutoSize = true;
      RangeLblDCRate.Location = new Point(171, 11);
      RangeLblDCRate.Name = "RangeLblDCRate";
      RangeLblDCRate.Size = new Size(71, 13);
      RangeLblDCRate.SymbolPath = "Decade_Cell1.DataRate_DC";
      RangeLblDCRate.TabIndex = 2;
      RangeLblDCRate.Text = "[012...456 xx]";
      // 
      // CmbBoxDCRate
      // 
      CmbBoxDCRate.DropDownStyle = ComboBoxStyle.DropDownList;
      CmbBoxDCRate.FormattingEnabled = true;
      CmbBoxDCRate.Location = new Point(53, 8);
      CmbBoxDCRate.Name = "CmbBoxDCRate";
      CmbBoxDCRate.Size = new Size(86, 21);
      CmbBoxDCRate.SymbolPath = "Decade_Cell1.DataRate_DC";
      CmbBoxDCRate.TabIndex = 1;
      // 
      // lblECell
      // 
      lblECell.AutoSize = true;
      lblECell.Location = new Point(271, 11);
      lblECell.Name = "lblECell";
      lblECell.Size = new Size(43, 13);
      lblECell.TabIndex = 0;
      lblECell.Text = "E Cell:  ";
      // 
      // lblRate
      // 
      lblRate.AutoSize = true;
      lblRate.Location = new Point(11, 11);
      lblRate.Name = "lblRate";
      lblRate.Size = new Size(36, 13);
      lblRate.TabIndex = 0;
      lblRate.Text = "Rate: ";
      // 
      // CmbBoxCellMode
      // 
      CmbBoxCellMode.DropDownStyle = ComboBoxStyle.DropDownList;
      CmbBoxCellMode.FormattingEnabled = true;
      CmbBoxCellMode.Location = new Point(163, 11);
      CmbBoxCellMode.Name = "CmbBoxCellMode";
      CmbBoxCellMode.Size = new Size(107, 21);
      CmbBoxCellMode.SymbolPath = "Decade_Cell1.Mode";
      CmbBoxCellMode.TabIndex = 2;
      CmbBoxCellMode.SelectedIndexChanged += new EventHandler(CmbBoxCellMode_SelectedIndexChanged);
      // 
      // lblMode
      // 
      lblMode.AutoSize = true;
      lblMode.Location = new Point(108, 16);
      lblMode.Name = "lblMode";
      lblMode.Size = new Size(40, 13);
      lblMode.TabIndex = 1;
      lblMode.Text = "Mode: ";
      // 
      // ChBCellOn
      // 
      ChBCellOn.AutoSize = true;
      ChBCellOn.Location = new Point(14, 15);
      ChBCellOn.Name = "ChBCellOn";
      ChBCellOn.Size = new Size(60, 17);
      ChBCellOn.SymbolPath = "Decade_Cell1.Cell_On";
      ChBCellOn.TabIndex = 0;
      ChBCellOn.Text = "Cell On";
      ChBCellOn.UseVisualStyleBackColor = true;
      // 
      // tabPageOutput
      // 
      tabPageOutput.Controls.Add(panel2);
      tabPageOutput.Location = new Point(4, 22);
      tabPageOutput.Name = "tabPageOutput";
      tabPageOutput.Padding = new Padding(3);
      tabPageOutput.Size = new Size(856, 493);
      tabPageOutput.TabIndex = 1;
      tabPageOutput.Text = "Output";
      tabPageOutput.UseVisualStyleBackColor = true;
      // 
      // panel2
      // 
      panel2.BackColor = SystemColors.ButtonFace;
      panel2.Controls.Add(label3);
      panel2.Controls.Add(label4);
      panel2.Controls.Add(label5);
      panel2.Controls.Add(label2);
      panel2.Controls.Add(label1);
      panel2.Controls.Add(CmbBoxPulseOffset);
      panel2.Controls.Add(RangeLblRangeEx);
      panel2.Controls.Add(CmbBoxRangeEx);
      panel2.Controls.Add(RangeLblPulseFilter);
      panel2.Controls.Add(RangeLblDCFilter);
      panel2.Controls.Add(RangeLblOffset);
      panel2.Controls.Add(RangeLblRange);
      panel2.Controls.Add(CmbBoxPulseFilter);
      panel2.Controls.Add(CmbBoxDCFilter);
      panel2.Controls.Add(CmbBoxOffset);
      panel2.Controls.Add(lblFilter);
      panel2.Controls.Add(lblOffset);
      panel2.Controls.Add(CmbBoxPulsePolarity);
      panel2.Controls.Add(CmbBoxPolarity);
      panel2.Controls.Add(lblPolarity);
      panel2.Controls.Add(CmbBoxPulseRange);
      panel2.Controls.Add(CmbBoxRange);
      panel2.Controls.Add(lblRange);
      panel2.Controls.Add(ChkBox_Compensation);
      panel2.Dock = DockStyle.Fill;
      panel2.Location = new Point(3, 3);
      panel2.Name = "panel2";
      panel2.Size = new Size(850, 487);
      panel2.TabIndex = 0;
      panel2.VisibleChanged += new EventHandler(panel2_VisibleChanged);
      panel2.Enter += new EventHandler(panel2_Enter);
      // 
      // label3
      // 
      label3.AutoSize = true;
      label3.Location = new Point(6, 140);
      label3.Name = "label3";
      label3.Size = new Size(32, 13);
      label3.TabIndex = 9;
      label3.Text = "P.F->";
      label3.Visible = false;
      // 
      // label4
      // 
      label4.AutoSize = true;
      label4.Location = new Point(31, 264);
      label4.Name = "label4";
      label4.Size = new Size(58, 13);
      label4.TabIndex = 9;
      label4.Text = "P.Range->";
      label4.Visible = false;
      // 
      // label5
      // 
      label5.AutoSize = true;
      label5.Location = new Point(26, 201);
      label5.Name = "label5";
      label5.Size = new Size(83, 13);
      label5.TabIndex = 9;
      label5.Text = "UserDefinedR->";
      label5.Visible = false;
      // 
      // label2
      // 
      label2.AutoSize = true;
      label2.Location = new Point(31, 237);
      label2.Name = "label2";
      label2.Size = new Size(54, 13);
      label2.TabIndex = 9;
      label2.Text = "P.Offset->";
      label2.Visible = false;
      // 
      // label1
      // 
      label1.AutoSize = true;
      label1.Location = new Point(472, 86);
      label1.Name = "label1";
      label1.Size = new Size(60, 13);
      label1.TabIndex = 9;
      label1.Text = "P.Polarity->";
      label1.Visible = false;
      // 
      // CmbBoxPulseOffset
      // 
      CmbBoxPulseOffset.DropDownStyle = ComboBoxStyle.DropDownList;
      CmbBoxPulseOffset.FormattingEnabled = true;
      CmbBoxPulseOffset.Location = new Point(114, 234);
      CmbBoxPulseOffset.Name = "CmbBoxPulseOffset";
      CmbBoxPulseOffset.Size = new Size(121, 21);
      CmbBoxPulseOffset.SymbolPath = "Decade_Cell1.Output_PulseOffset";
      CmbBoxPulseOffset.TabIndex = 7;
      // 
      // RangeLblRangeEx
      // 
      RangeLblRangeEx.AutoSize = true;
      RangeLblRangeEx.Location = new Point(275, 53);
      RangeLblRangeEx.Name = "RangeLblRangeEx";
      RangeLblRangeEx.Size = new Size(48, 13);
      RangeLblRangeEx.TabIndex = 6;
      RangeLblRangeEx.Text = "[pA...µA]";
      // 
      // CmbBoxRangeEx
      // 
      CmbBoxRangeEx.DropDownStyle = ComboBoxStyle.DropDownList;
      CmbBoxRangeEx.FormattingEnabled = true;
      CmbBoxRangeEx.Location = new Point(114, 198);
      CmbBoxRangeEx.Name = "CmbBoxRangeEx";
      CmbBoxRangeEx.Size = new Size(121, 21);
      CmbBoxRangeEx.TabIndex = 5;
      CmbBoxRangeEx.SelectedIndexChanged += new EventHandler(CmbBoxRangeEx_SelectedIndexChanged);
      // 
      // RangeLblPulseFilter
      // 
      RangeLblPulseFilter.AutoSize = true;
      RangeLblPulseFilter.Location = new Point(275, 140);
      RangeLblPulseFilter.Name = "RangeLblPulseFilter";
      RangeLblPulseFilter.Size = new Size(71, 13);
      RangeLblPulseFilter.SymbolPath = "Decade_Cell1.Output_PulseFilterCutoff";
      RangeLblPulseFilter.TabIndex = 3;
      RangeLblPulseFilter.Text = "[012...456 xx]";
      // 
      // RangeLblDCFilter
      // 
      RangeLblDCFilter.AutoSize = true;
      RangeLblDCFilter.Location = new Point(275, 113);
      RangeLblDCFilter.Name = "RangeLblDCFilter";
      RangeLblDCFilter.Size = new Size(71, 13);
      RangeLblDCFilter.SymbolPath = "Decade_Cell1.Output_DCFilterCutoff";
      RangeLblDCFilter.TabIndex = 3;
      RangeLblDCFilter.Text = "[012...456 xx]";
      // 
      // RangeLblOffset
      // 
      RangeLblOffset.AutoSize = true;
      RangeLblOffset.Location = new Point(275, 83);
      RangeLblOffset.Name = "RangeLblOffset";
      RangeLblOffset.Size = new Size(71, 13);
      RangeLblOffset.SymbolPath = "Decade_Cell1.Output_DCOffset";
      RangeLblOffset.TabIndex = 3;
      RangeLblOffset.Text = "[012...456 xx]";
      // 
      // RangeLblRange
      // 
      RangeLblRange.AutoSize = true;
      RangeLblRange.Location = new Point(275, 201);
      RangeLblRange.Name = "RangeLblRange";
      RangeLblRange.Size = new Size(71, 13);
      RangeLblRange.SymbolPath = "Decade_Cell1.Output_DCRange";
      RangeLblRange.TabIndex = 3;
      RangeLblRange.Text = "[012...456 xx]";
      RangeLblRange.Visible = false;
      // 
      // CmbBoxPulseFilter
      // 
      CmbBoxPulseFilter.DropDownStyle = ComboBoxStyle.DropDownList;
      CmbBoxPulseFilter.FormattingEnabled = true;
      CmbBoxPulseFilter.Location = new Point(114, 137);
      CmbBoxPulseFilter.Name = "CmbBoxPulseFilter";
      CmbBoxPulseFilter.Size = new Size(121, 21);
      CmbBoxPulseFilter.SymbolPath = "Decade_Cell1.Output_PulseFilterCutoff";
      CmbBoxPulseFilter.TabIndex = 2;
      CmbBoxPulseFilter.SelectedIndexChanged += new EventHandler(CmbBoxFilter_SelectedIndexChanged);
      // 
      // CmbBoxDCFilter
      // 
      CmbBoxDCFilter.DropDownStyle = ComboBoxStyle.DropDownList;
      CmbBoxDCFilter.FormattingEnabled = true;
      CmbBoxDCFilter.Location = new Point(114, 110);
      CmbBoxDCFilter.Name = "CmbBoxDCFilter";
      CmbBoxDCFilter.Size = new Size(121, 21);
      CmbBoxDCFilter.SymbolPath = "Decade_Cell1.Output_DCFilterCutoff";
      CmbBoxDCFilter.TabIndex = 2;
      CmbBoxDCFilter.SelectedIndexChanged += new EventHandler(CmbBoxFilter_SelectedIndexChanged);
      // 
      // CmbBoxOffset
      // 
      CmbBoxOffset.DropDownStyle = ComboBoxStyle.DropDownList;
      CmbBoxOffset.FormattingEnabled = true;
      CmbBoxOffset.Location = new Point(114, 80);
      CmbBoxOffset.Name = "CmbBoxOffset";
      CmbBoxOffset.Size = new Size(121, 21);
      CmbBoxOffset.SymbolPath = "Decade_Cell1.Output_DCOffset";
      CmbBoxOffset.TabIndex = 2;
      // 
      // lblFilter
      // 
      lblFilter.AutoSize = true;
      lblFilter.Location = new Point(58, 113);
      lblFilter.Name = "lblFilter";
      lblFilter.Size = new Size(32, 13);
      lblFilter.TabIndex = 1;
      lblFilter.Text = "Filter:";
      lblFilter.TextAlign = ContentAlignment.TopRight;
      // 
      // lblOffset
      // 
      lblOffset.AutoSize = true;
      lblOffset.Location = new Point(58, 83);
      lblOffset.Name = "lblOffset";
      lblOffset.Size = new Size(38, 13);
      lblOffset.TabIndex = 1;
      lblOffset.Text = "Offset:";
      lblOffset.TextAlign = ContentAlignment.TopRight;
      // 
      // CmbBoxPulsePolarity
      // 
      CmbBoxPulsePolarity.DropDownStyle = ComboBoxStyle.DropDownList;
      CmbBoxPulsePolarity.FormattingEnabled = true;
      CmbBoxPulsePolarity.Location = new Point(545, 80);
      CmbBoxPulsePolarity.Name = "CmbBoxPulsePolarity";
      CmbBoxPulsePolarity.Size = new Size(121, 21);
      CmbBoxPulsePolarity.SymbolPath = "Decade_Cell1.Output_PulsePolarity";
      CmbBoxPulsePolarity.TabIndex = 2;
      // 
      // CmbBoxPolarity
      // 
      CmbBoxPolarity.DropDownStyle = ComboBoxStyle.DropDownList;
      CmbBoxPolarity.FormattingEnabled = true;
      CmbBoxPolarity.Location = new Point(545, 50);
      CmbBoxPolarity.Name = "CmbBoxPolarity";
      CmbBoxPolarity.Size = new Size(121, 21);
      CmbBoxPolarity.SymbolPath = "Decade_Cell1.Output_DCPolarity";
      CmbBoxPolarity.TabIndex = 2;
      // 
      // lblPolarity
      // 
      lblPolarity.AutoSize = true;
      lblPolarity.Location = new Point(488, 53);
      lblPolarity.Name = "lblPolarity";
      lblPolarity.Size = new Size(44, 13);
      lblPolarity.TabIndex = 1;
      lblPolarity.Text = "Polarity:";
      lblPolarity.TextAlign = ContentAlignment.TopRight;
      // 
      // CmbBoxPulseRange
      // 
      CmbBoxPulseRange.DropDownStyle = ComboBoxStyle.DropDownList;
      CmbBoxPulseRange.FormattingEnabled = true;
      CmbBoxPulseRange.Location = new Point(114, 261);
      CmbBoxPulseRange.Name = "CmbBoxPulseRange";
      CmbBoxPulseRange.Size = new Size(121, 21);
      CmbBoxPulseRange.SymbolPath = "Decade_Cell1.Output_PulseRange";
      CmbBoxPulseRange.TabIndex = 2;
      CmbBoxPulseRange.SelectedIndexChanged += new EventHandler(CmbBoxRange_SelectedIndexChanged);
      // 
      // CmbBoxRange
      // 
      CmbBoxRange.DropDownStyle = ComboBoxStyle.DropDownList;
      CmbBoxRange.FormattingEnabled = true;
      CmbBoxRange.Location = new Point(114, 50);
      CmbBoxRange.Name = "CmbBoxRange";
      CmbBoxRange.Size = new Size(121, 21);
      CmbBoxRange.SymbolPath = "Decade_Cell1.Output_DCRange";
      CmbBoxRange.TabIndex = 2;
      CmbBoxRange.SelectedIndexChanged += new EventHandler(CmbBoxRange_SelectedIndexChanged);
      // 
      // lblRange
      // 
      lblRange.AutoSize = true;
      lblRange.Location = new Point(58, 53);
      lblRange.Name = "lblRange";
      lblRange.Size = new Size(42, 13);
      lblRange.TabIndex = 1;
      lblRange.Text = "Range:";
      lblRange.TextAlign = ContentAlignment.TopRight;
      // 
      // ChkBox_Compensation
      // 
      ChkBox_Compensation.AutoSize = true;
      ChkBox_Compensation.Location = new Point(14, 15);
      ChkBox_Compensation.Name = "ChkBox_Compensation";
      ChkBox_Compensation.Size = new Size(110, 17);
      ChkBox_Compensation.SymbolPath = "Decade_Cell1.Output_Compensation";
      ChkBox_Compensation.TabIndex = 0;
      ChkBox_Compensation.Text = "Compensation On";
      ChkBox_Compensation.UseVisualStyleBackColor = true;
      // 
      // tabPageTTable
      // 
      tabPageTTable.Controls.Add(dataGridViewTT);
      tabPageTTable.Location = new Point(4, 22);
      tabPageTTable.Name = "tabPageTTable";
      tabPageTTable.Size = new Size(856, 493);
      tabPageTTable.TabIndex = 2;
      tabPageTTable.Text = "Time Table";
      tabPageTTable.UseVisualStyleBackColor = true;
      // 
      // dataGridViewTT
      // 
      dataGridViewTT.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      dataGridViewTT.Columns.AddRange(new DataGridViewColumn[] {
        TTColumnT,
        TTColumnPar,
        TTColumnValue});
      dataGridViewTT.Location = new Point(13, 14);
      dataGridViewTT.Name = "dataGridViewTT";
      dataGridViewTT.Size = new Size(473, 247);
      dataGridViewTT.TabIndex = 0;
      dataGridViewTT.CellValueChanged += new DataGridViewCellEventHandler(dataGridViewTT_CellValueChanged);
      dataGridViewTT.DataError += new DataGridViewDataErrorEventHandler(dataGridViewTT_DataError);
      dataGridViewTT.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(dataGridViewTT_EditingControlShowing);
      dataGridViewTT.RowsAdded += new DataGridViewRowsAddedEventHandler(dataGridViewTT_RowsAdded);
      // 
      // TTColumnT
      // 
      TTColumnT.HeaderText = "Time [min]";
      TTColumnT.Name = "TTColumnT";
      TTColumnT.Width = 75;
      // 
      // TTColumnPar
      // 
      TTColumnPar.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
      TTColumnPar.HeaderText = "Parameter";
      TTColumnPar.Name = "TTColumnPar";
      TTColumnPar.Resizable = DataGridViewTriState.True;
      TTColumnPar.SortMode = DataGridViewColumnSortMode.Automatic;
      TTColumnPar.Width = 200;
      // 
      // TTColumnValue
      // 
      TTColumnValue.HeaderText = "Value";
      TTColumnValue.Name = "TTColumnValue";
      // 
      // DetectorCombiPage
      // 
      AutoScaleDimensions = new SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(tabControl1);
      Name = "DetectorCombiPage";
      Size = new Size(864, 519);
      HelpRequested += new HelpEventHandler(DetectorCombiPage_HelpRequested);
      tabControl1.ResumeLayout(false);
      tabPageMain.ResumeLayout(false);
      panel1.ResumeLayout(false);
      panel1.PerformLayout();
      grBoxSensor.ResumeLayout(false);
      panelSensorAdvancedPulse.ResumeLayout(false);
      panelSensorAdvancedPulse.PerformLayout();
      ((ISupportInitialize)chart1).EndInit();
      ((ISupportInitialize)ExtPulseGridView).EndInit();
      panelSensorPulse.ResumeLayout(false);
      panelSensorPulse.PerformLayout();
      panelSensorDC.ResumeLayout(false);
      panelSensorDC.PerformLayout();
      tabPageOutput.ResumeLayout(false);
      panel2.ResumeLayout(false);
      panel2.PerformLayout();
      tabPageTTable.ResumeLayout(false);
      ((ISupportInitialize)dataGridViewTT).EndInit();
      ResumeLayout(false);
    }

    /// <summary>
    /// Init extended pulse grid
    /// </summary>
    private void InitializeExtPulseGrid()
    {
      // Row headers hold the 1-based row number.
      ExtPulseGridView.RowHeadersWidth = 50;
      // Disable column sorting
      foreach (DataGridViewColumn column in ExtPulseGridView.Columns)
      {
        // Sorting is off so grid row indices stay aligned with PotentialTrace and the integration
        // marks.
        column.SortMode = DataGridViewColumnSortMode.NotSortable;
      }

      // Set checkbox true and false values
      (ExtPulseGridView.Columns[(int)EPGColumns.Integration] as DataGridViewCheckBoxColumn).TrueValue = true;
      (ExtPulseGridView.Columns[(int)EPGColumns.Integration] as DataGridViewCheckBoxColumn).FalseValue = false;
    }

    /// <summary>
    /// Internal usage (FillExtPulseGridFromData())
    /// </summary>
    /// <param name="Row"></param>
    /// <param name="PulseData"></param>
    private void FillRow(int Row, ref List<PointDM> PulseData)
    {
      (ExtPulseGridView.Rows[Row]).HeaderCell.Value = (Row + 1).ToString();

      // Rows past the end of the data keep only their header number.
      if (Row >= PulseData.Count)
        return;

      DataGridViewTextBoxCell TBCell;
      DataGridViewCheckBoxCell CBCell;

      // Time
      TBCell = ExtPulseGridView.Rows[Row].Cells[(int)EPGColumns.Time] as DataGridViewTextBoxCell;
      // Time and potential are shown with two decimals, so 0.1234 s appears as 0.12, and that
      // rounded text is what later rebuilds read.
      string s = string.Format("{0:F2}", PulseData[Row].X);
      TBCell.Value = s;

      // Potential
      TBCell = (ExtPulseGridView.Rows[Row].Cells[(int)EPGColumns.Potential]) as DataGridViewTextBoxCell;
      s = string.Format("{0:F2}", PulseData[Row].Y);
      TBCell.Value = s;

      // Integration
      CBCell = (ExtPulseGridView.Rows[Row].Cells[(int)EPGColumns.Integration]) as DataGridViewCheckBoxCell;
      // The very TrueValue/FalseValue objects are stored, because the mark tests compare Value
      // with FalseValue by reference.
      CBCell.Value = (PulseData[Row].M) ? CBCell.TrueValue : CBCell.FalseValue;
    }

    /// <summary>
    /// Returns false if the integration selection is not valid
    /// </summary>
    /// <param name="RowMarkerBeg"></param>
    /// <param name="RowMarkerEnd"></param>
    /// <returns></returns>
    private bool GetIntegrationRange(ref int RowMarkerBeg, ref int RowMarkerEnd)
    {
      DataGridViewCheckBoxCell CBCell;

      // Begin is the first marked row and End the last. The last grid row, the new-row
      // placeholder, is not scanned. The result is valid only with exactly two marks; one or three
      // marks return false.
      RowMarkerBeg = RowMarkerEnd = -1;

      int NumRows = ExtPulseGridView.Rows.Count;

      int NumSelected = 0;
      for (int Row = 0; Row < NumRows - 1; Row++)
      {
        CBCell = (ExtPulseGridView.Rows[Row].Cells[(int)EPGColumns.Integration]) as DataGridViewCheckBoxCell;
        bool Selected = (CBCell.Value != CBCell.FalseValue);
        if (Selected)
        {
          NumSelected++;

          if (RowMarkerBeg == -1)
          {
            RowMarkerBeg = Row;
          }
          else
          {
            RowMarkerEnd = Row;
          }
        }
      }

      return ((2 == NumSelected) && (RowMarkerBeg != -1) && (RowMarkerEnd != -1));
    }

    /// <summary>
    /// Fill the extended pulse grid from the PAD2 string
    /// </summary>
    private void FillExtPulseGridFromData()
    {
      try
      {
        // An unparsable PAD2 string returns without touching the grid or the chart.
        List<PointDM> TraceData = new List<PointDM>();

        string PAD2String = TxtBoxPAD2String.Text;

        TPulseSettingsEx Pad2 = new TPulseSettingsEx();
        if (false == TPulseSettingsEx.PAD2FromString(PAD2String, ref Pad2))
          return;

        for (int i = 0; i < Pad2.m_iSteps; i++)
        {
          // Only the two sampling indices are marked; rows between them are not.
          bool M = (i == Pad2.m_iSamplingIndBeg || i == Pad2.m_iSamplingIndEnd);
          PointDM point = new PointDM(Pad2.m_dTsec[i], Pad2.m_dE[i], M);
          TraceData.Add(point);
        }

        // Locked while refilling so RowsAdded and CellValueChanged do not rebuild the PAD2 string
        // from a half-filled grid.
        ExtPulseGridLocked = true;
        ExtPulseGridView.Rows.Clear();
        // Rows.Add(n) raises a single RowsAdded for the whole block, and that handler prepares
        // only the first row of it. FillRow therefore sets every row's cells explicitly.
        int NumRow = TraceData.Count;
        if (NumRow > 0)
          ExtPulseGridView.Rows.Add(NumRow);

        for (int Row = 0; Row < NumRow; Row++)
        {
          FillRow(Row, ref TraceData);
        }

        ExtPulseGridView_UpdateRowHeaders();
        ExtPulseGridLocked = false;

        // The chart is redrawn after unlocking. Unlike the change handler, this also runs for a
        // single row.
        RefreshPotentialTraceFromGrid();
      }
      catch (Exception ex)
      {
        System.Diagnostics.Debugger.Log(0, System.Diagnostics.Debugger.DefaultCategory, ex.Message);
      }
    }


    /// <summary>
    /// Builds the PAD2 string: the number of rows with a time, then one 't_ms#E_mV' field per row,
    /// with '#S' on the integration begin row and '#E' on the end row, each field closed by '!'.
    /// Rows (0.00, 0.10), (0.20, 0.50, marked), (0.40, 0.10, marked) give
    /// 3!0#100!200#500#S!400#100#E!. Returns an empty string when the grid has fewer than 2 rows
    /// (placeholder included), the marks are not exactly two, or a time or potential fails to
    /// parse.
    /// </summary>
    private string PAD2StringFromGrid()
    {
      string Res = "";
      string RowRes = "";
      
      int NumRows = ExtPulseGridView.Rows.Count;

      if (NumRows < 2) return string.Empty; // At least 2 rows is required

      //Retrieve a number of valid steps
      int NumSteps = 0;
      DataGridViewTextBoxCell TBCell;
      String EditedFormattedValue;
      for (int Row = 0; Row < NumRows; Row++)
      {
        TBCell = (ExtPulseGridView.Rows[Row].Cells[(int)EPGColumns.Time]) as DataGridViewTextBoxCell;
        // This reads the text as shown, including an edit in progress, rather than the committed
        // Value.
        EditedFormattedValue = (string)TBCell.EditedFormattedValue;
        if (EditedFormattedValue != string.Empty)
          NumSteps++;
      }
      Res = NumSteps.ToString() + "!";

      double dTimeSec = 0;
      double dVoltage = 0;

      int SamplingBeg = -1;
      int SamplingEnd = -1;
      if (!GetIntegrationRange(ref SamplingBeg, ref SamplingEnd)) return string.Empty;

      for (int Row = 0; Row < NumRows; Row++)
      {
        TBCell = (ExtPulseGridView.Rows[Row].Cells[(int)EPGColumns.Time]) as DataGridViewTextBoxCell;
        EditedFormattedValue = (string)TBCell.EditedFormattedValue;
        if (EditedFormattedValue != string.Empty)
        {
          if (false == double.TryParse(EditedFormattedValue, out dTimeSec)) return string.Empty;  // Incorrect time string

          int TimeMS = CmMisc.RoundValue(dTimeSec * 1000.0);  //nnn - milliseconds
          RowRes = TimeMS.ToString() + "#";  // t(ms)

          TBCell = (ExtPulseGridView.Rows[Row].Cells[(int)EPGColumns.Potential]) as DataGridViewTextBoxCell;
          EditedFormattedValue = (string)TBCell.EditedFormattedValue;
          if (false == double.TryParse(EditedFormattedValue, out dVoltage)) return string.Empty;  // Incorrect potential string
          int VoltageMV = CmMisc.RoundValue(dVoltage * 1000.0);  // mV
          RowRes += VoltageMV.ToString();  // t(ms)#E(mV)

          DataGridViewCheckBoxCell CBCell = (ExtPulseGridView.Rows[Row].Cells[(int)EPGColumns.Integration]) as DataGridViewCheckBoxCell;
          bool Selected = (CBCell.Value != CBCell.FalseValue);
          if ((Selected) && (SamplingBeg == Row)) RowRes += "#S"; // Integration begin
          else if ((Selected) && (SamplingEnd == Row)) RowRes += "#E"; // Integration end

          Res = Res + RowRes + "!" ;
        }
      }

      return Res;
    }

    /// <summary>
    /// Convert PotentialTrace grid to the PAD2 string
    /// </summary>
    private void StoreExtPulseDataFromGrid()
    {
      // An invalid grid leaves the stored PAD2 string unchanged, so the method keeps the last
      // valid profile.
      string PAD2String = PAD2StringFromGrid();
      
      if (string.Empty != PAD2String)
      {
        TxtBoxPAD2String.Text = PAD2String;
      }
    }

    /// <summary>
    /// InitializeChart()
    /// </summary>
    private void InitializeChart()
    {
      // Sets up the single chart area created by InitializeComponent and replaces the designer
      // series with the potential trace. SetXValueRange and SetYValueRange throw unless min < max;
      // the defaults 0..1 and -1..1 satisfy this.
      ChartArea chartArea = chart1.ChartAreas[0];

      chartArea.AxisX.Minimum = dAbsMinX;
      chartArea.AxisX.Maximum = dAbsMaxX;
      chartArea.AxisX.MajorTickMark.Enabled = true;
      chartArea.AxisY.MajorTickMark.Enabled = true;
      chartArea.AxisX.MajorGrid.LineColor = Color.LightGray;
      chartArea.AxisX.MinorTickMark.Enabled = true;
      chartArea.AxisX.MinorTickMark.LineColor = Color.LightGray;
      chartArea.AxisX.MinorGrid.Enabled = false;
      chartArea.AxisX.MinorGrid.LineColor = Color.LightGray;
      chartArea.AxisX.Title = XAxisTitleDefault;

      chartArea.AxisY.MajorGrid.LineColor = Color.LightGray;
      chartArea.AxisY.Minimum = dAbsMinY;
      chartArea.AxisY.Maximum = dAbsMaxY;
      // These intervals only last until RefreshPotentialTrace builds a new area with steps from
      // CalcAxes.
      chartArea.AxisY.MajorTickMark.Interval = 100.0;
      chartArea.AxisY.MinorTickMark.Enabled = true;
      chartArea.AxisY.MinorTickMark.Interval = 20.0;
      chartArea.AxisY.MinorTickMark.LineColor = Color.LightGray;
      chartArea.AxisY.MinorGrid.Enabled = false;
      chartArea.AxisY.MinorGrid.LineColor = Color.LightGray;
      chartArea.AxisY.Title = YAxisTitleDefault;

      // Init cursor
      chartArea.CursorX.LineColor = Color.DarkBlue;
      chartArea.CursorX.LineWidth = 1;
      chartArea.CursorX.LineDashStyle = ChartDashStyle.Dash;

      SetXValueRange(dAbsMinX, dAbsMaxX);
      SetYValueRange(dAbsMinY, dAbsMaxY);

      chart1.Series.Clear();
      AddPotentialTrace();
    }

    /// <summary>
    /// RefreshPotentialTrace()
    /// </summary>
    private void RefreshPotentialTrace()
    {
      // An empty trace leaves the chart as it is.
      if (PotentialTrace.Count < 1) return;

      // Removing the series here and the chart area below rebuilds the whole chart on each call,
      // so no old trace or integration overlay survives.
      chart1.Series.Clear();

      for (int i = 0; i < PotentialTrace.Count; i++)
      {
        PointDM p = PotentialTrace[i];

        if (i == 0)
        {
          dAbsMinX = dAbsMaxX = p.X;
          dAbsMinY = dAbsMaxY = p.Y;
        }
        else
        {
          // else-if is enough here: once the first point sets both limits, no point can be below
          // the minimum and above the maximum at once.
          if (dAbsMinX > p.X) dAbsMinX = p.X;
          else if (dAbsMaxX < p.X) dAbsMaxX = p.X;

          if (dAbsMinY > p.Y) dAbsMinY = p.Y;
          else if (dAbsMaxY < p.Y) dAbsMaxY = p.Y;
        }
      }

      // Avoid undefined chart ranges
      if (Math.Abs(dAbsMaxX - dAbsMinX) < 1E-09)
      {
        // if the calculated minX and maxX values are too low 
        dAbsMinX = dAbsMinX - 0.5;
        // A single time value gets a span of 1 centred on it, which also keeps CalcAxes away from
        // a zero interval.
        dAbsMaxX = dAbsMaxX + 0.5;
      }

      if (Math.Abs(dAbsMaxY - dAbsMinY) < 1E-09)
      {
        // if the calculated minY and maxY values are too low
        dAbsMinY = dAbsMinY - 0.5;
        // For example, all potentials at 0.2 V give a Y range of -0.3 to 0.7 V.
        dAbsMaxY = dAbsMaxY + 0.5;
      }

      // Calculate min and max for X
      HLP_TYPE Hlp = new HLP_TYPE();
      // Hlp is reset before each axis so step values from X do not carry over into Y.
      Hlp.Reset();
      CalcAxes(dAbsMinX, dAbsMaxX, ref Hlp);

      // Remove previous chart
      chart1.ChartAreas.Clear();

      // Create new chart using recalculated min and max for X 
      ChartArea chartArea1 = new ChartArea();

      // Init X
      chartArea1.AxisX.Minimum = dAbsMinX;
      chartArea1.AxisX.Maximum = dAbsMaxX;
      chartArea1.AxisX.MajorTickMark.Enabled = true;
      chartArea1.AxisX.MajorGrid.LineColor = Color.LightGray;
      chartArea1.AxisX.MinorTickMark.Enabled = true;
      chartArea1.AxisX.MinorTickMark.LineColor = Color.LightGray;
      chartArea1.AxisX.MinorGrid.Enabled = false;
      chartArea1.AxisX.MinorGrid.LineColor = Color.LightGray;
      chartArea1.AxisX.Title = XAxisTitleDefault;

      // Init Y
      chartArea1.AxisY.Minimum = dAbsMinY;
      chartArea1.AxisY.Maximum = dAbsMaxY;
      chartArea1.AxisY.MajorTickMark.Enabled = true;
      chartArea1.AxisY.MajorTickMark.Interval = 100.0;
      chartArea1.AxisY.MajorGrid.LineColor = Color.LightGray;
      chartArea1.AxisY.MinorTickMark.Enabled = true;
      chartArea1.AxisY.MinorTickMark.Interval = 20.0;
      chartArea1.AxisY.MinorTickMark.LineColor = Color.LightGray;
      chartArea1.AxisY.MinorGrid.Enabled = false;
      chartArea1.AxisY.MinorGrid.LineColor = Color.LightGray;
      chartArea1.AxisY.Title = YAxisTitleDefault;

      // Init cursor
      chartArea1.CursorX.LineColor = Color.DarkBlue;
      chartArea1.CursorX.LineWidth = 1;
      chartArea1.CursorX.LineDashStyle = ChartDashStyle.Dash;

      // Tune X axis
      chartArea1.AxisX.MinorTickMark.Interval = Hlp.LStep;
      chartArea1.AxisX.MajorTickMark.Interval = Hlp.GStep;
      // The offset moves the first major tick to the next multiple of GStep above the minimum.
      // Example: min 0.05 and GStep 0.1 give 0.05 / 0.1 + 1 = 1.5, truncated to 1; the offset is
      // 0.1 - 0.05 = 0.05, so the first tick falls at 0.1. A minimum already on a multiple gets
      // offset 0.
      double chklbeg = (dAbsMinX % Hlp.GStep == 0) ? dAbsMinX / Hlp.GStep : (dAbsMinX / Hlp.GStep) + 1; // Round value in full number
      int ilbeg = (int)chklbeg;
      double dInterval = (dAbsMinX % Hlp.GStep == 0) ? 0 : (ilbeg * Hlp.GStep) - dAbsMinX;
      chartArea1.AxisX.MajorTickMark.IntervalOffset = dInterval;

      // Grid lines and labels reuse the tick interval and offset so all three line up.
      chartArea1.AxisX.MajorGrid.Interval = chartArea1.AxisX.MajorTickMark.Interval;
      chartArea1.AxisX.MajorGrid.IntervalOffset = chartArea1.AxisX.MajorTickMark.IntervalOffset;
      chartArea1.AxisX.LabelStyle.Interval = chartArea1.AxisX.MajorTickMark.Interval;
      chartArea1.AxisX.LabelStyle.IntervalOffset = chartArea1.AxisX.MajorTickMark.IntervalOffset;

      // Calculate min and max for Y
      Hlp.Reset();
      CalcAxes(dAbsMinY, dAbsMaxY, ref Hlp);

      // Init Y
      chartArea1.AxisY.MajorTickMark.Interval = Hlp.GStep;
      chartArea1.AxisY.MinorTickMark.Interval = Hlp.LStep;
      chklbeg = (dAbsMinY % Hlp.GStep == 0) ? dAbsMinY / Hlp.GStep : (dAbsMinY / Hlp.GStep) + 1; // Round value in full number
      ilbeg = (int)chklbeg;
      dInterval = (dAbsMinY % Hlp.GStep == 0) ? 0 : (ilbeg * Hlp.GStep) - dAbsMinY;
      chartArea1.AxisY.MajorTickMark.IntervalOffset = dInterval;
      chartArea1.AxisY.MajorGrid.Interval = chartArea1.AxisY.MajorTickMark.Interval;
      chartArea1.AxisY.MajorGrid.IntervalOffset = chartArea1.AxisY.MajorTickMark.IntervalOffset;
      chartArea1.AxisY.LabelStyle.Interval = chartArea1.AxisY.MajorTickMark.Interval;
      chartArea1.AxisY.LabelStyle.IntervalOffset = chartArea1.AxisY.MajorTickMark.IntervalOffset;
      /////////////////////////////

      // Add chart
      chart1.ChartAreas.Add(chartArea1);

      // The potential series is added last so callers can lay the red integration series on top
      // afterwards.
      AddPotentialTrace();
    }

    /// <summary>
    /// Retrieve x and y data from a grid to an array
    /// </summary>
    private void GetTraceFromGrid(ref List<PointDM> Trace)
    {
      // Unlike PAD2StringFromGrid, this never fails. Rows without a time, the placeholder among
      // them, are skipped. An unparsable time or potential becomes 0, because TryParse clears its
      // output on failure.
      Trace.Clear();

      int NumRow = ExtPulseGridView.Rows.Count;
      bool M = false;
      double dTime = 0.0;
      double dVoltage = 0.0;

      for (int Row = 0; Row < NumRow; Row++)
      {
        DataGridViewTextBoxCell TBCell = (ExtPulseGridView.Rows[Row].Cells[(int)EPGColumns.Time]) as DataGridViewTextBoxCell;
        String EditedFormattedValue = (string)TBCell.EditedFormattedValue;
        if (EditedFormattedValue != string.Empty)
        {
          double.TryParse(EditedFormattedValue, out dTime);

          TBCell = (ExtPulseGridView.Rows[Row].Cells[(int)EPGColumns.Potential]) as DataGridViewTextBoxCell;
          EditedFormattedValue = (string)TBCell.EditedFormattedValue;
          double.TryParse(EditedFormattedValue, out dVoltage);

          DataGridViewCheckBoxCell CBCell = (ExtPulseGridView.Rows[Row].Cells[(int)EPGColumns.Integration]) as DataGridViewCheckBoxCell;
          M = (CBCell.Value != CBCell.FalseValue);

          PointDM p = new PointDM(dTime, dVoltage, M);
          Trace.Add(p);
        }
      }
    }

    /// <summary>
    /// Refreshes the Trace from the grid content and Trace's refreshing
    /// </summary>
    private void RefreshPotentialTraceFromGrid()
    {
      // Rebuilds PotentialTrace from the grid, redraws it, then overlays the segment between the
      // two integration marks in red.
      PotentialTrace.Clear();

      int NumRow = ExtPulseGridView.Rows.Count;
      bool M = false;
      double dTime = 0.0;
      double dVoltage = 0.0;

      int SamplingBeg = -1;
      int SamplingEnd = -1;

      for (int Row = 0; Row < NumRow; Row++)
      {
        DataGridViewTextBoxCell TBCell = (ExtPulseGridView.Rows[Row].Cells[(int)EPGColumns.Time]) as DataGridViewTextBoxCell;
        String EditedFormattedValue = (string)TBCell.EditedFormattedValue;
        if (EditedFormattedValue != string.Empty)
        {
          double.TryParse(EditedFormattedValue, out dTime);

          TBCell = (ExtPulseGridView.Rows[Row].Cells[(int)EPGColumns.Potential]) as DataGridViewTextBoxCell;
          EditedFormattedValue = (string)TBCell.EditedFormattedValue;
          double.TryParse(EditedFormattedValue, out dVoltage);

          DataGridViewCheckBoxCell CBCell = (ExtPulseGridView.Rows[Row].Cells[(int)EPGColumns.Integration]) as DataGridViewCheckBoxCell;
          M = (CBCell.Value != CBCell.FalseValue);

          PointDM p = new PointDM(dTime, dVoltage, M);
          PotentialTrace.Add(p);
          if (M)
          {
            // The first mark becomes Begin and every later mark overwrites End, so with three
            // marks End is the last. Both are indexes into PotentialTrace.
            if (SamplingBeg == -1)
            {
              SamplingBeg = PotentialTrace.Count - 1;
            }
            else
            {
              SamplingEnd = PotentialTrace.Count - 1;
            }
          }
        }
      }

      RefreshPotentialTrace();

      // Refresh the red integration trace
      IntegrationTrace.Clear();
      // SamplingBeg and SamplingEnd index PotentialTrace, which skips rows without a time. No
      // overlay is drawn unless End lies after Begin.
      if (SamplingBeg >= 0 && SamplingEnd > SamplingBeg)
      {
        for (int i = SamplingBeg; i <= SamplingEnd; i++)
        {
          IntegrationTrace.Add(PotentialTrace[i]);
        }

        AddIntegrationTrace();
      }
    }

    /// <summary>
    /// Add content of the PotentialTrace to the chart
    /// </summary>
    private void AddPotentialTrace()
    {
      // Configure series
      Series series = new Series();

      // Each call adds a new series, so callers clear chart1.Series first to avoid stacked copies.
      series.ChartType = SeriesChartType.Line;
      series.Color = Color.DarkBlue;
      chart1.Series.Add(series);
      int sInd = chart1.Series.Count - 1;

      // Load Trace
      for (int i = 0; i < PotentialTrace.Count; i++)
        chart1.Series[sInd].Points.AddXY(PotentialTrace[i].X, PotentialTrace[i].Y);
    }

    /// <summary>
    /// Add content of the IntegrationTrace to the chart
    /// </summary>
    private void AddIntegrationTrace()
    {
      // Configure series
      Series series = new Series();

      // Drawn wider and after the potential series so it stays visible on top of the blue line.
      series.ChartType = SeriesChartType.Line;
      series.Color = Color.Red;
      series.BorderWidth = 2;
      chart1.Series.Add(series);
      int sInd = chart1.Series.Count - 1;

      // Load Trace
      for (int i = 0; i < IntegrationTrace.Count; i++)
        chart1.Series[sInd].Points.AddXY(IntegrationTrace[i].X, IntegrationTrace[i].Y);
    }

    /// <summary>
    /// Writes straight to the first chart area. min must be strictly below max, otherwise
    /// ArgumentException is thrown.
    /// </summary>
    public void SetXValueRange(double xMinValue, double xMaxValue)
    {
      if (xMinValue >= xMaxValue)
        throw new ArgumentException("The minimum value has to be less than the maximum value.");

      ChartArea chartArea = chart1.ChartAreas[0];
      chartArea.AxisX.Minimum = xMinValue;
      chartArea.AxisX.Maximum = xMaxValue;
    }

    /// <summary>
    /// Limits are scaled by yScalingFactor and widened to whole numbers, so -0.3..0.5 with factor 1
    /// becomes -1..1. Equal limits that are already whole, such as 2..2, throw.
    /// </summary>
    public void SetYValueRange(double yMinValue, double yMaxValue)
    {
      // min and max limits should be integer numbers, otherwise the chart can be displayed wrong
      yMinValue = Math.Floor(yMinValue * yScalingFactor); // Cut all digits after the floating point
      yMaxValue = Math.Ceiling(yMaxValue * yScalingFactor); // Summarize by 1

      if (yMinValue >= yMaxValue)
        throw new ArgumentException("The minimum value has to be less than the maximum value.");

      ChartArea chartArea = chart1.ChartAreas[0];
      chartArea.AxisY.Minimum = yMinValue;
      chartArea.AxisY.Maximum = yMaxValue;
    }

    /// <summary>
    /// Click on 'Cell|Pulse mode|Ext Pulse Mode|PAD2 Profile' gives a chance to build the specific perodic signal grid fro debugging purposes only
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnPAD2Profile_Click(object sender, EventArgs e)
    {
      // Loads a fixed twelve-point profile; the button is hidden in the designer.
      try
      {
        // Save to grid
        PointDM[] PotentialTraceArr = new PointDM[] { 
          new PointDM(0.0, -0.2, false),
          new PointDM(0.04, -0.2, false),  
          new PointDM(0.05, 0.0, false),
          new PointDM(0.21, 0.0, true),
          new PointDM(0.22, 0.22, false),
          new PointDM(0.46, 0.22, false),
          new PointDM(0.47, 0.0, false),
          new PointDM(0.56, 0.0, true),
          new PointDM(0.57, -2.0, false),
          new PointDM(0.58, -2.0, false),
          new PointDM(0.59, 0.6, false),
          new PointDM(0.6, -0.2, false)
        };

        List<PointDM> TraceData = new List<PointDM>();
        for (int i = 0; i < PotentialTraceArr.Length; i++)
        {
          TraceData.Add(PotentialTraceArr[i]);
        }

        // Nothing rebuilds the PAD2 string here, so the stored method is unchanged until the next
        // grid edit or page leave.
        ExtPulseGridLocked = true;
        ExtPulseGridView.Rows.Clear();
        int NumRow = PotentialTraceArr.Length;
        ExtPulseGridView.Rows.Add(NumRow);

        for (int Row = 0; Row < NumRow; Row++)
        {
          FillRow(Row, ref TraceData);
        }

        ExtPulseGridLocked = false;

        // Refresh the blue potential trace
        PotentialTrace.Clear();
        for (int i = 0; i < PotentialTraceArr.Length; i++)
        {
          PotentialTrace.Add(PotentialTraceArr[i]);
        }

        RefreshPotentialTrace();

        // Refresh the red integration trace
        IntegrationTrace.Clear();
        // Indices 3 to 7 are the rows marked at 0.21 s and 0.56 s, so the red segment runs from
        // mark to mark.
        for (int i = 3; i < 8; i++)
        {
          IntegrationTrace.Add(PotentialTraceArr[i]);
        }

        AddIntegrationTrace();
      }
      catch (Exception ex)
      {
        System.Diagnostics.Debugger.Log(0, System.Diagnostics.Debugger.DefaultCategory, ex.Message);
      }

      // Allow Panel to Switch ChBCellOn between checked - unchecked
      ChBCellOn.ThreeState = false;
      ChkBExtPulseMode.ThreeState = false;
    }

    /// <summary>
    /// Handler of 'CellLeave' event of the the extended pulse grid - is used to refresh the PAD String
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ExtPulseGridView_CellLeave(object sender, DataGridViewCellEventArgs e)
    {
      // EndEdit commits the pending text first, so the rebuild below and CellValueChanged see the
      // new value.
      ExtPulseGridView.EndEdit();

      // Only leaving a time cell rebuilds here; potential and mark edits reach the PAD2 string
      // through CellValueChanged.
      if (0 == e.ColumnIndex)
      {
        // Refresh the PAD String
        String PAD2String = PAD2StringFromGrid();
        if (string.Empty != PAD2String)
        {
          TxtBoxPAD2String.Text = PAD2String;
        }
      }
    }

    /// <summary>
    /// Returns false if the selection is not valid
    /// </summary>
    /// <returns></returns>
    private bool IntegrationSelectionValid()
    {
      // Counts marks on all rows except the placeholder. Exactly two are required, wherever they
      // are.
      int NumRows = ExtPulseGridView.Rows.Count;

      int NumSelected = 0;
      for (int Row = 0; Row < NumRows - 1; Row++)
      {
        DataGridViewCheckBoxCell CBCell = (ExtPulseGridView.Rows[Row].Cells[(int)EPGColumns.Integration]) as DataGridViewCheckBoxCell;
        bool Selected = (CBCell.Value != CBCell.FalseValue);
        if (Selected)
        {
          NumSelected++;
        }
      }

      return (2 == NumSelected);
    }

    /// <summary>
    /// Validate the grid data
    /// </summary>
    /// <param name="errorMessage"></param>
    /// <returns></returns>
    private bool ValidateExtPulseGrid(ref string errorMessage)
    {
      // The last row is the new-row placeholder and is never checked.
      int RowCount = ExtPulseGridView.Rows.Count;

      double dBindValue = 0;
      double dTimeDuration = 0;
      try
      {
        // rows, except the last one, which is only for displaying the new row
        for (int row = 0; row < RowCount - 1; row++)
        {
          //Check Time cell
          DataGridViewTextBoxCell CurrentCell = (DataGridViewTextBoxCell)ExtPulseGridView.Rows[row].Cells[(int)EPGColumns.Time];
          string cellBindValue = (string)CurrentCell.EditedFormattedValue;

          if (false == double.TryParse(cellBindValue, out dTimeDuration))
          {
            errorMessage = string.Format("Extended pulse grid, line {0}: invalid Duration t[s] ('{1}') input", row + 1, cellBindValue);
            return false;
          }
          // Each time must lie in 0..4 s. Rows need not be in time order, since the file save
          // sorts them.
          if (dTimeDuration < 0.0 || dTimeDuration > TPulseSettingsEx.cdTMaxSec)
          {
            errorMessage = string.Format("Extended pulse grid, line {0}: invalid time t[s] ('{1:F2}').\nPlease enter the value between {2:F2} and {3:F2} sec.", row + 1, dTimeDuration, 0.0, TPulseSettingsEx.cdTMaxSec);
            return false;
          }

          //Check Potential cell
          CurrentCell = (DataGridViewTextBoxCell)ExtPulseGridView.Rows[row].Cells[(int)EPGColumns.Potential];
          cellBindValue = (string)CurrentCell.EditedFormattedValue;

          if (false == double.TryParse(cellBindValue, out dBindValue))
          {
            errorMessage = string.Format("Extended pulse grid, line {0}: invalid Potential E[V] ('{1}') input", row + 1, cellBindValue);
            return false;
          }

          // The potential limit comes from IsPotentialValid for the detector type. The message
          // quotes ±4.9 V for ROXY and ±2.5 V otherwise.
          if (false == TCellSettings.IsPotentialValid(m_DecadeDetectorType, dBindValue))
          {
            errorMessage = string.Format("Extended pulse grid, line {0}: invalid Potential E[V] ('{1:F2}').\nPlease enter the value between {2:F2} and {3:F2} V.",
              row + 1, dBindValue, (m_DecadeDetectorType == DecadeDetectorType.eRoxy) ? -TCellSettings.cdRoxyPotentialLimit : -TCellSettings.cdPotentialLimit, (m_DecadeDetectorType == DecadeDetectorType.eRoxy) ? TCellSettings.cdRoxyPotentialLimit : TCellSettings.cdPotentialLimit);
            return false;
          }
        }

        //------check if there are two rows contains a same data (potential or time)-------
        double nextRowTime = 0;
        double nowRowTime = 0;

        // Every pair of data rows is compared; times closer than 0.001 s count as equal.
        for (int row = 0; row < RowCount - 2; row++)
        {
          //Check Time cell
          DataGridViewTextBoxCell CurrentCell = (DataGridViewTextBoxCell)ExtPulseGridView.Rows[row].Cells[(int)EPGColumns.Time];
          string cellBindValue = (string)CurrentCell.EditedFormattedValue;
          double.TryParse(cellBindValue, out nowRowTime);

          for (int nextRow = row + 1; nextRow < RowCount - 1; nextRow++)
          {
            CurrentCell = (DataGridViewTextBoxCell)ExtPulseGridView.Rows[nextRow].Cells[(int)EPGColumns.Time];
            cellBindValue = (string)CurrentCell.EditedFormattedValue;
            double.TryParse(cellBindValue, out nextRowTime);

            if (Math.Abs(nextRowTime - nowRowTime) < TPulseSettingsEx.cdTMinDiffSec)
            {
              errorMessage = string.Format("Invalid extended pulse grid.\nTwo or more lines have same time.\nThe minimum time difference between two lines must be {0:F2} sec.", 0.01);
              return false;
            }
          }
        }

        // Check if the user has selected 2 cells excluding the last one
        if (false == IntegrationSelectionValid())
        {
          errorMessage = String.Format("Invalid extended pulse grid.\nPlease specify undoubtedly both begin and end of integration.");
          return false;
        }
      }
      catch (Exception ex)
      {
        System.Diagnostics.Debugger.Log(0, System.Diagnostics.Debugger.DefaultCategory, ex.Message);
      }

      return true;
    }



    /// <summary>
    /// Not used
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void panelSensorAdvancedPulse_Enter(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Open wave form file
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnOpenPulseTable_Click(object sender, EventArgs e)
    {
      // Profiles are kept in a fixed sub-folder of the common application data folder, which is
      // created on first use.
      string CurrentDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Cymetra";

      // Create the specific sub-irectory if neccessary
      if (!Directory.Exists(CurrentDir))
        Directory.CreateDirectory(CurrentDir);

      using (OpenFileDialog InputFileDlg = new OpenFileDialog())
      {
        InputFileDlg.InitialDirectory = CurrentDir;
        InputFileDlg.Title = "Open DECADE Waveform file";
        InputFileDlg.Filter = "Waveform files (*.txt)|*.txt|All files (*.*)|*.*";
        InputFileDlg.FilterIndex = 1;
        InputFileDlg.RestoreDirectory = true;

        if (InputFileDlg.ShowDialog() == DialogResult.OK)
        {
          try
          {
            Stream infile = InputFileDlg.OpenFile();
            using (StreamReader sfile = new StreamReader(infile))
            {
              // Advance read of the whole text file
              string textFileContent = sfile.ReadToEnd();
              // The magic string may appear anywhere in the text; only files that contain it are
              // read.
              if (textFileContent.IndexOf(MagicString) < 0)
              {
                CmError.ShowError("Invalid Profile file.");
                return;
              }
              // Assumes the magic line ends in \r\n, as the save writes it. After removal the text
              // starts with the description line.
              textFileContent = textFileContent.Replace(MagicString + "\r\n", "");

              // Windows end of line is '\r\n'
              // Linux end of line is '\n'
              textFileContent = textFileContent.Replace("\r\n", "\n");

              char[] newlinebuffer = { '\n' };
              string[] parts = textFileContent.Split(newlinebuffer);

              int NumLines = parts.Length;
              //Delete empty string if any
              if (String.Empty == parts[NumLines - 1])
              {
                // A file that ends in a line break leaves one empty last part, which is dropped.
                NumLines--;
              }

              // After the magic line is removed, parts[0] is the description, parts[1] the
              // coordinate count and parts[2] the blank line, so data starts at index 3. The count
              // line is not used; the number of lines decides the row count.
              int Datastartlineindex = 3;

              if (NumLines > Datastartlineindex)
              {
                PointDM[] TraceData = new PointDM[NumLines - Datastartlineindex];
                for (int i = Datastartlineindex; i < NumLines; i++)
                {
                  //Always use XX.XX format only
                  NumberFormatInfo numberformatinfo = new CultureInfo(CultureInfo.CurrentCulture.Name).NumberFormat;
                  // Both '.' and ',' become the current culture's separator before parsing, so
                  // files from either locale read the same. A value may therefore contain no
                  // grouping separator.
                  string decimal_separator = numberformatinfo.NumberDecimalSeparator;
                  parts[i] = parts[i].Replace(".", decimal_separator);
                  parts[i] = parts[i].Replace(",", decimal_separator);

                  // Fields are tab-separated: time in ms, potential in mV, and an optional third
                  // field '1' that marks an integration point. Unparsable numbers become 0.
                  string[] words = parts[i].Split('\t');
                  // Lines with fewer than two fields leave their array entry unset.
                  if (words.Length >= 2)
                  {
                    bool M = false;
                    double time = 0.0;
                    double voltage = 0.0;
                    double.TryParse(words[0], out time);
                    double.TryParse(words[1], out voltage);
                    if (words.Length == 3)
                    {
                      M = ("1" == words[2]);
                    }
                    // Example: '210.00\t0.00\t1' gives t 0.21 s, E 0 V, marked.
                    PointDM point = new PointDM(time / 1000.0, voltage / 1000.0, M);
                    TraceData[i - Datastartlineindex] = point;
                  }
                }

                NumLines = NumLines - Datastartlineindex;

                List<PointDM> TraceDataList = new List<PointDM>();
                for (int i = 0; i < NumLines; i++)
                {
                  TraceDataList.Add(TraceData[i]);
                }

                int NumRows = NumLines;

                // Fill table
                ExtPulseGridLocked = true;
                ExtPulseGridView.Rows.Clear();
                // Rows.Add throws for zero rows; the NumLines > 3 check above ensures at least one
                // row.
                ExtPulseGridView.Rows.Add(NumRows);

                for (int Row = 0; Row < NumRows; Row++)
                {
                  FillRow(Row, ref TraceDataList);
                }

                ExtPulseGridView_UpdateRowHeaders();

                ExtPulseGridLocked = false;

                // Refresh the PotentialTrace chart using the grid data
                // There is no potential trace refresh if the grid is empty (number of rows = 2)
                if (ExtPulseGridView.Rows.Count > 2)
                  RefreshPotentialTraceFromGrid();

                // Rows added under the lock do not mark the method changed, so it is marked here.
                // The PAD2 string itself is rebuilt later, on the next grid edit or page leave.
                m_editMethod.SetModified();
              }

              // Allow Panel to Switch ChBCellOn between checked - unchecked
              ChBCellOn.ThreeState = false;
              ChkBExtPulseMode.ThreeState = false;
            }
          }
          catch (Exception ex)
          {
            System.Diagnostics.Debugger.Log(0, System.Diagnostics.Debugger.DefaultCategory, ex.Message);
          }
        }
      }
    }

    /// <summary>
    /// Click on 'Cell|Pulse mode|Ext Pulse Mode|Save' button
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnSavePulseTable_Click(object sender, EventArgs e)
    {
      // The grid must pass the same checks as on method validation before a file is written.
      string sout = string.Empty;

      String errorMessage = "";
      if (false == ValidateExtPulseGrid(ref errorMessage))
      {
        CmError.ShowError(errorMessage);
        return;
      }

      string CurrentDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Cymetra";

      // Create the specific sub-irectory if neccessary
      if (!Directory.Exists(CurrentDir))
        Directory.CreateDirectory(CurrentDir);

      using (SaveFileDialog saveFileDialog1 = new SaveFileDialog())
      {
        saveFileDialog1.InitialDirectory = CurrentDir;
        saveFileDialog1.Title = "Save DECADE Waveform file";
        saveFileDialog1.CheckPathExists = true;
        saveFileDialog1.Filter = "Waveform files (*.txt)|*.txt|All files (*.*)|*.*";
        saveFileDialog1.FilterIndex = 1;
        saveFileDialog1.RestoreDirectory = true;

        if (saveFileDialog1.ShowDialog() == DialogResult.OK)
        {
          sout = saveFileDialog1.FileName;

          List<PointDM> TraceData = new List<PointDM>();

          GetTraceFromGrid(ref TraceData);

          StreamWriter outfile = null;
          try
          {
            outfile = File.CreateText(sout);
            // The header lines mirror what btnOpenPulseTable skips: magic line, description,
            // coordinate count, blank line.
            outfile.Write(MagicString + "\r\n");
            outfile.Write("Description: " + "\r\n");
            outfile.Write("Waveform coordinates " + TraceData.Count.ToString() + "\r\n");
            outfile.Write("\r\n");

            String Line3 = "";

            // Save the PAD2 wave form in ms, mV
            List<PointDM> PotentialTrace = new List<PointDM>();
            // This local list hides the PotentialTrace field, so saving never changes the chart
            // data. TraceData above only supplies the count.
            GetTraceFromGrid(ref PotentialTrace);

            // Sort potential trace by t ascending
            ListComparerDM comparer = new ListComparerDM();
            // Rows are written in the order ListComparerDM gives, not in grid order.
            PotentialTrace.Sort(comparer);

            for (int i = 0; i < PotentialTrace.Count; i++)
            {
              PointDM point = PotentialTrace[i];
              if (point.M)
              {
                // Values are written in ms and mV with two decimals in the current culture. For
                // example, 0.21 s, 0 V, marked gives '210.00\t0.00\t1', or '210,00' under a comma
                // locale; the reader accepts both.
                Line3 = string.Format("{0:F2}\t{1:F2}\t1\r\n", CmMisc.RoundValue(PotentialTrace[i].X * 1000), CmMisc.RoundValue(PotentialTrace[i].Y * 1000));
              }
              else
              {
                Line3 = string.Format("{0:F2}\t{1:F2}\r\n", CmMisc.RoundValue(PotentialTrace[i].X * 1000), CmMisc.RoundValue(PotentialTrace[i].Y * 1000));
              }

              outfile.Write(Line3);
            }

          }
          catch (Exception ex)
          {
            CmError.ShowError(ex.Message);
          }
          finally
          {
            if (outfile != null)
              outfile.Close();
          }
        }
      }
    }

    /// <summary>
    /// Click on 'Cell|Pulse mode|Ext Pulse Mode|New' profile button - clear table
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnNewPulseTable_Click(object sender, EventArgs e)
    {
      // After confirmation the grid is reloaded from the stored PAD2 string. Only an invalid
      // string leaves the grid empty with a flat two-point trace.
      if (DialogResult.No == MessageBox.Show("The current profile table will be cleared.\nAre you sure?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
      {
        return;
      }

      String PAD2String = TxtBoxPAD2String.Text;

      TPulseSettingsEx Pad2 = new TPulseSettingsEx();
      TPulseSettingsEx.PAD2FromString(PAD2String, ref Pad2);

      // Clear grid
      ExtPulseGridLocked = true;
      ExtPulseGridView.Rows.Clear();
      ExtPulseGridLocked = false;

      // Clear trace
      PotentialTrace.Clear();
      IntegrationTrace.Clear();

      if (Pad2.m_bValid == 0)
      {
        PointDM point = new PointDM(0.0, 0.0, false);
        PotentialTrace.Add(point);
        point = new PointDM(0.01, 0.0, false);
        PotentialTrace.Add(point);
      }
      else
      {
        for (int i = 0; i < Pad2.m_iSteps; i++)
        {
          // Rows between the begin and end index, both included, also go into the red trace.
          bool M = (Pad2.m_iSamplingIndBeg == i || Pad2.m_iSamplingIndEnd == i);
          PointDM point = new PointDM(Pad2.m_dTsec[i], Pad2.m_dE[i], M);
          PotentialTrace.Add(point);


          // Refresh the red integration trace
          if (i >= Pad2.m_iSamplingIndBeg && i <= Pad2.m_iSamplingIndEnd)
            IntegrationTrace.Add(point);
        }

        // Fill the grid with the values from the PotentialTrace
        int NumRow = Pad2.m_iSteps;
        ExtPulseGridLocked = true;
        ExtPulseGridView.Rows.Clear();
        ExtPulseGridView.Rows.Add(NumRow);

        for (int Row = 0; Row < NumRow; Row++)
        {
          FillRow(Row, ref PotentialTrace);
        }

        ExtPulseGridView_UpdateRowHeaders();

        ExtPulseGridLocked = false;
      }

      try
      {
        // With an invalid PAD2 string IntegrationTrace is empty, so an empty red series is added.
        RefreshPotentialTrace(); // Fill graph from the PotentialTrace
        AddIntegrationTrace();
      }
      catch (Exception ex)
      {
        System.Diagnostics.Debugger.Log(0, System.Diagnostics.Debugger.DefaultCategory, ex.Message);
      }

      m_editMethod.SetModified();
    }

    /// <summary>
    /// Updates grid row headers when grid rows are added or removed
    /// </summary>
    private void ExtPulseGridView_UpdateRowHeaders()
    {
      // Renumbers all rows, the placeholder included. This is needed after block adds, since
      // RowsAdded numbers only the first row of a block.
      for (int i = 0; i < ExtPulseGridView.Rows.Count; i++)
      {
        ExtPulseGridView.Rows[i].HeaderCell.Value = (i+1).ToString();
      }
    }

    /// <summary>
    /// Handler for cell value change in the extended pulse grid
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ExtPulseGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      // While the grid is locked, programmatic fills change cells without redrawing or rebuilding.
      if (!ExtPulseGridLocked)
      {
        // More than two rows means at least two data rows besides the placeholder. With fewer, the
        // chart keeps its last drawing.
        if (ExtPulseGridView.Rows.Count > 2)
          RefreshPotentialTraceFromGrid();
        
          // Refresh the PAD String
        String PAD2String = PAD2StringFromGrid();
        // The PAD2 string is rebuilt on every committed edit; an invalid grid keeps the last valid
        // string.
        if (string.Empty != PAD2String)
        {
          TxtBoxPAD2String.Text = PAD2String;
        }
      }
    }

    /// <summary>
    /// Handler for rows adding to the extended pulse grid
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ExtPulseGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
    {
      //Uncheck added check cell 
      int Row = e.RowIndex;
      // For a block add only the first new row is handled here; callers number and fill the
      // others.
      ExtPulseGridView.Rows[Row].HeaderCell.Value = (Row+1).ToString();
      DataGridViewCheckBoxCell CheckBoxCell = (ExtPulseGridView.Rows[Row].Cells[(int)EPGColumns.Integration]) as DataGridViewCheckBoxCell;
      // Each new row, the placeholder included, starts unmarked with the FalseValue object itself,
      // which the reference comparisons rely on.
      CheckBoxCell.Value = CheckBoxCell.FalseValue;

      if (!ExtPulseGridLocked)
      {
        // Refresh the PAD String
        String PAD2String = PAD2StringFromGrid();
        if (string.Empty != PAD2String)
        {
          TxtBoxPAD2String.Text = PAD2String;
        }
      }
    }

    /// <summary>
    /// Handler for rows removing from the extended pulse grid
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ExtPulseGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
    {
      if (!ExtPulseGridLocked)
      {
        // Refresh the PAD String
        String PAD2String = PAD2StringFromGrid();
        if (string.Empty != PAD2String)
        {
          TxtBoxPAD2String.Text = PAD2String;
        }
      }
    }

    /// <summary>
    /// Error handler for the extended pulse grid
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ExtPulseGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
    {
      // Handling DataError keeps the grid from showing its own error dialog; the error is only
      // logged to an attached debugger.
      string msg = string.Format("ExtPulseGridView_DataError: Column {0}, Row {1}: Error {2}", e.ColumnIndex, e.RowIndex, e.Exception);
      System.Diagnostics.Debugger.Log(0, System.Diagnostics.Debugger.DefaultCategory, msg);
    }

    /// <summary>
    /// Handler when PAD2 string is changed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtBoxPAD2String_TextChanged(object sender, EventArgs e)
    {
      // After switching to the 'Cell|Ext Pulse' panel we should fill grid from the design-time data if they are displayed first time.
      // After initializing form controls fire the OnEnter event for the ExtPulse panel to refresh the data
      if (!ExtPulseGridFirstUpdate)
      {
        // This runs once only. Later changes of the PAD2 string, including those caused by grid
        // edits, do not reload the grid.
        ExtPulseGridFirstUpdate = true; // One-time flag only !!!!!!!!!!!
        FillExtPulseGridFromData();  // Fill grid from the saved method, refresh the PotentialTrace and Graph
      }
    }

    /// <summary>
    /// Build up the symbol path list. One symbol - 'OneEntryPath' is associated with a single control, 
    /// 'SymbolPaths' is the array of symbol paths associated with the same controls, but reteive content ot these controls from the symbol pathes directly.
    /// Access to symbols is much slower than operations to controls!
    /// </summary>
    /// <param name="Channel"></param>
    /// <param name="ChannelName"></param>
    private void InitializeSymbolPaths(int Channel, string ChannelName)
    {
      // Size must equal the number of controls listed. The two lists below must keep the same
      // order, because CtrlInd walks m_SymbolPaths in sequence.
      int Size = 22;
      m_SymbolPaths = new string[Size];

      // Cell
      m_SymbolPaths[0] = ChkBExtPulseMode .SymbolPath;             // val[0]             //  0
      m_SymbolPaths[1] = TxtBoxECell .SymbolPath;                  // val[1]
      m_SymbolPaths[2] = RangeLblECell .SymbolPath;                // val[2]
      m_SymbolPaths[3] = RangeLblDCRate.SymbolPath;                // val[3]
      m_SymbolPaths[4] = CmbBoxDCRate .SymbolPath;                 // val[4]
      m_SymbolPaths[5] = CmbBoxCellMode .SymbolPath;               // val[5]
      m_SymbolPaths[6] = ChBCellOn .SymbolPath;                    // val[6]
      m_SymbolPaths[7] = RangeLblDCFilter.SymbolPath;              // val[7]
      m_SymbolPaths[8] = RangeLblOffset.SymbolPath;                // val[8]
      m_SymbolPaths[9] = RangeLblRange .SymbolPath;                // val[9]

      // Output
      m_SymbolPaths[10] = CmbBoxDCFilter .SymbolPath;              // val[10]
      m_SymbolPaths[11] = CmbBoxOffset .SymbolPath;                // val[11]
      m_SymbolPaths[12] = CmbBoxPolarity .SymbolPath;              // val[12]
      m_SymbolPaths[13] = CmbBoxRange .SymbolPath;                 // val[13]
      m_SymbolPaths[14] = ChkBox_Compensation .SymbolPath;         // val[14]
      m_SymbolPaths[15] = CmbBoxPulseFilter .SymbolPath;           // val[15]
      m_SymbolPaths[16] = RangeLblPulseFilter.SymbolPath;          // val[16]
      m_SymbolPaths[17] = CmbBoxPulsePolarity .SymbolPath;         // val[17]
      m_SymbolPaths[18] = CmbBoxPulseOffset .SymbolPath;           // val[18]
      m_SymbolPaths[19] = CmbBoxPulseRange .SymbolPath;            // val[19]
    
      // Hidden cells
      m_SymbolPaths[20] = TxtBoxPAD2String .SymbolPath;            // val[20]
      m_SymbolPaths[21] = TxtBoxPAD1String .SymbolPath;            // val[21]

      // Replace Prefix by the channel property
      int CtrlInd = 0;
      // All designer paths start with 'Decade_Cell1.'. Replacing it binds the page to its own
      // channel; a ChannelName of 'Ch' turns 'Decade_Cell1.Mode' into 'Ch.Mode'.
      string Prefix = "Decade_Cell1.";
      string ChannelProperty = ChannelName + ".";

      ChkBExtPulseMode .SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);
      TxtBoxECell .SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);
      RangeLblECell .SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);
      RangeLblDCRate .SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);
      CmbBoxDCRate .SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);
      CmbBoxCellMode .SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);
      ChBCellOn .SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);
      RangeLblDCFilter .SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);
      RangeLblOffset.SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);
      RangeLblRange .SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);

      // Output
      CmbBoxDCFilter .SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);
      CmbBoxOffset .SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);
      CmbBoxPolarity .SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);
      CmbBoxRange .SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);
      ChkBox_Compensation .SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);
      CmbBoxPulseFilter .SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);
      RangeLblPulseFilter .SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);
      CmbBoxPulsePolarity .SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);
      CmbBoxPulseOffset .SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);
      CmbBoxPulseRange .SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);
      TxtBoxPAD2String .SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);
      TxtBoxPAD1String .SymbolPath = m_SymbolPaths[CtrlInd++].Replace(Prefix, ChannelProperty);
    }

    /// <summary>
    /// Init time events grid
    /// </summary>
    private void InitializeTimeTableGrid()
    {
      // Disable column sorting
      foreach (DataGridViewColumn column in dataGridViewTT.Columns)
      {
        column.SortMode = DataGridViewColumnSortMode.NotSortable;
      }

      // Row 0 exists before any data is loaded: it is the new-row placeholder.
      FillParameterCell(0, TTActions.None);        // Fill parameter description cells 
    }

    /// <summary>
    /// Internal usage
    /// Fill parameter description cells 
    /// </summary>
    /// <param name="nRow"></param>
    private void FillParameterCell(int nRow, TTActions Action)
    {
      // Fill row header
      dataGridViewTT.Rows[nRow].HeaderCell.Value = (nRow + 1).ToString();

      // Fill cell 'Parameter'
      DataGridViewComboBoxCell Cell = dataGridViewTT.Rows[nRow].Cells[(int)TTColumns.Parameter] as DataGridViewComboBoxCell;
      Cell.FlatStyle = FlatStyle.Flat;
      // Items are cleared first so calling this again on a row does not duplicate the action list.
      Cell.Items.Clear();

      for (int i = 0; i < TimeTableOperations.szTTActions.Length; i++)
      {
        Cell.Items.Add(TimeTableOperations.szTTActions[i]);
      }

      // Setting Value raises CellValueChanged, which is ignored while TTEventsGridLocked is set.
      Cell.Value = TimeTableOperations.szTTActions[(int)Action];

      DataGridViewTextBoxCell TimeCell = dataGridViewTT.Rows[nRow].Cells[(int)TTColumns.TimeMin] as DataGridViewTextBoxCell;

      // Parameter and Value stay read-only until the row has a parsable time; the time cell itself
      // is never disabled.
      bool doEnable = false;
      String TimeVal = (String)TimeCell.Value;
      if (TimeVal != null)
      {
        double TimeVald = 0;
        if (double.TryParse(TimeVal, out TimeVald)) doEnable = true;
      }

      EnableRow(nRow, doEnable);
    }

    /// <summary>
    /// Enables or disables cell in the time table grid
    /// </summary>
    /// <param name="nCol"></param>
    /// <param name="nRow"></param>
    /// <param name="doEnable"></param>
    private void EnableCell(int nCol, int nRow, bool doEnable)
    {
      DataGridViewCell Cell = dataGridViewTT.Rows[nRow].Cells[nCol];
      Cell.ReadOnly = !doEnable;
      if (doEnable)
      {
        // Enabling restores the column defaults rather than a fixed colour.
        Cell.Style.BackColor = Cell.OwningColumn.DefaultCellStyle.BackColor;
        Cell.Style.ForeColor = Cell.OwningColumn.DefaultCellStyle.ForeColor;
      }
      else
      {
        Cell.Style.BackColor = System.Drawing.Color.LightGray;
        Cell.Style.ForeColor = System.Drawing.Color.DarkGray;
      }
    }

    /// <summary>
    /// Enables or disables the editable cells of a row in the time table grid
    /// </summary>
    /// <param name="nRow"></param>
    /// <param name="doEnable"></param>
    private void EnableRow(int nRow, bool doEnable)
    {
      EnableCell((int)TTColumns.Parameter, nRow, doEnable);
      EnableCell((int)TTColumns.Value, nRow, doEnable);
    }

    /// <summary>
    /// Processing time table grid cell value change
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void dataGridViewTT_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      if (TTEventsGridLocked) return;

      int nCol = e.ColumnIndex;
      int nRow = e.RowIndex;
      int NumRows = dataGridViewTT.Rows.Count;
      int NumCols = dataGridViewTT.Columns.Count;

      // Check indexes
      if ((nRow < 0) || (nRow >= NumRows)) return;
      if ((nCol < 0) || (nCol >= NumCols)) return;

      // Every accepted change marks the method changed, even one that only re-enables a row.
      ProcessCellValueChanged(nCol, nRow);

      m_editMethod.SetModified();
    }

    /// <summary>
    /// The inner procesure ot the time table grid cell value change
    /// </summary>
    /// <param name="nCol"></param>
    /// <param name="nRow"></param>
    private void ProcessCellValueChanged(int nCol, int nRow)
    {
      try
      {
        // A time edit only toggles the Parameter and Value cells of its row; the time is checked
        // again in ValidateTimeTableGrid.
        if (nCol == (int)TTColumns.TimeMin) // Edit time
        {
          DataGridViewCell Cell = dataGridViewTT.Rows[nRow].Cells[nCol];

          string Line = (string)Cell.Value; // This is a local copy object of the cell, editing has no effect on the updating!

          bool doEnable = false;
          if (Line != null)
          {
            double v = 0;
            if (double.TryParse(Line, out v)) doEnable = true;
          }
          EnableRow(nRow, doEnable);
        }
        else if ((int)TTColumns.Parameter == nCol) // set default value, change format
        {
          DataGridViewComboBoxCell cbCell = dataGridViewTT.Rows[nRow].Cells[nCol] as DataGridViewComboBoxCell;
          DataGridViewCell ValueCell = dataGridViewTT.Rows[nRow].Cells[(int)TTColumns.Value];

          string Action = (string)cbCell.Value;
          // An index that matches no case below leaves the Value cell unchanged.
          int CmdIndex = TimeTableOperations.IndexFromTTActionsString(Action);

          switch ((TTActions)CmdIndex)
          {
            case TTActions.None: // w/o value [0]
            {
              
              // Each action replaces the Value cell with a new cell of the right type and writes
              // its default, so changing the action always discards the previous value.
              DataGridViewTextBoxCell textBoxCell = new DataGridViewTextBoxCell();
              dataGridViewTT[(int)TTColumns.Value, nRow] = textBoxCell;
              textBoxCell.ReadOnly = true;
              dataGridViewTT[(int)TTColumns.Value, nRow].Value = "";
              dataGridViewTT.CommitEdit(DataGridViewDataErrorContexts.Commit);
              break;
            }

            case TTActions.ValvePos: // w/o value [1]
            {
              
                // Fill value by 2-state options
                DataGridViewComboBoxCell cbCellValues = new DataGridViewComboBoxCell();
                cbCellValues.Items.AddRange(TimeTableOperations.szTTOptionsValvePos);
                cbCellValues.FlatStyle = FlatStyle.Flat;
                dataGridViewTT[(int)TTColumns.Value, nRow] = cbCellValues;
                cbCellValues.ReadOnly = false;
                dataGridViewTT[(int)TTColumns.Value, nRow].Value = TimeTableOperations.szTTOptionsValvePos[(int)TTActionValvePositionOptions.Load];
                dataGridViewTT.CommitEdit(DataGridViewDataErrorContexts.Commit);
                break;
            }

            case TTActions.SensorRange: // w/o value [2]
            {

                // Fill value by 2-state options
                DataGridViewComboBoxCell cbCellValues = new DataGridViewComboBoxCell();
                if (DecadeDetectorType.eRoxy == m_DecadeDetectorType) // Elite, other Elite or Pro?
                  cbCellValues.Items.AddRange(TimeTableOperations.szRoxyTTOptionsSensorRange);
                else 
                  cbCellValues.Items.AddRange(TimeTableOperations.szTTOptionsSensorRange);

                cbCellValues.FlatStyle = FlatStyle.Flat;
                dataGridViewTT[(int)TTColumns.Value, nRow] = cbCellValues;
                cbCellValues.ReadOnly = false;
                // Both detector types default to the F100uA entry of their own option list.
                if (DecadeDetectorType.eRoxy == m_DecadeDetectorType) // Elite, other Elite or Pro?
                  dataGridViewTT[(int)TTColumns.Value, nRow].Value = TimeTableOperations.szRoxyTTOptionsSensorRange[(int)TTActionRangeOptions.RoxyF100uA];
                else
                  dataGridViewTT[(int)TTColumns.Value, nRow].Value = TimeTableOperations.szTTOptionsSensorRange[(int)TTActionRangeOptions.F100uA];

                dataGridViewTT.CommitEdit(DataGridViewDataErrorContexts.Commit);
                break;
            }

            case TTActions.SensorFilter: // w/o value [3]
            {
              
                // Fill value by 2-state options
                DataGridViewComboBoxCell cbCellValues = new DataGridViewComboBoxCell();
                cbCellValues.Items.AddRange(TimeTableOperations.szTTOptionsSensorFilter);
                cbCellValues.FlatStyle = FlatStyle.Flat;
                dataGridViewTT[(int)TTColumns.Value, nRow] = cbCellValues;
                cbCellValues.ReadOnly = false;
                dataGridViewTT[(int)TTColumns.Value, nRow].Value = TimeTableOperations.szTTOptionsSensorFilter[(int)TTActionFilterOptions.Off];
                dataGridViewTT.CommitEdit(DataGridViewDataErrorContexts.Commit);
                break;
            }

            case TTActions.SensorAZ: // w/o value [4]
            {
              
                // Fill value by 2-state options
                DataGridViewComboBoxCell cbCellValues = new DataGridViewComboBoxCell();
                cbCellValues.Items.AddRange(TimeTableOperations.szTTOptionsSensorAZ);
                cbCellValues.FlatStyle = FlatStyle.Flat;
                dataGridViewTT[(int)TTColumns.Value, nRow] = cbCellValues;
                cbCellValues.ReadOnly = false;
                dataGridViewTT[(int)TTColumns.Value, nRow].Value = TimeTableOperations.szTTOptionsSensorAZ[(int)TTActionImpGainOptions.On];
                dataGridViewTT.CommitEdit(DataGridViewDataErrorContexts.Commit);
                break;
            }

            case TTActions.SensorOffset: // w/o value [5]
            {

                // Fill value by 2-state options
                DataGridViewComboBoxCell cbCellValues = new DataGridViewComboBoxCell();
                cbCellValues.Items.AddRange(TimeTableOperations.szTTOptionsSensorOffset);
                cbCellValues.FlatStyle = FlatStyle.Flat;
                dataGridViewTT[(int)TTColumns.Value, nRow] = cbCellValues;
                cbCellValues.ReadOnly = false;
                dataGridViewTT[(int)TTColumns.Value, nRow].Value = TimeTableOperations.szTTOptionsSensorOffset[(int)TTActionOffsetOptions.On];
                dataGridViewTT.CommitEdit(DataGridViewDataErrorContexts.Commit);
                break;
            }

            case TTActions.SensorECell: // [6]
            {

                // Fill value by a numeric default
                DataGridViewTextBoxCell tbCellValues = new DataGridViewTextBoxCell();
                dataGridViewTT[(int)TTColumns.Value, nRow] = tbCellValues;
                tbCellValues.ReadOnly = false;
                double v = 0.0;
                dataGridViewTT[(int)TTColumns.Value, nRow].Value = v.ToString();
                dataGridViewTT.CommitEdit(DataGridViewDataErrorContexts.Commit);
                break;
            }

            case TTActions.SensorOutAux1: // w/o value [7]
            case TTActions.SensorOutAux2: // w/o value [8]
            case TTActions.SensorOutAux3: // w/o value [9]
            case TTActions.SensorOutAux4: // w/o value [10]
            {
              
                // Fill value by 2-state options
                DataGridViewComboBoxCell cbCellValues = new DataGridViewComboBoxCell();
                cbCellValues.Items.AddRange(TimeTableOperations.szTTOptionsSensorOutAux);
                cbCellValues.FlatStyle = FlatStyle.Flat;
                dataGridViewTT[(int)TTColumns.Value, nRow] = cbCellValues;
                cbCellValues.ReadOnly = false;
                dataGridViewTT[(int)TTColumns.Value, nRow].Value = TimeTableOperations.szTTOptionsSensorOutAux[(int)TTActionAuxOptions.On];
                dataGridViewTT.CommitEdit(DataGridViewDataErrorContexts.Commit);
                break;
            }

            case TTActions.SensorOutRelay1: // w/o value [11], sync with OutPAux1
            case TTActions.SensorOutRelay2: // w/o value [12]
            {

                // Fill value by 2-state options
                DataGridViewComboBoxCell cbCellValues = new DataGridViewComboBoxCell();
                cbCellValues.Items.AddRange(TimeTableOperations.szTTOptionsSensorOutRelay);
                cbCellValues.FlatStyle = FlatStyle.Flat;
                dataGridViewTT[(int)TTColumns.Value, nRow] = cbCellValues;
                cbCellValues.ReadOnly = false;
                dataGridViewTT[(int)TTColumns.Value, nRow].Value = TimeTableOperations.szTTOptionsSensorOutRelay[(int)TTActionRelayOptions.On];
                dataGridViewTT.CommitEdit(DataGridViewDataErrorContexts.Commit);
                break;
            }
          }
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Returns current time table string [3 ptrs] for the specified row
    /// </summary>
    /// <param name="nRow"></param>
    private string GetTTLineFromRow(int nRow)
    {
      // The stored text is 'action:value'. An action or value that contains ':' would not read
      // back, since FillRow accepts exactly two parts.
      DataGridViewCell Cell = dataGridViewTT.Rows[nRow].Cells[(int)TTColumns.Parameter];
      string Action = (string)Cell.Value;

      Cell = dataGridViewTT.Rows[nRow].Cells[(int)TTColumns.Value];
      string OptionValue = (string)Cell.Value;

      return string.Format("{0}:{1}", Action, OptionValue);
    }

    /// <summary>
    /// Returns current time table string [1 + 3 ptrs] for the specified row
    /// </summary>
    /// <param name="nRow"></param>
    private string GetFullTTLineFromRow(int nRow)
    {
      // Puts the time in front, giving 'time:action:value'. Used only for change detection and
      // never stored.
      string TimeVal;

      DataGridViewCell Cell = dataGridViewTT.Rows[nRow].Cells[(int)TTColumns.TimeMin];
      TimeVal = (string)Cell.Value;

      Cell = dataGridViewTT.Rows[nRow].Cells[(int)TTColumns.Parameter];
      string Action = (string)Cell.Value;

      Cell = dataGridViewTT.Rows[nRow].Cells[(int)TTColumns.Value];
      string OptionValue = (string)Cell.Value;

      return string.Format("{0}:{1}:{2}", TimeVal, Action, OptionValue);
    }

    /// <summary>
    /// Split a TTLine by ':' to the string array
    /// </summary>
    /// <param name="TTLine"></param>
    /// <returns></returns>
    private string[] GetRowDataFromTTLine(string TTLine)
    {
      return TTLine.Split(':');
    }

    /// <summary>
    /// Internal usage (FillTimeTableGridFromData())
    /// </summary>
    /// <param name="Row"></param>
    /// <param name="TTData"></param>
    private void FillRow(int Row, ref List<PointDS> TTData)
    {
      dataGridViewTT.Rows[Row].HeaderCell.Value = (Row + 1).ToString();

      // Fill time
      DataGridViewCell Cell = dataGridViewTT.Rows[Row].Cells[(int)TTColumns.TimeMin];
      // The time is kept as float minutes and shown with two decimals, so 2.5 becomes '2.50'.
      string s = string.Format("{0:F2}", (double)TTData[Row].X);
      Cell.Value = s;

      // Fill row
      string[] DataLine = GetRowDataFromTTLine(TTData[Row].Y);
      // Lines without exactly one ':' keep only their time and the default action.
      if (2 == DataLine.Length) // Skip unititialized data strings if any
      {
        Cell = dataGridViewTT.Rows[Row].Cells[(int)TTColumns.Parameter];
        Cell.Value = DataLine[0];

        // Order matters here: changing the action rebuilds the Value cell and writes its default,
        // so the stored value can only be written after this call.
        ProcessCellValueChanged((int)TTColumns.Parameter, Row); // For updating cells 'value' format inside rows

        Cell = dataGridViewTT.Rows[Row].Cells[(int)TTColumns.Value];
        Cell.Value = DataLine[1];

        EnableRow(Row, true);
      }
    }

    /// <summary>
    /// Fill time table grid from the method data
    /// </summary>
    private void FillTimeTableGridFromData()
    {
      try
      {
        // Collects one entry per time step that holds this channel's TimeTable_Line. If a step
        // holds more than one, the last one wins.
        List<PointDS> TTData = new List<PointDS>();

        // Cast to the strict type
        IEditMethod editMethod = this.m_EditorComponent.EditMethod;
        IStageCollection Stages = editMethod.Stages;
        ISymbol SymbolTTLine = m_EditorComponent.Symbol.Child(m_ChannelName + ".TimeTable_Line");

 
        IStage Stage = Stages.GetStage(SeparationMethodStage.Timetableitems);
        ITimeStepCollection TimeSteps = Stage.TimeSteps;
        for (int i = 0; i < TimeSteps.Count; i++)
        {
          PointDS p = new PointDS();
          bool OpFound = false;
          ITimeStep TimeStep = TimeSteps[i];
          ISymbolStepCollection SymbolSteps = TimeStep.SymbolSteps;
          for (int j = 0; j < SymbolSteps.Count; j++)
          {
            ISymbolStep SymbolStep = SymbolSteps[j];
            // Steps of other channels are skipped by the name of the parent symbol.
            if (SymbolStep.Symbol.Parent.Name != m_ChannelName) continue;

            IPropertyStep stringStep = SymbolStep as IPropertyStep;
  

            if (SymbolStep.Symbol.Name == SymbolTTLine.Name)
            {
              p.X = (float)TimeStep.Time.Minutes;
              p.Y = stringStep.SymbolValue.BindingValue;
              OpFound = true;
            }
          }

          if (OpFound)
          {
            TTData.Add(p);
          }
        }

        // Locked so the fills below neither run the change handler nor mark the method changed.
        TTEventsGridLocked = true;
        dataGridViewTT.Rows.Clear();
        int NumRow = TTData.Count;
        if (NumRow > 0)
          dataGridViewTT.Rows.Add(NumRow);

        for (int Row = 0; Row < NumRow; Row++)
        {
          // This is called per row because the block RowsAdded handler prepares only the first
          // row.
          FillParameterCell(Row, TTActions.None); // Fill parameter description cells 
          FillRow(Row, ref TTData);
        }

        dataGridViewTT_UpdateRowHeaders();

        // Taken after the fill so an unedited grid compares equal on leave.
        GetReferenceRows();

        TTEventsGridLocked = false;
      }
      catch (Exception ex)
      {
        System.Diagnostics.Debugger.Log(0, System.Diagnostics.Debugger.DefaultCategory, ex.Message);
      }
    }

    /// <summary>
    /// Creates array of the TT data to check to avoid unnecessary data refreshing  - must be calle in the OnPageEnter() and after the grid completed the StoreTimeTableDataFromGrid()
    /// </summary>
    private void GetReferenceRows()
    {
      // The snapshot includes the placeholder row, like the row count in IsTTModified.
      int NumRow = dataGridViewTT.Rows.Count;

      ReferenceRows = new String[NumRow];

      for (int Row = 0; Row < NumRow; Row++)
      {
        ReferenceRows[Row] = GetFullTTLineFromRow(Row);
      }
    }

    // Current content ot the DataGridView control should be the same ReferenceRows after FillTimeTableGridFromData(), otherwise it makes refresh of the driver.
    private String[] ReferenceRows; // Must be assigned by GetReferenceRows() method

    /// <summary>
    /// Compares data in GridView with backup data ReferenceRows array to detect any modifications to prevent unnecessary refreshing of time events.
    /// </summary>
    /// <returns></returns>
    private bool IsTTModified()
    {
      // Any difference in row count, or in a row's time, action or value, counts as a change. An
      // exception reports no change, so nothing is stored.
      try
      {
        // Attempt to eliminate redundant refresh of the time events when no changes in grid, etc
        if (dataGridViewTT.Rows.Count != ReferenceRows.Length)
          return true;

        int NumRow = dataGridViewTT.Rows.Count;
        for (int Row = 0; Row < NumRow; Row++)
        {
          if (ReferenceRows[Row] != GetFullTTLineFromRow(Row))
            return true;
        }

        return false;
      }
      catch (Exception)
      {
      }

      return false;
    }

    /// <summary>
    /// Store time table grid to the method data
    /// </summary>
    private void StoreTimeTableDataFromGrid()
    {
      // Attempt to eliminate redundand refresh of the time events when no changes in grid
      if (IsTTModified() == false) return;

      // Cast to the strict type
      IEditMethod editMethod = this.m_EditorComponent.EditMethod;
      // Runs on page leave only when IsTTModified reports a change.
      IStageCollection Stages = editMethod.Stages;
      ISymbol SymbolTTLine = m_EditorComponent.Symbol.Child(m_ChannelName + ".TimeTable_Line");

      ///////////// Remove old events for this channel!!!
      IStage Stage = Stages.GetStage(SeparationMethodStage.Timetableitems);
      ITimeStepCollection TimeSteps = Stage.TimeSteps;
      // Only this channel's TimeTable_Line steps are removed. Steps of other channels, or other
      // symbols in the same time step, stay untouched, and the whole table is then rewritten from
      // the grid.
      for (int i = 0; i < TimeSteps.Count; i++)
      {
        ITimeStep TimeStep = TimeSteps[i];
        ISymbolStepCollection SymbolSteps = TimeStep.SymbolSteps;
        for (int j = 0; j < SymbolSteps.Count; j++)
        {
          ISymbolStep SymbolStep = SymbolSteps[j];
          if (SymbolStep.Symbol.Parent.Name != m_ChannelName) continue; // Skip alien operaions

          if (SymbolStep.Symbol.Name == SymbolTTLine.Name)
          {
            SymbolStep.Remove();
            // Decrementing i rather than j makes the outer loop scan this time step again after
            // the removal, so a matching entry that moved into a slot the inner loop already
            // passed is still removed on the next pass.
            i--;
          }
        }
      }

      // Remove empty (without symbols) time steps
      for (int i = 0; i < TimeSteps.Count; i++)
      {
        // Time steps left without any symbol step, from any channel, are removed as well.
        try
        {
          ITimeStep TimeStep = TimeSteps[i];
          ISymbolStepCollection SymbolSteps = TimeStep.SymbolSteps;
          if (SymbolSteps.Count == 0)
          {
            TimeStep.Remove();
            i--;
          }
        }
        catch (Exception ex)
        { 
          System.Diagnostics.Debugger.Log(0, System.Diagnostics.Debugger.DefaultCategory, ex.Message);
        }
      }

      // Write grid
      int NumRow = dataGridViewTT.Rows.Count;
      
      // Rows with an empty time, the placeholder included, are not stored. A time that does not
      // parse is stored at 0 min, because TryParse clears ts.
      double ts = 0.0;
      for (int Row = 0; Row < NumRow; Row++)
      {
        DataGridViewTextBoxCell TBCell = (dataGridViewTT.Rows[Row].Cells[(int)TTColumns.TimeMin]) as DataGridViewTextBoxCell;
        string EditedFormattedValue = (string)TBCell.EditedFormattedValue;
        if (EditedFormattedValue != string.Empty)
        {
          double.TryParse(EditedFormattedValue, out ts);

          // Store line
          string TTLine = GetTTLineFromRow(Row);

          MethodTime oMethodTime = MethodTime.FromMinutes(ts);
          // Rows with the same time share one time step, and each adds its own line.
          ITimeStep TimeStep = TimeSteps.GetOrCreateTimeStep(oMethodTime);

          // Create the result String step, assign its binding symbol, then string step's operation
          ISymbolStep SymbolStep = editMethod.CreateStep(SymbolTTLine, m_EditorComponent);
          IPropertyStep stringStep = SymbolStep as IPropertyStep;  
          stringStep.SymbolValue.BindingValue = TTLine;

          ISymbolStepCollection symbolSteps = TimeStep.SymbolSteps;
          symbolSteps.Add(SymbolStep);
        }
      }

      GetReferenceRows(); // Because the data are saved no form the grid an IsTTModified() returns false
    }

    /// <summary>
    /// Validate the grid data
    /// </summary>
    /// <param name="errorMessage"></param>
    /// <returns></returns>
    private bool ValidateTimeTableGrid(ref string errorMessage)
    {
      // Check, if previously detected time-event has valve command, but now the valve control option is missing
      ECellMode eMode = (ECellMode) CmbBoxCellMode.SelectedIndex;

      // The cell mode index is read as ECellMode, so 0 must be DC and 1 Pulse, as elsewhere on
      // this page.
      int NumRow = dataGridViewTT.Rows.Count;
      double ts = 0.0;
      double e = 0.0;

      try
      {
        // Rows - parameters, excluding the last one, which is only for displaying the new row
        for (int Row = 0; Row < NumRow - 1; Row++)
        {
          DataGridViewCell Cell = dataGridViewTT.Rows[Row].Cells[(int)TTColumns.Parameter];
          string Action = (string)Cell.Value;
          int Command = TimeTableOperations.IndexFromTTActionsString(Action);

          // E is DC-only and Filter is Pulse-only; other actions are allowed in both modes.
          if (Command == (int)TTActions.SensorECell) // 'E'
          {
            if (eMode == ECellMode.ePulse)
            {
              errorMessage = string.Format("Time table, line {0}: invalid parameter '{1}' for the Pulse mode.\nThe parameter '{2}' can be used only in the DC mode.", Row + 1, Action, Action); 
              return false;
            }
          }
          else if (Command == (int)TTActions.SensorFilter )  // 'Filter'
          {
            if (eMode == ECellMode.eDC)
            {
              errorMessage = string.Format("Time table, line {0}: invalid parameter '{1}' for the DC mode.\nThe parameter '{2}' can be used only in the Pulse mode.", Row + 1, Action, Action); 
              return false;
            }
          }
          else if (Command == (int)TTActions.ValvePos) // Valve
          {
            // Get valve symbol
            ISymbol SymbolValve = m_EditorComponent.Symbol.Child("ValvePosition");
            // The valve action is valid only when the device symbol has a ValvePosition child.
            if (SymbolValve == null)
            {
              // Check the warning state  
              errorMessage = String.Format("Time table, line {0}: invalid parameter '{1}'.\nThe electric valve is not installed and cannot be used in the time table.", Row + 1, Action);
              return false;
            }
          }

          // Check time
          Cell = dataGridViewTT.Rows[Row].Cells[(int)TTColumns.TimeMin];
          string CellValue = (string)Cell.EditedFormattedValue;
          if (false == double.TryParse(CellValue, out ts))
          {
            errorMessage = string.Format("Time table, line {0}: invalid Time [min] ('{1}') input", Row + 1, CellValue);
            return false;
          }

          // Times must lie in 0..10000 min.
          if (ts < 0.0 || ts > 10000.0)
          {
            errorMessage = string.Format("Time table, line {0}: invalid Time [min] ('{1:F2}').\nPlease enter the value between {2:F2} and {3:F2} min.", Row + 1, ts, 0.0, 10000.0);
            return false;
          }

          // Check value
          Cell = dataGridViewTT.Rows[Row].Cells[(int)TTColumns.Parameter];
          Action = (string)Cell.Value;
          Command = TimeTableOperations.IndexFromTTActionsString(Action);

          if (Command == (int)TTActions.SensorECell) // 'E'
          {
            DataGridViewCell VCell = dataGridViewTT.Rows[Row].Cells[(int)TTColumns.Value];
            string VCellValue = (string)VCell.EditedFormattedValue;
            if (false == double.TryParse(VCellValue, out e))
            {
              errorMessage = string.Format("Time table, line {0}: invalid Value ('{1}') input", Row + 1, VCellValue);
              return false; 
            }

            if (false == TCellSettings.IsPotentialValid(m_DecadeDetectorType, e))
            {
              errorMessage = string.Format("Time table, line {0}: invalid value ('{1:F2}').\nPlease enter the value between {2:F2} and {3:F2} V.", 
                Row + 1, e, (m_DecadeDetectorType == DecadeDetectorType.eRoxy) ? -TCellSettings.cdRoxyPotentialLimit : -TCellSettings.cdPotentialLimit, (m_DecadeDetectorType == DecadeDetectorType.eRoxy) ? TCellSettings.cdRoxyPotentialLimit : TCellSettings.cdPotentialLimit);
              return false;
            }
          }
          else if (Command == (int)TTActions.SensorRange) // 'Sens'
          {
            DataGridViewCell VCell = dataGridViewTT.Rows[Row].Cells[(int)TTColumns.Value];
            string DecadeValueString = (string)VCell.EditedFormattedValue;
            // Only Range values are checked against the detector's option list here. E is
            // range-checked above, and the other actions take their values from fixed option
            // lists.
            if (false == TimeTableOperations.IsValueValid(m_DecadeDetectorType, eMode, Command, DecadeValueString))
            {
              errorMessage = String.Format("Time table, line {0}: Invalid time table value '{1}'.", Row + 1, DecadeValueString);
              return false;
            }
          }
        }

        //------check if there are two rows contains a same data(Ts)-------
        double nowRowTs = 0;
        double nextRowTs = 0;
        // Every pair of data rows is compared; times within 0.001 min count as equal.
        for (int Row1 = 0; Row1 < NumRow - 2; Row1++)
        {
          DataGridViewCell Cell = dataGridViewTT.Rows[Row1].Cells[(int)TTColumns.TimeMin];
          string CellValue = (string)Cell.EditedFormattedValue;
          double.TryParse(CellValue, out nowRowTs);

          for (int Row2 = Row1 + 1; Row2 < NumRow - 1; Row2++)
          {
            Cell = dataGridViewTT.Rows[Row2].Cells[(int)TTColumns.TimeMin];
            CellValue = (string)Cell.EditedFormattedValue;
            double.TryParse(CellValue, out nextRowTs);

            if (Math.Abs(nextRowTs - nowRowTs) < 0.001)
            {
              errorMessage = String.Format("Invalid time table, two or more lines have same time.\nThe minimum time difference between two lines must be {0:F2} min.", 0.01);
              return false;
            }
          }
        }
      }
      catch (Exception ex)
      {
        System.Diagnostics.Debugger.Log(0, System.Diagnostics.Debugger.DefaultCategory, ex.Message);
      }

      return true;
    }

    private void dataGridViewTT_UpdateRowHeaders()
    {
      for (int i = 0; i < dataGridViewTT.Rows.Count; i++)
      {
        dataGridViewTT.Rows[i].HeaderCell.Value = (i + 1).ToString();
      }
    }

    /// <summary>
    /// Handler for column[1] selection changed to support parameter change on one mouse click
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ColumnComboSelectionChanged(object sender, EventArgs e)
    {
      // Applies a new action as soon as the drop-down selection changes, without waiting for the
      // cell to commit.
      DataGridViewCell Cell = dataGridViewTT.CurrentCell;

      // Code dupliated from the dataGridViewTT_CellValueChanged
      ProcessCellValueChanged(Cell.ColumnIndex, Cell.RowIndex);
    }

    /// <summary>
    /// Fitlers out edit control with the column index == 1 to catch the selected index changed event and refresh cell content without second mouse click 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void dataGridViewTT_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
    {
      if (e.Control is ComboBox)
      {
        // The grid reuses one editing ComboBox for all combo cells, so the handler is removed
        // before it is added to keep a single subscription. The subscription stays when the
        // control later edits a Value cell, where ProcessCellValueChanged matches no branch.
        ComboBox combobox = (e.Control as ComboBox);

        if (dataGridViewTT.CurrentCell.ColumnIndex == (int)TTColumns.Parameter)
        {
          combobox.SelectedIndexChanged -= new EventHandler(ColumnComboSelectionChanged);
          combobox.SelectedIndexChanged += new EventHandler(ColumnComboSelectionChanged);
        }

        // To fix bug of the blue cell after combo edit in the TimeTable
        e.CellStyle.BackColor = dataGridViewTT.DefaultCellStyle.BackColor;
      }
    }

    /// <summary>
    /// Handler for adding rows to the time table grid
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void dataGridViewTT_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
    {
      // Runs even while TTEventsGridLocked is set, and also for the placeholder. A block add
      // prepares only its first row.
      dataGridViewTT.Rows[e.RowIndex].HeaderCell.Value = (e.RowIndex + 1).ToString();
      FillParameterCell(e.RowIndex, TTActions.None); // Fill parameter description cells 
    }

    /// <summary>
    /// Handles data error on time table grid
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void dataGridViewTT_DataError(object sender, DataGridViewDataErrorEventArgs e)
    {
      string msg = string.Format("dataGridViewTT_DataError: Column {0}, Row {1}: Error {2}", e.ColumnIndex, e.RowIndex, e.Exception);
      System.Diagnostics.Debugger.Log(0, System.Diagnostics.Debugger.DefaultCategory, msg);
    }

    /// <summary>
    /// Enumeration for columns of the exzended pulse grid
    /// </summary>
    private enum EPGColumns
    {
      /// <summary>
      /// These values are the column positions in the order the designer adds ColumnT, ColumnE and
      /// ColumnM; both must change together.
      /// </summary>
      Time = 0,
      Potential = 1,
      Integration = 2
    }

    /// <summary>
    /// Enumeration for columns of the time table grid
    /// </summary>
    private enum TTColumns
    {
      /// <summary>
      /// These values are the column positions in the order the designer adds TTColumnT,
      /// TTColumnPar and TTColumnValue; both must change together.
      /// </summary>
      TimeMin = 0,
      Parameter = 1,
      Value = 2
    }
  }
}

namespace Torretia.Decade_Driver.EditorPlugIn
{
    partial class DetectorPage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DetectorPage));
            this.grBoxTempControl = new System.Windows.Forms.GroupBox();
            this.panelTempControl = new System.Windows.Forms.Panel();
            this.cbbTolerance = new Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox();
            this.lblEqTime = new System.Windows.Forms.Label();
            this.lblHiLimitRange = new Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.lblEqTimeRange = new Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.lblToleranceRange = new Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.txtBUpperLimit = new Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.txtBEqTime = new Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.lblLoLimitRange = new Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.txtBLowerLimit = new Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.lblTempRange = new Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel();
            this.txtBTemp = new Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.lblUpperLimit = new System.Windows.Forms.Label();
            this.lblSafetyLimits = new System.Windows.Forms.Label();
            this.lblLowerLimit = new System.Windows.Forms.Label();
            this.chkBoxTempControl = new Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
            this.lblTolerance = new System.Windows.Forms.Label();
            this.lblTemperature = new System.Windows.Forms.Label();
            this.m_2DChannelGrid = new Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl();
            this.lblChStartSettings = new System.Windows.Forms.Label();
            this.grBoxTempControl.SuspendLayout();
            this.panelTempControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // grBoxTempControl
            // 
            this.grBoxTempControl.Controls.Add(this.panelTempControl);
            resources.ApplyResources(this.grBoxTempControl, "grBoxTempControl");
            this.grBoxTempControl.Name = "grBoxTempControl";
            this.grBoxTempControl.TabStop = false;
            // 
            // panelTempControl
            // 
            this.panelTempControl.Controls.Add(this.cbbTolerance);
            this.panelTempControl.Controls.Add(this.lblEqTime);
            this.panelTempControl.Controls.Add(this.lblHiLimitRange);
            this.panelTempControl.Controls.Add(this.lblEqTimeRange);
            this.panelTempControl.Controls.Add(this.lblToleranceRange);
            this.panelTempControl.Controls.Add(this.txtBUpperLimit);
            this.panelTempControl.Controls.Add(this.txtBEqTime);
            this.panelTempControl.Controls.Add(this.lblLoLimitRange);
            this.panelTempControl.Controls.Add(this.txtBLowerLimit);
            this.panelTempControl.Controls.Add(this.lblTempRange);
            this.panelTempControl.Controls.Add(this.txtBTemp);
            this.panelTempControl.Controls.Add(this.lblUpperLimit);
            this.panelTempControl.Controls.Add(this.lblSafetyLimits);
            this.panelTempControl.Controls.Add(this.lblLowerLimit);
            this.panelTempControl.Controls.Add(this.chkBoxTempControl);
            this.panelTempControl.Controls.Add(this.lblTolerance);
            this.panelTempControl.Controls.Add(this.lblTemperature);
            resources.ApplyResources(this.panelTempControl, "panelTempControl");
            this.panelTempControl.Name = "panelTempControl";
            // 
            // cbbTolerance
            // 
            this.cbbTolerance.FormattingEnabled = true;
            resources.ApplyResources(this.cbbTolerance, "cbbTolerance");
            this.cbbTolerance.Name = "cbbTolerance";
            this.cbbTolerance.SymbolPath = "Oven.Tolerance";
            // 
            // lblEqTime
            // 
            resources.ApplyResources(this.lblEqTime, "lblEqTime");
            this.lblEqTime.Name = "lblEqTime";
            // 
            // lblHiLimitRange
            // 
            resources.ApplyResources(this.lblHiLimitRange, "lblHiLimitRange");
            this.lblHiLimitRange.Name = "lblHiLimitRange";
            this.lblHiLimitRange.SymbolPath = "Oven.UpperLimit";
            // 
            // lblEqTimeRange
            // 
            resources.ApplyResources(this.lblEqTimeRange, "lblEqTimeRange");
            this.lblEqTimeRange.Name = "lblEqTimeRange";
            this.lblEqTimeRange.SymbolPath = "Oven.EquilibrationTime";
            // 
            // lblToleranceRange
            // 
            resources.ApplyResources(this.lblToleranceRange, "lblToleranceRange");
            this.lblToleranceRange.Name = "lblToleranceRange";
            this.lblToleranceRange.SymbolPath = "Oven.Tolerance";
            // 
            // txtBUpperLimit
            // 
            resources.ApplyResources(this.txtBUpperLimit, "txtBUpperLimit");
            this.txtBUpperLimit.Name = "txtBUpperLimit";
            this.txtBUpperLimit.SymbolPath = "Oven.UpperLimit";
            // 
            // txtBEqTime
            // 
            resources.ApplyResources(this.txtBEqTime, "txtBEqTime");
            this.txtBEqTime.Name = "txtBEqTime";
            this.txtBEqTime.SymbolPath = "Oven.EquilibrationTime";
            // 
            // lblLoLimitRange
            // 
            resources.ApplyResources(this.lblLoLimitRange, "lblLoLimitRange");
            this.lblLoLimitRange.Name = "lblLoLimitRange";
            this.lblLoLimitRange.SymbolPath = "Oven.LowerLimit";
            // 
            // txtBLowerLimit
            // 
            resources.ApplyResources(this.txtBLowerLimit, "txtBLowerLimit");
            this.txtBLowerLimit.Name = "txtBLowerLimit";
            this.txtBLowerLimit.SymbolPath = "Oven.LowerLimit";
            // 
            // lblTempRange
            // 
            resources.ApplyResources(this.lblTempRange, "lblTempRange");
            this.lblTempRange.Name = "lblTempRange";
            this.lblTempRange.SymbolPath = "Oven.Nominal";
            // 
            // txtBTemp
            // 
            resources.ApplyResources(this.txtBTemp, "txtBTemp");
            this.txtBTemp.Name = "txtBTemp";
            this.txtBTemp.SymbolPath = "Oven.Nominal";
            // 
            // lblUpperLimit
            // 
            resources.ApplyResources(this.lblUpperLimit, "lblUpperLimit");
            this.lblUpperLimit.Name = "lblUpperLimit";
            // 
            // lblSafetyLimits
            // 
            resources.ApplyResources(this.lblSafetyLimits, "lblSafetyLimits");
            this.lblSafetyLimits.Name = "lblSafetyLimits";
            // 
            // lblLowerLimit
            // 
            resources.ApplyResources(this.lblLowerLimit, "lblLowerLimit");
            this.lblLowerLimit.Name = "lblLowerLimit";
            // 
            // chkBoxTempControl
            // 
            resources.ApplyResources(this.chkBoxTempControl, "chkBoxTempControl");
            this.chkBoxTempControl.Checked = true;
            this.chkBoxTempControl.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkBoxTempControl.Name = "chkBoxTempControl";
            this.chkBoxTempControl.SymbolPath = "Oven.Temperature_Control";
            this.chkBoxTempControl.UseVisualStyleBackColor = true;
            // 
            // lblTolerance
            // 
            resources.ApplyResources(this.lblTolerance, "lblTolerance");
            this.lblTolerance.Name = "lblTolerance";
            // 
            // lblTemperature
            // 
            resources.ApplyResources(this.lblTemperature, "lblTemperature");
            this.lblTemperature.Name = "lblTemperature";
            // 
            // m_2DChannelGrid
            // 
            resources.ApplyResources(this.m_2DChannelGrid, "m_2DChannelGrid");
            this.m_2DChannelGrid.Name = "m_2DChannelGrid";
            // 
            // lblChStartSettings
            // 
            resources.ApplyResources(this.lblChStartSettings, "lblChStartSettings");
            this.lblChStartSettings.Name = "lblChStartSettings";
            // 
            // DetectorPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_2DChannelGrid);
            this.Controls.Add(this.lblChStartSettings);
            this.Controls.Add(this.grBoxTempControl);
            this.Name = "DetectorPage";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.DetectorPage_HelpRequested);
            this.grBoxTempControl.ResumeLayout(false);
            this.panelTempControl.ResumeLayout(false);
            this.panelTempControl.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.GroupBox grBoxTempControl;
        private System.Windows.Forms.Panel panelTempControl;
        private Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepComboBox cbbTolerance;
        private System.Windows.Forms.Label lblEqTime;
        private Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel lblHiLimitRange;
        private Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel lblEqTimeRange;
        private Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel lblToleranceRange;
        private Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox txtBUpperLimit;
        private Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox txtBEqTime;
        private Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel lblLoLimitRange;
        private Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox txtBLowerLimit;
        private Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyRangeLabel lblTempRange;
        private Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox txtBTemp;
        private System.Windows.Forms.Label lblUpperLimit;
        private System.Windows.Forms.Label lblSafetyLimits;
        private System.Windows.Forms.Label lblLowerLimit;
        private Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox chkBoxTempControl;
        private System.Windows.Forms.Label lblTolerance;
        private System.Windows.Forms.Label lblTemperature;
        private Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.ChannelGridControl m_2DChannelGrid;
        private System.Windows.Forms.Label lblChStartSettings;
    }
}

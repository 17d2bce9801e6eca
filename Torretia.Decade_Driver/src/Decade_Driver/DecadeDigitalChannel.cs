/*
 * Runs one measuring cell of a Decade detector as a Chromeleon DDK channel. OnCreate builds the
 * channel symbol, its data types and the cell properties, so it must run before any other member.
 * Setter handlers first store the new value on the property. Once the device's method-download
 * window has passed, they also send a command through the owning device's SendDCCommand, with the
 * channel id and the value packed into one int. OnRefreshStatus copies the polled cell status into
 * the properties, and the program-step methods fill and validate CmDecadeMethodInfo. The parsers
 * for device response strings update properties and the data rate, and GetChannelData pulls trace
 * samples, scales them and pushes them to Chromeleon in fixed-size packets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Dionex.Chromeleon.DDK;
using System.IO;
using Dionex.Chromeleon.Symbols;
using Torretia.CmDetBase_Driver;
using Torretia.Torrerix.Base;
using Torretia.Decade_Base;

namespace Torretia.Decade_Driver
{
    /// <summary>
    /// Extends CmDet_DigitalChannel and reads shared state from the base: m_DetDevice, m_CmDevice,
    /// m_dFactor, the data and packet indexes, m_iPacketSize and the acquisition flags.
    /// </summary>
    public class DecadeDigitalChannel : CmDet_DigitalChannel
    {
        // Field
        protected IDDK m_cmDDK;
        /// <summary>
        /// Holds one packet of timed samples. OnAcqOn allocates it with m_iPacketSize entries and
        /// GetChannelData fills it; it is null from OnCreate until acquisition is first switched
        /// on.
        /// </summary>
        protected DataPointEx[] m_DataPacketEx;
        /// <summary>
        /// These types are kept as fields because CreateDCModeProperties builds DataRate_DC and
        /// Potential from TDCRateType, TECellType and TECellTypeRoxy after OnCreate has created
        /// them.
        /// </summary>
        protected ITypeInt TDCRateType;
        protected ITypeDouble TECellType;
        protected ITypeDouble TECellTypeRoxy;
        protected ITypeDouble TTCellType;
        protected ITypeDouble TTCellType1;
        protected ITypeInt TTSCellType;
        protected ITypeInt TExtPulseSamplingType;
        protected ITypeInt TOnOffType;
        protected double m_dSignalFactor;
        protected IDoubleProperty m_CurrentSignal;
        protected IDoubleProperty m_ICell;
        protected IDoubleProperty m_VCellOut;
        protected IDoubleProperty m_ECell;
        protected IStringProperty m_CurrentUnits;
        protected IStringProperty m_CellStatus;
        protected IStringProperty m_CellStatusEx;
        protected IIntProperty m_CellOn;
        protected IIntProperty m_CellMode;
        protected IIntProperty m_CellDCDataRate;
        protected IDoubleProperty m_CellDCECell;
        protected IStringProperty m_PAD1SettingsString;
        protected IStringProperty m_PAD2SettingsString;
        protected IIntProperty m_CellPulseExModeOn;
        protected IIntProperty m_CellOutputCompensationOn;
        protected IDoubleProperty m_CellDCOutputRange;
        protected IIntProperty m_CellDCOutputOffset;
        protected IIntProperty m_CellDCOutputPolarity;
        protected IDoubleProperty m_CellOutputFilterRateDC;
        protected IDoubleProperty m_CellPulseOutputRange;
        protected IIntProperty m_CellPulseOutputOffset;
        protected IIntProperty m_CellPulseOutputPolarity;
        protected IDoubleProperty m_CellOutputFilterRatePulse;
        protected IStringProperty m_CellTTLine;
        /// <summary>
        /// These hold the overload states seen at the last status refresh, so OnRefreshStatus
        /// writes an audit message only when a state changes, not on every poll.
        /// </summary>
        protected bool ICellOverload;
        protected bool ICellPADOverload;

        // Methods
        public DecadeDigitalChannel()
        {
        }

        /// <summary>
        /// Fetches the device configuration again on every call and casts it to the Decade type;
        /// the cast throws InvalidCastException if the device holds another config type.
        /// </summary>
        public CmDecadeConfigInfo DecadeConfigInfo()
        {
            return (CmDecadeConfigInfo)m_DetDevice.GetConfigInfo();
        }
        
        /// <summary>
        /// This factor enters the signal range in OnCreate: 1E7 times the factor gives ±1E4 before
        /// m_dFactor is applied.
        /// </summary>
        public override double GetDataTransmitFactor()
        {
            return 1E-3;
        }
        
        /// <summary>
        /// The overriding method returns false for this channel in every case.
        /// </summary>
        protected override bool NoMoreDataCommandAllowed()
        {
            // Returning false means this channel gets no NoMoreData command.
            return false;
        }

        /// <summary>
        /// Wires this channel to its detector device and builds every data type, property and
        /// command the other members use, then returns the new channel symbol. The channel's units
        /// come from the config entry at iChannelID, so that index must be inside m_ChannelUnits.
        /// </summary>
        public override IChannel OnCreate(IDDK cmDDK, CmDet_Device DecadeDevice, string name, int iChannelID)
        {
            m_cmDDK = cmDDK;
            m_DetDevice = DecadeDevice;
            m_DataPacketEx = null;
            string units = m_DetDevice.GetConfigInfo().m_ChannelUnits[iChannelID];
            
            // m_dFactor converts raw detector values into the configured units, and GetChannelData
            // and OnRefreshStatus multiply every signal by it. If the result comes out as 0.0, it
            // is reset to 1.0 so that scaling cannot flatten the signal to zero.
            m_dFactor = 1.0 / CmDecadeConfigInfo.GetDecadeSignalFactor(units);
            if (m_dFactor == 0.0) m_dFactor = 1.0;

            // For example, a signal factor of 1000 gives m_dFactor 0.001, so dRange = 1E7 × 0.001
            // × 1E-3 = 10 and the channel accepts values from -10 to 10.
            double dRange = 10000000.0 * m_dFactor * GetDataTransmitFactor();
            ITypeDouble TDeltaECell = cmDDK.CreateDouble(-dRange, dRange, 6);
            TDeltaECell.Unit = units;
            m_CmDevice = cmDDK.CreateChannel(name, "Signal from detector", TDeltaECell);

            // The channel is hung under the detector's device symbol. Its acquisition on/off
            // commands and its data-finished event are routed to handlers here and in the base
            // class.
            m_CmDevice.SetOwner(m_DetDevice.CmDevice);
            m_CmDevice.AcquisitionOffCommand.OnCommand += new CommandEventHandler(this.OnAcqOff);
            m_CmDevice.AcquisitionOnCommand.OnCommand += new CommandEventHandler(this.OnAcqOn);
            m_CmDevice.OnDataFinished += new DataFinishedEventHandler(CmDevice_OnDataFinished);
            string channelNumdescription;

            // ChannelID is stored 1-based (iChannelID + 1). GetChannelData passes this value to
            // GetChromTraceDataDbl, while the command handlers use the 0-based GetChannelId().
            ITypeInt channelCount = cmDDK.CreateInt(1, m_DetDevice.GetMaxOfChannels());
            channelCount.Unit = "--";
            channelNumdescription = "Channel number.";
            this.m_ChNumberProperty = this.m_CmDevice.CreateProperty("ChannelID", 
                channelNumdescription, channelCount);
            this.m_CmDevice.AddPropertyToChannelInfo(this.m_ChNumberProperty);
            this.m_ChNumberProperty.Update(iChannelID + 1);

            // Named values list the allowed DC data rates from CmDecadeMethodInfo.m_iDataRates.
            // NamedValuesOnly is not set on this type, so the 1..100 Hz bounds are the only limit
            // placed here.
            TDCRateType = cmDDK.CreateInt(1, 100);
            TDCRateType.Unit = "Hz";
            for (int i = 0; i < CmDecadeMethodInfo.m_iDataRates.Length; i++)
                TDCRateType.AddNamedValue(string.Empty, CmDecadeMethodInfo.m_iDataRates[i]);

            // The standard potential range is ±2.5 V; the Roxy variant allows ±4.9 V. The detector
            // type picks between them in CreateDCModeProperties.
            TECellType = cmDDK.CreateDouble(-2.5, 2.5, 2);
            TECellType.Unit = "V";
            
            TECellTypeRoxy = cmDDK.CreateDouble(-4.9, 4.9, 2);
            TECellTypeRoxy.Unit = "V";

            // TTCellType1 starts at 0.1 s and TTCellType at 0 s; both are in seconds with two
            // decimals.
            TTCellType1 = cmDDK.CreateDouble(0.1, 2.0, 2);
            TTCellType1.Unit = "s";

            TTCellType = cmDDK.CreateDouble(0, 2.0, 2);
            TTCellType.Unit = "s";

            TExtPulseSamplingType = cmDDK.CreateInt(0, 25);
            TExtPulseSamplingType.Unit = "";
                        
            // This one On/Off type is shared by Cell_On, ExtPulse_Mode and Output_Compensation, so
            // all three accept only 0 and 1.
            TOnOffType = cmDDK.CreateInt(0, 1);
            TOnOffType.Unit = "";
            TOnOffType.NamedValuesOnly = true;
            TOnOffType.AddNamedValue("Off", 0);
            TOnOffType.AddNamedValue("On", 1);  
          
            ITypeInt TCellModeType = cmDDK.CreateInt(0, 1);
            TCellModeType.Unit = "";
            TCellModeType.NamedValuesOnly = true;
            TCellModeType.AddNamedValue("DC", 0);
            TCellModeType.AddNamedValue("Pulse", 1);

            ITypeInt TPolarityType = cmDDK.CreateInt(0, 1);
            TPolarityType.Unit = "";
            TPolarityType.NamedValuesOnly = true;
            TPolarityType.AddNamedValue("Negative", 0);
            TPolarityType.AddNamedValue("Positive", 1);

            // The bounds are the first and last array entries, so the range table must be in
            // ascending order. NamedValuesOnly then restricts input to the listed entries. The
            // micro sign is swapped for 'u', so the unit reads "uA".
            ITypeDouble TOutputRange = cmDDK.CreateDouble(TOutputSettings.m_dOutputRanges_uA[0], TOutputSettings.m_dOutputRanges_uA[TOutputSettings.m_dOutputRanges_uA.Length - 1], 5);
            TOutputRange.Unit = "µA";
            TOutputRange.Unit = TOutputRange.Unit.Replace('µ', 'u');
            TOutputRange.NamedValuesOnly = true;
            for (int i = 0; i < TOutputSettings.m_dOutputRanges_uA.Length; i++)
                TOutputRange.AddNamedValue(string.Empty, TOutputSettings.m_dOutputRanges_uA[i]);
            
            // The Roxy tables are used instead of TOutputRange only when the configured detector
            // type is eRoxy, as chosen further down in this method.
            ITypeDouble TOutputRange_Roxy = cmDDK.CreateDouble(TOutputSettings.m_dRoxyOutputRanges_uA[0], TOutputSettings.m_dRoxyOutputRanges_uA[TOutputSettings.m_dRoxyOutputRanges_uA.Length - 1], 3);
            TOutputRange_Roxy.Unit = "µA";
            TOutputRange_Roxy.Unit = TOutputRange_Roxy.Unit.Replace('µ', 'u');
            TOutputRange_Roxy.NamedValuesOnly = true;
            for (int i = 0; i < TOutputSettings.m_dRoxyOutputRanges_uA.Length; i++)
                TOutputRange_Roxy.AddNamedValue(string.Empty, TOutputSettings.m_dRoxyOutputRanges_uA[i]);

            ITypeDouble TPulseRange_Roxy = cmDDK.CreateDouble(TOutputSettings.m_dRoxyPulseOutputRanges_uA[0], TOutputSettings.m_dRoxyPulseOutputRanges_uA[TOutputSettings.m_dRoxyPulseOutputRanges_uA.Length - 1], 3);
            TPulseRange_Roxy.Unit = "µA";
            TPulseRange_Roxy.Unit = TPulseRange_Roxy.Unit.Replace('µ', 'u');
            TPulseRange_Roxy.NamedValuesOnly = true;
            for (int i = 0; i < TOutputSettings.m_dRoxyPulseOutputRanges_uA.Length; i++)
                TPulseRange_Roxy.AddNamedValue(string.Empty, TOutputSettings.m_dRoxyPulseOutputRanges_uA[i]);

            // This creates 21 named offsets in steps of 5: i = 0 gives -50, i = 10 gives 0 and i =
            // 20 gives 50.
            ITypeInt TOutputOffset = cmDDK.CreateInt(-50, 50);
            TOutputOffset.Unit = "%";
            TOutputOffset.NamedValuesOnly = true;
            for (int i = 0; i < 21; i++)
                TOutputOffset.AddNamedValue(string.Empty, -50 + 5 * i);

            // The first two filter entries are labelled RAW and OFF; the rest are plain
            // frequencies. OnSetDoublePropertyEx also derives the DC data rate from the chosen
            // value.
            ITypeDouble TOutputFilterRate_DC = cmDDK.CreateDouble(0, 100.0, 3);
            TOutputFilterRate_DC.Unit = "Hz";
            TOutputFilterRate_DC.NamedValuesOnly = true;
            TOutputFilterRate_DC.AddNamedValue("RAW", TOutputSettings.DCOutputFilterFrq[0]);
            TOutputFilterRate_DC.AddNamedValue("OFF", TOutputSettings.DCOutputFilterFrq[1]);
            for (int i = 2; i < TOutputSettings.DCOutputFilterFrq.Length; i++)
                TOutputFilterRate_DC.AddNamedValue(string.Empty, TOutputSettings.DCOutputFilterFrq[i]);

            // The pulse filter tops out at 0.5 Hz, and only its first entry carries a label (OFF).
            ITypeDouble TOutputFilterRate_PULSE = cmDDK.CreateDouble(0, 0.5, 3);
            TOutputFilterRate_PULSE.Unit = "Hz";
            TOutputFilterRate_PULSE.NamedValuesOnly = true;
            TOutputFilterRate_PULSE.AddNamedValue("OFF", TOutputSettings.PulseOutputFilterFrq[0]);
            for (int i = 1; i < TOutputSettings.PulseOutputFilterFrq.Length; i++)
                TOutputFilterRate_PULSE.AddNamedValue(string.Empty, TOutputSettings.PulseOutputFilterFrq[i]);

            string description;
            description = "Properties of the cell";

            description = "The state of the cell [On/Off]";
            // Cell_On starts at 1 (On). Its setter goes through the shared handler, which sends
            // eCmCmd_SetCellOn.
            m_CellOn = m_CmDevice.CreateProperty("Cell_On", description, TOnOffType);
            m_CellOn.OnSetProperty += new SetPropertyEventHandler(this.OnSetDoublePropertyEx);
            m_CellOn.Update(1);
            
            description = "The operation mode of the cell";
            // Mode has its own handler, which sends eCmCmd_SetCellMode. The initial value is 0
            // (DC), and OnRefreshStatus then overwrites it from the device status.
            m_CellMode = m_CmDevice.CreateProperty("Mode", description, TCellModeType);
            m_CellMode.OnSetProperty += new SetPropertyEventHandler(this.OnSetCellMode);
            m_CellMode.Update(0);

            description = "Uncompensated cell current";
            // Named values put labels on specific readings outside the -10..10 range. Two pairs of
            // readings share a label.
            ITypeDouble TCurr = cmDDK.CreateDouble(-10.0, 10.0, 3);
            TCurr.Unit = "";
            TCurr.AddNamedValue("PAD_overload", 32.76);
            TCurr.AddNamedValue("PAD_overload", 327.6);
            TCurr.AddNamedValue("Out_of_range", 327.61);
            TCurr.AddNamedValue("Cell_off", 327.62);
            TCurr.AddNamedValue("Calculating_IC___", 327.63);
            TCurr.AddNamedValue("Calculating_IC___", 327.64);
            TCurr.AddNamedValue("Calculating_IC__", 327.65);
            TCurr.AddNamedValue("Calculating_IC_", 327.66);
            TCurr.AddNamedValue("Calculating_IC", 327.67);
            // Current, CurrentUnits, VOut, ECell, CellStatus and CellStatusEx have no setter
            // handler. OnRefreshStatus fills them from the polled device status.
            m_ICell = m_CmDevice.CreateProperty("Current", description, TCurr);
            m_ICell.Update(0);

            description = "Units of cell current";
            ITypeString TCurrUnits = cmDDK.CreateString(10);
            m_CurrentUnits = m_CmDevice.CreateProperty("CurrentUnits", description, TCurrUnits);

            description = "Analog output voltage";
            ITypeDouble TCurrOut = cmDDK.CreateDouble(-10.0, 10.0, 3);
            TCurrOut.Unit = "V";
            m_VCellOut = m_CmDevice.CreateProperty("VOut", description, TCurrOut);
            m_VCellOut.Update(0);

            description = "Cell potential";
            ITypeDouble TEcell = cmDDK.CreateDouble(-2.5, 2.5, 2);
            TEcell.Unit = "V";
            m_ECell = m_CmDevice.CreateProperty("ECell", description, TEcell);
            m_ECell.Update(0);

            // A single 100-character string type serves both status properties.
            ITypeString TStatus = cmDDK.CreateString(100);

            description = "Status of the cell";
            m_CellStatus = m_CmDevice.CreateProperty("CellStatus", description, TStatus);

            description = "Extended status of the cell";
            m_CellStatusEx = m_CmDevice.CreateProperty("CellStatusEx", description, TStatus);

            // This call must come after m_CmDevice and the rate and potential types exist, because
            // CreateDCModeProperties uses them.
            CreateDCModeProperties();

            //General
            description = "The current PAD1 settings.";
            // PAD1_Settings holds the PAD1 text up to 500 characters; its setter only logs and
            // stores the text. In demo mode it starts with a fixed sample string.
            ITypeString TPAD1Settings = m_cmDDK.CreateString(500);
            m_PAD1SettingsString = m_CmDevice.CreateProperty("PAD1_Settings", description, TPAD1Settings);
            m_PAD1SettingsString.OnSetProperty += new SetPropertyEventHandler(this.OnSetPAD1String);
            m_PAD1SettingsString.Update("");
            if (m_DetDevice.GetConfigInfo().m_bDemoMode)
                m_PAD1SettingsString.Update("11!100!100!100!500!200!-300!100!500!100!-300!20!");

            // ExtPulse_Mode selects between the PAD1 and PAD2 strings when program steps are read
            // and validated.
            m_CellPulseExModeOn = m_CmDevice.CreateProperty("ExtPulse_Mode", "Extended pulse mode", TOnOffType);
            m_CellPulseExModeOn.OnSetProperty += new SetPropertyEventHandler(this.OnSetCellPulseExModeOn);
            m_CellPulseExModeOn.Update(0);

            // PAD2 text may be up to 1000 characters. UpdateDataRateFromPAD2String parses this
            // property's current value to derive the pulse data rate.
            description = "The current PAD2 settings.";
            ITypeString TPAD2Settings = m_cmDDK.CreateString(1000);
            m_PAD2SettingsString = m_CmDevice.CreateProperty("PAD2_Settings", description, TPAD2Settings);
            m_PAD2SettingsString.OnSetProperty += new SetPropertyEventHandler(this.OnSetPAD2String);
            m_PAD2SettingsString.Update("");
            if (m_DetDevice.GetConfigInfo().m_bDemoMode)
                m_PAD2SettingsString.Update("12!0#-200!40#-200!50#0!210#110#S!220#220!460#220!470#0!560#0#E!570#-2000!580#-2000!590#600!600#-200!");

            description = "This option releases or applies an autozero offset. If off, any " +
                "applied autozero offset will be released and the " +
                "uncompensated cell current will be applied to the output " +
                "of the measurement cell";
            // Output_Compensation starts Off. AZCommand_OnCommand sets it to 1 locally after it
            // sends the autozero command.
            m_CellOutputCompensationOn = m_CmDevice.CreateProperty("Output_Compensation", description, TOnOffType);
            m_CellOutputCompensationOn.OnSetProperty += new SetPropertyEventHandler(this.OnSetDoublePropertyEx);
            m_CellOutputCompensationOn.Update(0);

            description = "The output range for the measurement cell in the DC mode. "+
                "The range can be also changed later as a part of the time program.";
            //currently roxy only for decade ultra
            if (DecadeDetectorType.eRoxy == DecadeConfigInfo().m_DetectorType)
                m_CellDCOutputRange = m_CmDevice.CreateProperty("Output_DCRange", description, TOutputRange_Roxy);
            else
                m_CellDCOutputRange = m_CmDevice.CreateProperty("Output_DCRange", description, TOutputRange);
            // The DC range starts at 1.0 µA; MethodFromProgramSteps later converts values of this
            // unit into an integer and a unit string.
            m_CellDCOutputRange.OnSetProperty += new SetPropertyEventHandler(this.OnSetDoublePropertyEx);
            m_CellDCOutputRange.Update(1.0);
            
            description = "The output range for the measurement cell in the Pulse mode. " +
                "The range can be also changed later as a part of the time program.";
            if (DecadeDetectorType.eRoxy == DecadeConfigInfo().m_DetectorType)
                m_CellPulseOutputRange = m_CmDevice.CreateProperty("Output_PulseRange", description, TPulseRange_Roxy);
            else
                m_CellPulseOutputRange = m_CmDevice.CreateProperty("Output_PulseRange", description, TOutputRange);
            // The pulse range gets the Roxy pulse table or the common range table, by the same
            // detector check as the DC range.
            m_CellPulseOutputRange.OnSetProperty += new SetPropertyEventHandler(this.OnSetDoublePropertyEx);
            m_CellPulseOutputRange.Update(1.0);

            description = "The output offset for the measurement cell in the DC mode. " +
                "The offset is set in percentage of the signal range.";
            // DC and pulse offsets share TOutputOffset but have separate properties and separate
            // device commands.
            m_CellDCOutputOffset = m_CmDevice.CreateProperty("Output_DCOffset", description, TOutputOffset);
            m_CellDCOutputOffset.OnSetProperty += new SetPropertyEventHandler(this.OnSetDoublePropertyEx);
            m_CellDCOutputOffset.Update(0);

            description = "The output offset for the measurement cell in the Pulse mode. " +
                "The offset is set in percentage of the signal range.";
            m_CellPulseOutputOffset = m_CmDevice.CreateProperty("Output_PulseOffset", description, TOutputOffset);
            m_CellPulseOutputOffset.OnSetProperty += new SetPropertyEventHandler(this.OnSetDoublePropertyEx);
            m_CellPulseOutputOffset.Update(0);

            description = "The cut-off frequency of the filter for the measurement cell in the DC mode.";
            // Changing this property also updates DataRate_DC through OnSetDoublePropertyEx.
            m_CellOutputFilterRateDC = m_CmDevice.CreateProperty("Output_DCFilterCutoff", description, TOutputFilterRate_DC);
            m_CellOutputFilterRateDC.OnSetProperty += new SetPropertyEventHandler(this.OnSetDoublePropertyEx);
            m_CellOutputFilterRateDC.Update(0.5);

            description = "The cut-off frequency of the filter for the measurement cell in the Pulse mode.";
            m_CellOutputFilterRatePulse = m_CmDevice.CreateProperty("Output_PulseFilterCutoff", description, TOutputFilterRate_PULSE);
            m_CellOutputFilterRatePulse.OnSetProperty += new SetPropertyEventHandler(this.OnSetDoublePropertyEx);
            m_CellOutputFilterRatePulse.Update(0.5);

            description = "The polarity of the signal for the measurement cell in the DC mode. " +
                "The polarity may be used for simple switching of negative peaks to positive values.";
            // Both polarities start at 1 (Positive).
            m_CellDCOutputPolarity = m_CmDevice.CreateProperty("Output_DCPolarity", description, TPolarityType);
            m_CellDCOutputPolarity.OnSetProperty += new SetPropertyEventHandler(this.OnSetDoublePropertyEx);
            m_CellDCOutputPolarity.Update(1);

            description = "The polarity of the signal for the measurement cell in the Pulse mode. " +
                "The polarity may be used for simple switching of negative peaks to positive values.";
            m_CellPulseOutputPolarity = m_CmDevice.CreateProperty("Output_PulsePolarity", description, TPolarityType);
            m_CellPulseOutputPolarity.OnSetProperty += new SetPropertyEventHandler(this.OnSetDoublePropertyEx);
            m_CellPulseOutputPolarity.Update(1);
            
            description = "The time table line.";
            ITypeString TTimeTableLine = m_cmDDK.CreateString(100);
            // The time table line takes the form "action:value". OnSetTTLine parses it and sends
            // it to the device, and ValidateProgramLists checks it in program steps.
            m_CellTTLine = m_CmDevice.CreateProperty("TimeTable_Line", description, TTimeTableLine);
            m_CellTTLine.OnSetProperty += new SetPropertyEventHandler(OnSetTTLine);
            m_CellTTLine.Update("");

            // Autozero is a command rather than a property. Its handler sends eCmCmd_CellAZ.
            ICommand AZCommand = m_CmDevice.CreateCommand("Autozero", "Applies compensation of output signal to zero or offset level.");
            AZCommand.OnCommand += new CommandEventHandler(this.AZCommand_OnCommand);

            // Both the time step factor and the time step divisor are limited to 1..10000.
            m_CmDevice.TimeStepFactorProperty.DataType.Minimum = 1;
            m_CmDevice.TimeStepFactorProperty.DataType.Maximum = 10000;
            m_CmDevice.TimeStepDivisorProperty.DataType.Minimum = 1;
            m_CmDevice.TimeStepDivisorProperty.DataType.Maximum = 10000; 

            ITypeDouble TChannelTime = cmDDK.CreateDouble(0, 1000.0, 3);
            TChannelTime.Unit = "min";
            // ChannelTime is written by GetChannelData for each sample it receives, in minutes
            // since acquisition start plus the sample offset.
            m_ChannelTimeProperty = m_CmDevice.CreateProperty("ChannelTime", "Internal time of the channel.", TChannelTime);

            return m_CmDevice;
        }

        /// <summary>
        /// Creates the DC data rate and the cell potential, which start at 10 Hz and 0.5 V. Roxy
        /// detectors get the ±4.9 V potential type and all others get ±2.5 V.
        /// </summary>
        private void CreateDCModeProperties()
        {
            //DC mode properties
            String description;
            description = "The data rate of the sensor of the cell for the DC mode";
            m_CellDCDataRate = m_CmDevice.CreateProperty("DataRate_DC", description, TDCRateType);
            m_CellDCDataRate.OnSetProperty += new SetPropertyEventHandler(this.OnSetDoublePropertyEx);
            m_CellDCDataRate.Update(10);

            description = "The potential set on the measurement cell in the DC mode";
            if (DecadeDetectorType.eRoxy == DecadeConfigInfo().m_DetectorType) //currently only for decade ultra 
                m_CellDCECell = m_CmDevice.CreateProperty("Potential", description, TECellTypeRoxy);
            else
                m_CellDCECell = m_CmDevice.CreateProperty("Potential", description, TECellType);
            m_CellDCECell.OnSetProperty += new SetPropertyEventHandler(this.OnSetDoublePropertyEx);
            m_CellDCECell.Update(0.5);
        }

        /// <summary>
        /// After the base connect, the acquisition state is forced to Off. OnRefreshStatus
        /// publishes the live signal only while that state is 0.
        /// </summary>
        public override void OnConnect()
        {
            base.OnConnect();

            m_CmDevice.AcquisitionStateProperty.Update(0); //Off
        }
        
        public override void OnDisconnect()
        {
            base.OnDisconnect();
        }
        
        /// <summary>
        /// Returns -1 for every property name; the setter handlers here choose their own command
        /// ids.
        /// </summary>
        protected override int GetCmdId(string sPropertyName)
        {
            return -1;
        }
        
        /// <summary>
        /// Stores the new mode first, so the property changes even when no command is sent. The
        /// command goes out only when MethodDownloadTimeIsOver(2000) is true; a null value or the
        /// wrong argument type does nothing.
        /// </summary>
        private void OnSetCellMode(Dionex.Chromeleon.Symbols.SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs argsInt = args as SetIntPropertyEventArgs;
            if (argsInt != null)
            {
                IIntProperty intProperty = args.Property as IIntProperty;
                if (intProperty != null)
                {
                    if (argsInt.NewValue.HasValue)
                    {
                        intProperty.Update(argsInt.NewValue.Value);
                        
                        if (m_DetDevice.MethodDownloadTimeIsOver(2000))
                        {
                            // MAKEDWORD packs the 0-based channel id and the mode value, each cast
                            // to short, into the single int the device command carries.
                            CmCommandInfoBase cCmd1 = new CmCommandInfoBase((int)ECmCommand.eCmCmd_SetCellMode,
                                (int)CmMisc.MAKEDWORD((short)GetChannelId(), (short)argsInt.NewValue.Value));
                            m_DetDevice.SendDCCommand(ref cCmd1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as OnSetCellMode: the property is updated, and eCmCmd_SetCellPulseExMode is
        /// sent only after the download window.
        /// </summary>
        private void OnSetCellPulseExModeOn(Dionex.Chromeleon.Symbols.SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs argsInt = args as SetIntPropertyEventArgs;
            if (argsInt != null)
            {
                IIntProperty intProperty = args.Property as IIntProperty;
                if (intProperty != null)
                {
                    if (argsInt.NewValue.HasValue)
                    {
                        intProperty.Update(argsInt.NewValue.Value);
                        
                        if (m_DetDevice.MethodDownloadTimeIsOver(2000))
                        {
                            CmCommandInfoBase cCmd1 = new CmCommandInfoBase((int)ECmCommand.eCmCmd_SetCellPulseExMode,
                                (int)CmMisc.MAKEDWORD((short)GetChannelId(), (short)argsInt.NewValue.Value));
                            m_DetDevice.SendDCCommand(ref cCmd1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The property always stores the new text, but the device command is sent only when the
        /// text splits into exactly two parts on ':' and the action is known. GetValues must also
        /// resolve it into a table row and a scaled value for the current detector type and cell
        /// mode; if that fails, the method returns quietly.
        /// </summary>
        private void OnSetTTLine(Dionex.Chromeleon.Symbols.SetPropertyEventArgs args)
        {
            if (args.Property == null)
                return;

            SetStringPropertyEventArgs argsString = args as SetStringPropertyEventArgs;
            if (argsString != null)
            {
                string newValue = argsString.NewValue;
                m_CellTTLine.Update(newValue);
                string[] list = newValue.Split(':');
                if (list.Length == 2)
                {
                    if (TimeTableOperations.IsCorrectAction(list[0]))
                    {
                        int index = TimeTableOperations.IndexFromTTActionsString(list[0]);

                        int iTableRow = 0;
                        double dScaledValue = 0;
                        if (!TimeTableOperations.GetValues(DecadeConfigInfo().m_DetectorType, (ECellMode)m_CellMode.Value.Value, index,
                               list[1], ref iTableRow, ref dScaledValue))
                            return;

                        //Send line to device
                        try
                        {
                            // The payload order is channel id, action index, table row, scaled
                            // value, then the raw value text with a length argument of 10. Only
                            // the first Size bytes of the serializer's array are copied into the
                            // command.
                            BinarySerialization Serialization = new BinarySerialization();
                            Serialization.Add(GetChannelId());
                            Serialization.Add(index);
                            Serialization.Add(iTableRow);
                            Serialization.Add(dScaledValue);
                            Serialization.Add(list[1], 10);
                            byte[] Data = new byte[Serialization.Size];
                            Buffer.BlockCopy(Serialization.Array, 0, Data, 0, Serialization.Size);
                            CmCommandInfoBase cCmd = new CmCommandInfoBase((int)ECmCommand.eCmCmd_SetTTOperation, Data);
                            m_DetDevice.SendDCCommand(ref cCmd);
                            string s = string.Format("DetChannel {0} -------------->SendDCCommand eCmCmd_SetTTOperation: {1}", GetChannelId(), index);
                            CmLog.LOG(s);
                        }
                        catch (ArgumentOutOfRangeException e)
                        {
                            m_CmDevice.AuditMessage(AuditLevel.Error, e.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Logs and stores the PAD1 text; no device command is sent from here.
        /// </summary>
        private void OnSetPAD1String(Dionex.Chromeleon.Symbols.SetPropertyEventArgs args)
        {
            if (args.Property == null)
                return;
            //-----Common-----
            SetStringPropertyEventArgs argsString = args as SetStringPropertyEventArgs;
            if (argsString != null)
            {
                string newValue = argsString.NewValue;
                CmLog.LOG(String.Format("OnSetPAD1String: '{0}'", newValue));
                m_PAD1SettingsString.Update(newValue);
            }
        }

       /// <summary>
       /// Logs and stores the PAD2 text without sending a command, like OnSetPAD1String.
       /// </summary>
       private void OnSetPAD2String(Dionex.Chromeleon.Symbols.SetPropertyEventArgs args)
        {
            if (args.Property == null)
                return;
            //-----Common-----
            SetStringPropertyEventArgs argsString = args as SetStringPropertyEventArgs;
            if (argsString != null)
            {
                string newValue = argsString.NewValue;
                CmLog.LOG(String.Format("OnSetPAD2String: '{0}'", newValue));
                m_PAD2SettingsString.Update(newValue);
            }
        }

        /// <summary>
        /// This single handler serves both double and int properties, despite its name. It first
        /// stores the value, then maps the property name to a device command id. Properties that
        /// match no name are stored only.
        /// </summary>
        private void OnSetDoublePropertyEx(Dionex.Chromeleon.Symbols.SetPropertyEventArgs args)
        {
            if (args.Property == null)
                return;

            // While a run is active and past the download window, changing DataRate_DC is refused
            // with a warning and the property keeps its old value.
            if (m_DetDevice.IsRunning() && m_DetDevice.MethodDownloadTimeIsOver(2000) &&
                args.Property.Name == m_CellDCDataRate.Name)
            {
                m_DetDevice.AuditMessage(AuditLevel.Warning, "This operation is not available during data acquisition.");
                return;
            }

            //-----Specific-----
            int iCmdId = -1;
            SetDoublePropertyEventArgs argsDouble = args as SetDoublePropertyEventArgs;
            if (argsDouble != null)
            {
                IDoubleProperty prop = args.Property as IDoubleProperty;
                if (prop != null)
                    if (argsDouble.NewValue.HasValue)
                        prop.Update(argsDouble.NewValue.Value);

                // Only the double properties for potential, ranges and filters map to command ids
                // here; any other double property is stored without a command.
                if (prop.Name == m_CellDCECell.Name)
                    iCmdId = (int)ECmCommand.eCmCmd_SetDCPot;
                else if (prop.Name == m_CellDCOutputRange.Name)
                    iCmdId = (int)ECmCommand.eCmCmd_SetDCCurrentRange;
                else if (prop.Name == m_CellPulseOutputRange.Name)
                    iCmdId = (int)ECmCommand.eCmCmd_SetPulseCurrentRange;
                else if (prop.Name == m_CellOutputFilterRateDC.Name)
                {
                    iCmdId = (int)ECmCommand.eCmCmd_SetDCOutputFilterFrq;
                    //Change also the data rate according Decade Mainfram !!!
                    int iRate = TOutputSettings.DCDataRateFromFilterFrq(argsDouble.NewValue.Value);
                    m_CellDCDataRate.Update(iRate);
                }
                else if (prop.Name == m_CellOutputFilterRatePulse.Name)
                    iCmdId = (int)ECmCommand.eCmCmd_SetPulseOutputFilterFrq;

                if (iCmdId != -1)
                {
                    if (m_DetDevice.MethodDownloadTimeIsOver(2000))
                    {
                        // For double commands the packed int carries the channel id and 0, and the
                        // value itself travels as the third constructor argument.
                        int val = (int)CmMisc.MAKEDWORD((short)GetChannelId(), (short)0);
                        CmCommandInfoBase cCmd = new CmCommandInfoBase(iCmdId, val, prop.Value.Value);
                        m_DetDevice.SendDCCommand(ref cCmd);
                    }
                }

                // Returning here keeps double arguments out of the int branch below.
                return;
            }

            // In the int branch the new value is packed with the channel id into one int, e.g.
            // channel 0 and offset -10, and sent only after the download window.
            SetIntPropertyEventArgs argsIntEx = args as SetIntPropertyEventArgs;
            if (argsIntEx != null)
            {
                IIntProperty propEx = args.Property as IIntProperty;
                if (propEx != null)
                    if (argsIntEx.NewValue.HasValue)
                        propEx.Update(argsIntEx.NewValue.Value);
                
                if (propEx.Name == m_CellOn.Name)
                    iCmdId = (int)ECmCommand.eCmCmd_SetCellOn;
                else if (propEx.Name == m_CellMode.Name)
                    iCmdId = (int)ECmCommand.eCmCmd_SetCellMode;
                else if (propEx.Name == m_CellOutputCompensationOn.Name)
                    iCmdId = (int)ECmCommand.eCmCmd_SetOutputCompen;
                else if (propEx.Name == m_CellDCOutputOffset.Name)
                    iCmdId = (int)ECmCommand.eCmCmd_SetDCOutputOffset;
                else if (propEx.Name == m_CellDCOutputPolarity.Name)
                    iCmdId = (int)ECmCommand.eCmCmd_SetDCOutputPolarity;
                else if (propEx.Name == m_CellPulseOutputOffset.Name)
                    iCmdId = (int)ECmCommand.eCmCmd_SetPulseOutputOffset;
                else if (propEx.Name == m_CellPulseOutputPolarity.Name)
                    iCmdId = (int)ECmCommand.eCmCmd_SetPulseOutputPolarity;
                else if (propEx.Name == m_CellDCDataRate.Name)
                    iCmdId = (int)ECmCommand.eCmcmd_SetDCDataRate;
                           
                if (iCmdId != -1)
                {
                    if (m_DetDevice.MethodDownloadTimeIsOver(2000))
                    {
                        int val = (int)CmMisc.MAKEDWORD((short)GetChannelId(), (short)argsIntEx.NewValue.Value);
                        CmCommandInfoBase cCmd = new CmCommandInfoBase(iCmdId, val);
                        m_DetDevice.SendDCCommand(ref cCmd);

                        string s = string.Format("DetChannel {0} -------------->SendDCCommand {1}", GetChannelId(), iCmdId);
                        CmLog.LOG(s);
                    }
                }
            }
        }

        /// <summary>
        /// Sends autozero for this channel without checking the download window.
        /// Output_Compensation is then set to 1 locally, because the device applies compensation as
        /// part of autozero.
        /// </summary>
        public void AZCommand_OnCommand(CommandEventArgs args)
        {
            CmCommandInfoBase cCmd = new CmCommandInfoBase((int)ECmCommand.eCmCmd_CellAZ, (int)CmMisc.MAKEDWORD((short)GetChannelId(), (short)0));
            m_DetDevice.SendDCCommand(ref cCmd);
            //This command performs autozero, consequently Out_compensation becomes ON !
            m_CellOutputCompensationOn.Update(1);
        }

        /// <summary>
        /// Sets the channel data rate from a method. DC uses the configured rate in Hz. Pulse uses
        /// 1000 divided by the total pulse length in ms, from the PAD1 or the PAD2 settings as
        /// m_bExtPulseSettings selects; for example, 500 ms gives 2 Hz. Lengths of 0.1 ms or less,
        /// and other modes, leave the rate unchanged.
        /// </summary>
        public void OnMethodUpdate(CmDecadeMethodInfo CmMethodInfo)
        {
            int iChannelID = GetChannelId();
            if (CmMethodInfo.m_CellSettings[iChannelID].m_eCellMode == ECellMode.eDC)
            {
                OnSetDataRate(CmMethodInfo.m_CellSettings[iChannelID].m_OutputSettings.m_iDataRateHz);
            }
            else if (CmMethodInfo.m_CellSettings[iChannelID].m_eCellMode == ECellMode.ePulse)
            {
                double dTotalPulseLength_mSec = 0.0;
                if (CmMethodInfo.m_CellSettings[iChannelID].m_bExtPulseSettings == 0)
                {
                    dTotalPulseLength_mSec = CmMethodInfo.m_CellSettings[iChannelID].m_PulseSettings.TotalPulseLength_mSec();
                }
                else
                {
                    dTotalPulseLength_mSec = CmMethodInfo.m_CellSettings[iChannelID].m_PulseSettingsEx.TotalPulseLength_mSec();
                }

                if (dTotalPulseLength_mSec > 0.1)
                    OnSetDataRate(1000.0 / dTotalPulseLength_mSec);
            }
        }

        /// <summary>
        /// Derives the data rate from a device response list. Command 0 gives the 1-based cell
        /// mode, so "1" maps to enum value 0. In DC mode, command 116 gives the rate with "Hz"
        /// stripped. In pulse mode without PAD2, command 34 gives the pulse length with "ms"
        /// stripped; for example, "250ms" gives 1000 / 250 = 4 Hz.
        /// </summary>
        public void UpdateDataRateFrom5FString(string ResponseStringCmd5F)
        {
            var ResponseFromCmd5F = new List<CCymetraCommand>();
            Decade_Device.ResponseListFromCmd5F(ResponseStringCmd5F, ref ResponseFromCmd5F);

            CCymetraCommand CymetraCommand = null;
            ECellMode eMode = ECellMode.eNone;
            int cmdn = 0; //1. Cell mode
            int channel = GetChannelId() + 1;
            int intValue = 0;
            if (Decade_Device.FindCommand(channel, cmdn, ResponseFromCmd5F, ref CymetraCommand))
            {
                if (int.TryParse(CymetraCommand.stringValue, out intValue))
                    eMode = (Torretia.Decade_Base.ECellMode)(intValue - 1);
            }
            if (eMode == ECellMode.eDC)
            {
                cmdn = 116; //116. Data rate dc(142. Data rate(Pulse))
                if (Decade_Device.FindCommand(channel, cmdn, ResponseFromCmd5F, ref CymetraCommand))
                {
                    var strValue = CymetraCommand.stringValue.Replace("Hz", "");
                    if (int.TryParse(strValue, out intValue))
                        this.OnSetDataRate(intValue);
                }
            }
            else if (ECellMode.ePulse == eMode)
            {
                bool bPAD2On = false;
                cmdn = 140; //140. Extended pulse mode
                if (Decade_Device.FindCommand(channel, cmdn, ResponseFromCmd5F, ref CymetraCommand))
                {
                    var strValue = CymetraCommand.stringValue;
                    if (int.TryParse(strValue, out intValue))
                    {
                        if (intValue == (int)EExtendedMode.ePAD2)
                            bPAD2On = true;
                    }
                }
                // When PAD2 is active, this method does not set the rate;
                // UpdateDataRateFromPAD2String derives it from the PAD2 settings.
                if (!bPAD2On)
                {
                    cmdn = 34; //34. Total pulse length [ms]
                    if (Decade_Device.FindCommand(channel, cmdn, ResponseFromCmd5F, ref CymetraCommand))
                    {
                        var strValue = CymetraCommand.stringValue.Replace("ms", "");
                        if (int.TryParse(strValue, out intValue))
                            if (intValue > 0)
                                this.OnSetDataRate(1000.0 / ((double)intValue));
                    }
                }
            }
        }

        /// <summary>
        /// Only the mode and the extended-mode flag come from the response string. The pulse length
        /// is parsed from the current PAD2_Settings value, so that property must already hold the
        /// PAD2 text (for example via SetPAD2FromString) before this is called. DC mode returns at
        /// once.
        /// </summary>
        public void UpdateDataRateFromPAD2String(string ResponseStringCmd5F)
        //Used only for method upload from File / Get Method From Instrument
        {
            var ResponseFromCmd5F = new List<CCymetraCommand>();
            Decade_Device.ResponseListFromCmd5F(ResponseStringCmd5F, ref ResponseFromCmd5F);

            CCymetraCommand CymetraCommand = null;
            ECellMode eMode = ECellMode.eNone;
            int cmdn = 0; //1. Cell mode
            int channel = GetChannelId() + 1;
            int intValue = 0;
            if (Decade_Device.FindCommand(channel, cmdn, ResponseFromCmd5F, ref CymetraCommand))
            {
                if (int.TryParse(CymetraCommand.stringValue, out intValue))
                    eMode = (Torretia.Decade_Base.ECellMode)(intValue - 1);
            }
            if (eMode == ECellMode.eDC)
                return;
            else if (ECellMode.ePulse == eMode)
            {
                bool bPAD2On = false;
                cmdn = 140; //140. Extended pulse mode
                if (Decade_Device.FindCommand(channel, cmdn, ResponseFromCmd5F, ref CymetraCommand))
                {
                    var strValue = CymetraCommand.stringValue;
                    if (int.TryParse(strValue, out intValue))
                    {
                        if (intValue == (int)EExtendedMode.ePAD2)
                            bPAD2On = true;
                    }
                }
                if (bPAD2On)
                {
                    TPulseSettingsEx TPulseSettEx = new TPulseSettingsEx();
                    if (TPulseSettEx.PAD2FromString(m_PAD2SettingsString.Value))
                    {
                        double dTotalPulseLength_mSec = TPulseSettEx.TotalPulseLength_mSec();
                        // Unlike OnMethodUpdate, any positive length is accepted here; for
                        // example, 200 ms gives 5 Hz.
                        if (dTotalPulseLength_mSec > 0.0)
                            this.OnSetDataRate(1000.0 / dTotalPulseLength_mSec);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the polled status of this cell into the channel properties. The cast requires a
        /// CmDecadeStatusInfo, and the 0-based channel id indexes its cell status array.
        /// </summary>
        public override void OnRefreshStatus(CmStatusInfoBase StatusInfo)
        {
            int iChannelID = GetChannelId();
            CmDecadeStatusInfo CmDecStatus = (CmDecadeStatusInfo)StatusInfo;

            // The live signal is published here only while acquisition is Off; during acquisition,
            // values reach Chromeleon through GetChannelData instead. Both paths scale by
            // m_dFactor.
            if (m_CmDevice.AcquisitionStateProperty.Value == 0)
                m_CmDevice.SignalProperty.Update(StatusInfo.m_dSignal * m_dFactor);

            TCellStatus cellstatus = CmDecStatus.m_CellStatus[iChannelID];
            m_CellMode.Update(cellstatus.iMode);
            m_CellOn.Update(cellstatus.bOn);
            m_ICell.Update(cellstatus.dICell);
            // The micro sign is swapped for 'u' before CurrentUnits is updated, in line with the
            // "uA" units used for the range types.
            cellstatus.ICellUnits = cellstatus.ICellUnits.Replace('µ', 'u');
            m_CurrentUnits.Update(cellstatus.ICellUnits);

            // Overload messages fire only on a change of state. A status that stays in overload
            // produces one "entered" message and, later, one "leaved" message.
            if (ICellOverload && !(TCellStatus.IsOverload(cellstatus.iStatusCode)))
            {
                ICellOverload = false;
                m_CmDevice.AuditMessage(AuditLevel.Normal, string.Format("ICell{0}: leaved stage 'Overload'.", iChannelID + 1));
            }
            else if (!ICellOverload && TCellStatus.IsOverload(cellstatus.iStatusCode))
            {
                ICellOverload = true;
                m_CmDevice.AuditMessage(AuditLevel.Normal, string.Format("ICell{0}: entered stage 'Overload'.", iChannelID + 1));
            }

            if (ICellPADOverload && !(TCellStatus.IsPADOverload(cellstatus.iStatusCode)))
            {
                ICellPADOverload = false;
                m_CmDevice.AuditMessage(AuditLevel.Normal, string.Format("ICell{0}: leaved stage 'PAD Overload'.", iChannelID + 1));
            }
            else if (!ICellPADOverload && TCellStatus.IsPADOverload(cellstatus.iStatusCode))
            {
                ICellPADOverload = true;
                m_CmDevice.AuditMessage(AuditLevel.Normal, string.Format("ICell{0}: entered stage 'PAD Overload'.", iChannelID + 1));
            }

            m_CellStatus.Update(cellstatus.CellStatus);
            m_CellStatusEx.Update(cellstatus.CellStatusEx);
            m_VCellOut.Update(cellstatus.dVOut);
            m_ECell.Update(cellstatus.dE);
        }

        /// <summary>
        /// Fills this channel's cell settings in the Decade method from program steps. The cell
        /// mode is read first, so range, offset, filter and polarity steps are applied only when
        /// they match that mode. Steps are applied in list order, so a later step for the same
        /// property wins.
        /// </summary>
        public void MethodFromProgramSteps(IProgramSteps ProgramSteps, ref CmMethodInfoDetBase MethodInfo, ref List<PointDI>[] ev_steps, ref List<PointDI> hold_steps)
        {
            CmDecadeMethodInfo DecadeMethodInfo = (CmDecadeMethodInfo)MethodInfo;
            // Without a config or a channel name list, the method leaves MethodInfo untouched.
            if (DecadeConfigInfo() == null || DecadeConfigInfo().m_Channels == null)
                return;
            int iChannelID = 0;
            // The method index is the position of this channel's name in the configured channel
            // list. If no name matches, index 0 is used.
            for (int i = 0; i < CmDecadeConfigInfo.ciMaxOfChannels; i++)
            {
                if (this.m_CmDevice.Name == DecadeConfigInfo().m_Channels[i])
                {
                    iChannelID = i;
                    break;
                }
            }

            TCellSettings CellSetting = DecadeMethodInfo.m_CellSettings[iChannelID];
            TOutputSettings OutputSetting = DecadeMethodInfo.m_CellSettings[iChannelID].m_OutputSettings;
            TPulseSettings PulseSetting = DecadeMethodInfo.m_CellSettings[iChannelID].m_PulseSettings;
            TPulseSettingsEx PulseSettingEx = DecadeMethodInfo.m_CellSettings[iChannelID].m_PulseSettingsEx;

            ECellMode eMode = GetCellModeFromProgramLists(ProgramSteps);
            CellSetting.m_eCellMode = eMode;
            double dRange = 0.0;

            for (int i = 0; i < ProgramSteps.Count; i++)
            {
                IPropertyAssignmentStep propertyAssignmentStep = ProgramSteps[i] as IPropertyAssignmentStep;
                if (propertyAssignmentStep != null)
                {
                    // check the step is for this channel
                    if (this.m_CmDevice.Name == propertyAssignmentStep.Property.Owner.Name)
                    {
                        //Common
                        if (propertyAssignmentStep.Property.Name == m_CellOn.Name)
                        {
                            // The conversions below read .Value on a nullable without a check, so
                            // a step without a value throws InvalidOperationException.
                            CellSetting.m_bUsed = (propertyAssignmentStep.Value as IIntPropertyValue).Value.Value;
                        }
                        else if (propertyAssignmentStep.Property.Name == m_CellDCDataRate.Name)
                        {
                            OutputSetting.m_iDataRateHz = (propertyAssignmentStep.Value as IIntPropertyValue).Value.Value;
                        }
                        else if (propertyAssignmentStep.Property.Name == m_CellDCECell.Name)
                        {
                            CellSetting.m_dE = (propertyAssignmentStep.Value as IDoublePropertyValue).Value.Value;
                        }
                        else if (propertyAssignmentStep.Property.Name == m_CellPulseExModeOn.Name)
                        {
                            CellSetting.m_bExtPulseSettings = (propertyAssignmentStep.Value as IIntPropertyValue).Value.Value;
                        }
                        else if (propertyAssignmentStep.Property.Name == m_PAD1SettingsString.Name)
                        {
                            PulseSetting.m_PAD1String = (propertyAssignmentStep.Value as IStringPropertyValue).Value;
                            PulseSetting.PAD1FromString(PulseSetting.m_PAD1String);
                        }
                        else if (propertyAssignmentStep.Property.Name == m_PAD2SettingsString.Name)
                        {
                            PulseSettingEx.m_PAD2String = (propertyAssignmentStep.Value as IStringPropertyValue).Value;
                            PulseSettingEx.PAD2FromString(PulseSettingEx.m_PAD2String);
                        }
                        else if (propertyAssignmentStep.Property.Name == m_CellOutputCompensationOn.Name)
                        {
                            OutputSetting.m_bAZOn = (propertyAssignmentStep.Value as IIntPropertyValue).Value.Value;
                        }
                        else if (propertyAssignmentStep.Property.Name == m_CellDCOutputRange.Name && eMode == ECellMode.eDC)
                        {
                            double? NewValue = (propertyAssignmentStep.Value as IDoublePropertyValue).Value;
                            dRange = (double)NewValue;
                            // The range is given in µA and becomes a rounded integer plus a unit.
                            // For example, 0.0005 gives 500 pA, 0.5 gives 500 nA, 20 gives 20 uA
                            // and 1000 gives 1 mA. Adding 0.5 before the int cast rounds to the
                            // nearest whole number.
                            if (dRange < 0.0007)
                            {
                                OutputSetting.m_iRange = (int)(dRange * 1000000.0 + 0.5);
                                OutputSetting.m_sRangeUnit = "pA";
                            }
                            else if (dRange < 0.7)
                            {
                                OutputSetting.m_iRange = (int)(dRange * 1000.0 + 0.5);
                                OutputSetting.m_sRangeUnit = "nA";
                            }
                            else if (dRange < 700.0)
                            {
                                OutputSetting.m_iRange = (int)(dRange + 0.5);
                                OutputSetting.m_sRangeUnit = "uA";
                            }
                            else
                            {
                                OutputSetting.m_iRange = (int)(dRange / 1000.0 + 0.5);
                                OutputSetting.m_sRangeUnit = "mA";
                            }
                        }
                        else if (propertyAssignmentStep.Property.Name == m_CellPulseOutputRange.Name && eMode == ECellMode.ePulse)
                        {
                            double? NewValue = (propertyAssignmentStep.Value as IDoublePropertyValue).Value;
                            dRange = (double)NewValue;
                            // The pulse range has no pA step: values below 0.7 µA are stored in
                            // nA, so 0.0005 becomes (int)(0.5 + 0.5) = 1 nA.
                            if (dRange < 0.7)
                            {
                                OutputSetting.m_iRange = (int)(dRange * 1000.0 + 0.5);
                                OutputSetting.m_sRangeUnit = "nA";
                            }
                            else if (dRange < 700.0)
                            {
                                OutputSetting.m_iRange = (int)(dRange + 0.5);
                                OutputSetting.m_sRangeUnit = "uA";
                            }
                            else
                            {
                                OutputSetting.m_iRange = (int)(dRange / 1000.0 + 0.5);
                                OutputSetting.m_sRangeUnit = "mA";
                            }
                        }
                        else if (propertyAssignmentStep.Property.Name == m_CellDCOutputOffset.Name && eMode == ECellMode.eDC)
                        {
                            OutputSetting.m_iOffset = (propertyAssignmentStep.Value as IIntPropertyValue).Value.Value;
                        }
                        else if (propertyAssignmentStep.Property.Name == m_CellPulseOutputOffset.Name && eMode == ECellMode.ePulse)
                        {
                            OutputSetting.m_iOffset = (propertyAssignmentStep.Value as IIntPropertyValue).Value.Value;
                        }
                        else if (propertyAssignmentStep.Property.Name == m_CellOutputFilterRateDC.Name && eMode == ECellMode.eDC)
                        {
                            OutputSetting.m_dFilter = (double)(propertyAssignmentStep.Value as IDoublePropertyValue).Value;
                        }
                        else if (propertyAssignmentStep.Property.Name == m_CellOutputFilterRatePulse.Name && eMode == ECellMode.ePulse)
                        {
                            OutputSetting.m_dFilter = (double)(propertyAssignmentStep.Value as IDoublePropertyValue).Value;
                        }
                        else if (propertyAssignmentStep.Property.Name == m_CellDCOutputPolarity.Name && eMode == ECellMode.eDC)
                        {
                            OutputSetting.m_Polarity = (Torretia.Decade_Base.EPolarity)(propertyAssignmentStep.Value as IIntPropertyValue).Value;
                        }
                        else if (propertyAssignmentStep.Property.Name == m_CellPulseOutputPolarity.Name && eMode == ECellMode.ePulse)
                        {
                            OutputSetting.m_Polarity = (Torretia.Decade_Base.EPolarity)(propertyAssignmentStep.Value as IIntPropertyValue).Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the mode from the first Mode step for this channel, or eNone if there is none.
        /// Later Mode steps are ignored.
        /// </summary>
        public ECellMode GetCellModeFromProgramLists(IProgramSteps ProgramSteps)
        {
            ECellMode eCellMode = ECellMode.eNone;
            for (int i = 0; i < ProgramSteps.Count; i++)
            {
                IPropertyAssignmentStep propertyAssignmentStep = ProgramSteps[i] as IPropertyAssignmentStep;
                if (propertyAssignmentStep != null)
                {
                    // check the step is for this channel
                    if (this.m_CmDevice.Name == propertyAssignmentStep.Property.Owner.Name)
                    {
                        //Common
                        if (propertyAssignmentStep.Property.Name == m_CellMode.Name)
                        {
                            eCellMode = (Torretia.Decade_Base.ECellMode)((propertyAssignmentStep.Value as IIntPropertyValue).Value);
                            break;
                        }
                    }
                }
            }
            return eCellMode;
        }

        /// <summary>
        /// The first ExtPulse_Mode step for this channel decides: any nonzero value means PAD2, and
        /// no step means PAD1.
        /// </summary>
        public bool GetPAD2ModeOnFromProgramLists(IProgramSteps ProgramSteps)
        {
            bool bCellPulseExModeOn = false; //by default PAD2 is off
            for (int i = 0; i < ProgramSteps.Count; i++)
            {
                IPropertyAssignmentStep propertyAssignmentStep = ProgramSteps[i] as IPropertyAssignmentStep;
                if (propertyAssignmentStep != null)
                {
                    // check the step is for this channel
                    if (this.m_CmDevice.Name == propertyAssignmentStep.Property.Owner.Name)
                    {
                        //Common
                        if (propertyAssignmentStep.Property.Name == m_CellPulseExModeOn.Name)
                        {
                            bCellPulseExModeOn = ((propertyAssignmentStep.Value as IIntPropertyValue).Value == 0 ? false : true);
                            break;
                        }
                    }
                }
            }
            return bCellPulseExModeOn;
        }

        /// <summary>
        /// Checks this channel's program steps and keeps going after a failure, so every error
        /// found is reported. bSilent suppresses the audit messages, but the result still turns
        /// false. A missing mode, and Pulse mode on a Lite detector, are errors.
        /// </summary>
        public bool ValidateProgramLists(IProgramSteps ProgramSteps, ref bool bAnyDetCommandFound, bool bSilent)
        {
            string s = string.Empty;
            bool bRet = true;
            //1. Check if mode is specified
            ECellMode eMode = GetCellModeFromProgramLists(ProgramSteps);
            if (eMode == ECellMode.eNone)
            {
                s = string.Format("The cell mode is not specified.");
                if (!bSilent)
                    m_CmDevice.AuditMessage(AuditLevel.Error, s); 
                bRet = false;
            }
            else if (eMode == ECellMode.ePulse && DecadeDetectorType.eLite == DecadeConfigInfo().m_DetectorType)
            {
                s = string.Format("Invalid cell mode [Pulse]. Only the DC mode is supported for DECADE LITE");
                if (!bSilent)
                    m_CmDevice.AuditMessage(AuditLevel.Error, s);
                bRet = false;
            }

            for (int i = 0; i < ProgramSteps.Count; i++)
            {
                IProgramStep prStep = ProgramSteps[i];
                double dRetentionTime = prStep.Retention.Minutes;

                IPropertyAssignmentStep propertyAssignmentStep = ProgramSteps[i] as IPropertyAssignmentStep;
                if (propertyAssignmentStep != null)
                {
                    // check the step is for this channel
                    if (this.m_CmDevice.Name == propertyAssignmentStep.Property.Owner.Name)
                    {
                        // In pulse mode, only the PAD string matching the extended-mode setting is
                        // parsed and checked. The other PAD string is ignored, whatever it holds.
                        if (eMode == ECellMode.ePulse)
                        {
                            bool bCellPulseExModeOn = GetPAD2ModeOnFromProgramLists(ProgramSteps);

                            //PAD2
                            if (bCellPulseExModeOn)
                            {
                                if (propertyAssignmentStep.Property.Name == m_PAD2SettingsString.Name)
                                {
                                    string PropCmd = string.Empty;
                                    string PAD2String = (propertyAssignmentStep.Value as IStringPropertyValue).Value;
                                    TPulseSettingsEx PulseSetting = new TPulseSettingsEx();

                                    if (!PulseSetting.PAD2FromString(PAD2String) ||
                                        !PulseSetting.IsValid(DecadeConfigInfo().m_DetectorType, ref PropCmd))
                                    {
                                        // IsValid's own message is used when it gave one;
                                        // otherwise a generic message is.
                                        if (PropCmd == String.Empty) s = string.Format("Invalid PAD2 settings.");
                                        else s = PropCmd;
                                        if (!bSilent)
                                            m_CmDevice.AuditMessage(AuditLevel.Error, s); 
                                        bRet = false;
                                    }
                                }
                            }
                            //PAD1
                            else
                            {
                                if (propertyAssignmentStep.Property.Name == m_PAD1SettingsString.Name)
                                {
                                    string PropCmd = string.Empty;
                                    string PAD1String = (propertyAssignmentStep.Value as IStringPropertyValue).Value;
                                    TPulseSettings PulseSetting = new TPulseSettings();

                                    if (!TPulseSettings.PAD1FromString(PAD1String, ref PulseSetting) || 
                                        !PulseSetting.IsValid(DecadeConfigInfo().m_DetectorType, ref PropCmd))
                                    {
                                        if (PropCmd == String.Empty) s = string.Format("Invalid PAD1 settings.");
                                        else s = PropCmd;
                                        if (!bSilent)
                                            m_CmDevice.AuditMessage(AuditLevel.Error, s);
                                        bRet = false;
                                    }
                                }
                            }
                        }
                        // Time table lines are checked in every mode: exactly one ':', a known
                        // action, then a value valid for this detector type and mode. Each failure
                        // reports the step's retention time in minutes.
                        if (propertyAssignmentStep.Property.Name == m_CellTTLine.Name)
                        {
                            string PropVal = (propertyAssignmentStep.Value as IStringPropertyValue).Value;
                            string[] list = PropVal.Split(':');
                            if (list.Length != 2)
                            {
                                s = string.Format("Invalid time table string '{0}' at time {1:F2} min.", PropVal, dRetentionTime);
                                if (!bSilent)
                                    m_CmDevice.AuditMessage(AuditLevel.Error, s);
                                bRet = false;
                            }
                            else if (!TimeTableOperations.IsCorrectAction(list[0]))
                            {
                                s = string.Format("Invalid time table operation '{0}' at time {1:F2} min.", list[0], dRetentionTime);
                                if (!bSilent)
                                    m_CmDevice.AuditMessage(AuditLevel.Error, s);
                                bRet = false;
                            }
                            else
                            {
                                int index = TimeTableOperations.IndexFromTTActionsString(list[0]);
                                if (!TimeTableOperations.IsValueValid(DecadeConfigInfo().m_DetectorType, eMode, index, list[1]))
                                {
                                    s = string.Format("Invalid time table value '{0}' at time {1:F2} min.", list[1], dRetentionTime);
                                    if (!bSilent)
                                        m_CmDevice.AuditMessage(AuditLevel.Error, s);
                                    bRet = false;
                                }
                            }
                        }
                    }
                }
            }
            return bRet;
        }

        //-----Specific------
        public void SetPAD1FromString(string PAD1CmdResponseString)
        {
            // The response must contain the channel's "<1-based id>18A " marker, e.g. "118A " for
            // channel 0. The settings are taken from index 6 up to, but not including, the last
            // character. A response without the marker trips a debug assert and leaves the
            // property unchanged.
            string CymetraCommand = string.Format("{0}18A ", GetChannelId() + 1);
            if (!PAD1CmdResponseString.Contains(CymetraCommand))
            {
                CmDebug.DebuggerAssert(false);
                return;
            }
            string Settings = string.Empty;
            for (int i = 6; i < PAD1CmdResponseString.Length - 1; i++)
            {
                Settings += PAD1CmdResponseString[i];
            }
            m_PAD1SettingsString.Update(Settings);
        }
         
        public void SetPAD2FromString(string PAD2CmdResponseString)
        {
            // Parses PAD2 responses the same way as SetPAD1FromString, with the "18B " marker. The
            // text stored here is what UpdateDataRateFromPAD2String later parses.
            string CymetraCommand = string.Format("{0}18B ", GetChannelId() + 1);
            if (!PAD2CmdResponseString.Contains(CymetraCommand))
            {
                CmDebug.DebuggerAssert(false);
                return;
            }

            string Settings = string.Empty;
            for (int i = 6; i < PAD2CmdResponseString.Length - 1; i++)
            {
                Settings += PAD2CmdResponseString[i];
            }
            m_PAD2SettingsString.Update(Settings);
        }

        /// <summary>
        /// Copies the data rate (116), potential (3) and extended pulse mode (140) from the
        /// response list into the properties. Command 140 is reported 1-based, so 1 becomes 0.
        /// Commands not found leave their property unchanged.
        /// </summary>
        public void UpdateDataFromResponseArray5F(ref List<CCymetraCommand> CommandList)
        {
            int iChannelID = GetChannelId();
            CCymetraCommand CymetraCommand = null;
            int cmdn = 0;
            int channel = GetChannelId() + 1;
            if (Decade_Device.FindCommand(channel, cmdn = 116, CommandList, ref CymetraCommand))
            {
                m_CellDCDataRate.Update(CymetraCommand.intValue);
            }
            if (Decade_Device.FindCommand(channel, cmdn = 3, CommandList, ref CymetraCommand))
            {
                m_CellDCECell.Update(CymetraCommand.doubleValue);
            }
            if (Decade_Device.FindCommand(channel, cmdn = 140, CommandList, ref CymetraCommand))
            {
                m_CellPulseExModeOn.Update(CymetraCommand.intValue - 1); // 1:off,2: PAD1, 3: PAD2 
            }

            //Range for cell 
            CmLog.LOG(string.Format("UpdateDataFromResponseArray5F: Range settings for the Cell {0}", iChannelID));
            double dRangeuA = 0.0;
            // Pass 0 reads the DC range from command 1 and pass 1 reads the pulse range from
            // command 135, converting each to µA. If a command is missing, the property still gets
            // dRangeuA as it stands: 0.0 on the DC pass, or the DC result on the pulse pass.
            for (int m = 0; m < 2; m++) //0: DC, 1: Pulse
            {
                CmLog.LOG(string.Format("Updating range for {0} mode: ", (m == 0 ? "DC" : "Pulse")));
                if (Decade_Device.FindCommand(channel, cmdn = (m == 0 ? 1 : 135), CommandList, ref CymetraCommand))
                {
                    string Unit = CymetraCommand.Unit;
                    // Both characters are mapped to 'u' before the unit-index lookup, so either
                    // spelling finds the same unit entry.
                    Unit = Unit.Replace('µ', 'u');
                    Unit = Unit.Replace('æ', 'u');
                    eCurrentUnits eUnitsFrom = (eCurrentUnits)CmDecadeConfigInfo.GetCurrUnitsIndex(Unit);
                    dRangeuA = CmDecadeConfigInfo.ConvertCurrent(CymetraCommand.intValue, eUnitsFrom, eCurrentUnits.eCurrentUnits_uA);
                    CmLog.LOG(string.Format("Converting range to uA from {0}[{1}] {2}[{3}] (CUnitsFrom {4}): {5} uA",
                        CymetraCommand.intValue, CymetraCommand.stringValue, CymetraCommand.Unit, Unit, (int)eUnitsFrom, dRangeuA));
                }
                //uA
                if (m == 0)
                    m_CellDCOutputRange.Update(dRangeuA);
                else
                    m_CellPulseOutputRange.Update(dRangeuA);
                
                 //Filter and Offset follow as valid from previous commands
            }
        }

        /// <summary>
        /// In simulation, samples come from the device's simulation object at this channel's
        /// coordinate; the cast requires a Decade_Device.
        /// </summary>
        public override int GetCurrentSimulatedData(double dCurrentTimeMin)
        {
            return ((Decade_Device)m_DetDevice).m_Decade_Simulation.GetCurrentData(dCurrentTimeMin, GetCoordinateForSimulation());
        }

        /// <summary>
        /// After the base class stores the rate, the simulation gets the same rate, a factor of 1.0
        /// and this channel's signal and auxiliary current units.
        /// </summary>
        public override void OnSetDataRate(double dNewDataRate)
        {
            base.OnSetDataRate(dNewDataRate);

            int iChannelID = GetChannelId();
            ((Decade_Device)m_DetDevice).m_Decade_Simulation.SetMethodSettings(dNewDataRate, 1.0, DecadeConfigInfo().m_ChannelUnits[iChannelID],
                DecadeConfigInfo().m_AuxICellChannelUnits[iChannelID]); 
        }

        /// <summary>
        /// The packet buffer is allocated before base.OnAcqOn, sized by the current m_iPacketSize.
        /// </summary>
        protected override void OnAcqOn(CommandEventArgs args)
        {
            m_DataPacketEx = new DataPointEx[m_iPacketSize];
            base.OnAcqOn(args);

            CmLog.LOG(String.Format("DigitalChannel {0}: ----------> OnAcqOn", GetChannelId()));
        }

        /// <summary>
        /// Pulls the new samples for this channel and turns them into timed points. Samples inside
        /// the start-up skip window are counted but not stored. Points gather in m_DataPacketEx and
        /// go to Chromeleon only when a packet is full, so a partial packet waits for the next
        /// call.
        /// </summary>
        public override void GetChannelData()
        {
            int NumData = 0;
            double[] Buffer = null;
            if (((Decade_Device)m_DetDevice).GetChromTraceDataDbl(m_ChNumberProperty.Value.Value, ref NumData, ref Buffer))
            {
                // Once acquisition is off and the base has marked the data finished, this call
                // only signals m_autoEvent and drops what it just fetched.
                if (!m_bAcqOn && m_bDataFinished)
                {
                    m_autoEvent.Set();
                    return;
                }

                // Resuming at m_DataIndex modulo the packet size continues a partly filled packet;
                // for example, index 23 with packet size 10 resumes at slot 3.
                int iBufIdx = m_DataIndex % m_iPacketSize;

                // The skip count is the acquisition-on time in samples, rounded: 0.5 min at 10 Hz
                // gives 0.5 × 60 × 10 = 300 samples.
                int iDataToSkipPoints = (int)(m_DetDevice.GetChnAcqOnTimeMin(GetChannelId()) * 60 * m_dDataRateHz + 0.5);
                var TimeFromAZCommand = DateTime.Now - m_DetDevice.m_LastAZCommandTime;

                // Only the very first batch (m_DataIndex0 still 0) is zeroed, and only if it
                // arrives within 2000 ms of the last autozero command time.
                if (m_DataIndex0 == 0 && TimeFromAZCommand.TotalMilliseconds < 2000)
                {
                    //Replace first packet with zero data if it belongs to an AutoZero period
                    for (int PacketIndex = 0; PacketIndex < NumData; PacketIndex++)
                    {
                        Buffer[PacketIndex] = 0.0;
                    }
                }

                for (int i = 0; i < NumData; i++)
                {
                    m_DataIndex0++;

                    // Every sample advances m_DataIndex0, which fixes its time: at 10 Hz, sample
                    // 600 lies 600 / 10 / 60 = 1 min after m_AcquisitionOnRetention.
                    double dDataTimeMin = m_AcquisitionOnRetention + m_DataIndex0 / m_dDataRateHz / 60.0;
                    m_ChannelTimeProperty.Update(dDataTimeMin);

                    if (m_DataIndex0 >= iDataToSkipPoints)
                    {
                        // The time is passed in milliseconds (minutes × 60000) and the value is
                        // scaled by m_dFactor, as OnRefreshStatus scales the idle signal.
                        DataPointEx DataEx = new DataPointEx(dDataTimeMin * 60000, Buffer[i] * m_dFactor);
                        m_DataPacketEx[iBufIdx] = DataEx;

                        m_DataIndex++;
                        iBufIdx++;
                        // A full packet is pushed with UpdateDataEx and the slot index restarts at
                        // 0. The same array is reused, so its entries are overwritten by the next
                        // packet.
                        if (iBufIdx >= m_iPacketSize)
                        {
                            m_PacketIndex++;
                            m_CmDevice.UpdateDataEx(m_DataPacketEx);
                            iBufIdx = 0;
                        }
                    }
                }

                // The report time is updated only when the fetch succeeded and the data was not
                // dropped as finished.
                m_LastDataReportTime = DateTime.Now;
            }
        }
    }
}

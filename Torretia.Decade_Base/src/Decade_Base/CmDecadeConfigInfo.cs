/*
 * Holds the configuration of a Decade-family detector on top of CmDetConfigInfo: channel, event
 * and input limits, detector type, valve, analog output mode, checksum use, and the auxiliary
 * cell-current and temperature traces. Static tables and helpers map unit strings and detector
 * type names to indices, display digits and factors, and convert currents by way of nanoamperes as
 * the common base. The constructor fills the arrays it allocates with defaults sized from the
 * ciMaxOf constants. ReadConfigurationFromXml then overrides whatever the device XML supplies, and
 * PutToByteArray appends the four detector-specific ints after the data the base class writes.
 */
using System;
using System.Xml;
using Torretia.Torrerix.Base;
using Torretia.CmDetectorBase;

namespace Torretia.Decade_Base {
    public class CmDecadeConfigInfo :CmDetConfigInfo {
        /// <summary>
        /// This length sizes m_Channels and the auxiliary cell arrays, and it is the loop bound
        /// that ReadConfigurationFromXml reaches through GetMaxOfChannels.
        /// </summary>
        public const int    ciMaxOfChannels =2;
        public const int    ciMaxOfEvents   =6;
        public const int    ciMaxOfInputs   =1;
        public const int    cnDefTemperature=35;
        public const int    ciExtPulseDataCount=15; 

        /// <summary>
        /// Ordered from smallest to largest unit; a unit's position here is also its index into
        /// DecadeSignalDigits and SignalFactor.
        /// </summary>
        public static string[] DecadeUnits = new string[]
        {
            "pA", "nA", "uA", "mA", "A"
        };
        public static int[] DecadeSignalDigits=new int[]
		{
			0, 0, 3, 6,6
        };
		/// <summary>
		/// Multiplier that turns a value in the unit at the same index of DecadeUnits into
		/// nanoamperes, matching CurrentToBase; for example 2 uA × 1000 = 2000 nA.
		/// </summary>
		public static double[] SignalFactor = new double[]
        {
			0.001, 1, 1000, 1000000,1000000000
        }; 
		/// <summary>
		/// DecadeType casts a name's position in this array straight to DecadeDetectorType, so the
		/// order must follow that enum's values.
		/// </summary>
		public static string[] DecadeTypes=new string[]
         {
             "DECADE ELITE", "DECADE LITE", "ROXY"
         };

        public DecadeDetectorType m_DetectorType;
        /// <summary>
        /// Stored as 0 or 1 rather than bool, because PutToByteArray writes it as an int, as it
        /// does m_UseCheckSum.
        /// </summary>
        public int  m_ValveInstalled;
        public EAnOutputMode        m_AnOutputMode;
        public int                  m_UseCheckSum; 
        
        // Auxilary
        public string[]m_AuxICellChannels;
        /// <summary>
        /// Index i of each auxiliary cell array describes auxiliary cell i+1; each of the four
        /// arrays is ciMaxOfChannels long.
        /// </summary>
        public bool[]  m_AuxICellChannelUsed;
        public string[]m_AuxICellChannelUnits;
        public double[]   m_AuxICellChannelFactor;     
        /// <summary>
        /// ReadConfigurationFromXml overrides the temperature trace fields from the
        /// Aux_Temperature_Trace parameters without first resetting them.
        /// </summary>
        public string m_TemperatureChannel;
        public bool   m_TemperatureChannelUsed;
        public string m_TemperatureChannelUnits;
        public double   m_TemperatureChannelFactor;

        /// <summary>
        /// Code that queries limits through the base class sees 2 channels, 6 events and 1 input.
        /// </summary>
        public override int GetMaxOfChannels() {
            return ciMaxOfChannels;
        }
        public override int GetMaxOfEvents() {
            return ciMaxOfEvents;
        }
        public override int GetMaxOfInputs() {
            return ciMaxOfInputs;
        }
        /// <summary>
        /// Decade detectors report no PDA or UV capability.
        /// </summary>
        public override bool IsPDAChannelUsed() {
            return false;
        }
        public override bool IsPDADetector()
        {
            return false;
        }

        public override bool IsUVDetector()
        {
            return false;
        }

        /// <summary>
        /// Exact, case-sensitive match, the same lookup as GetDecadeUnitIndex; an unknown unit
        /// returns 0, which cannot be told apart from a real "pA".
        /// </summary>
        public static int GetCurrUnitsIndex(string sDecadeUnits)
        {
            for (int i = 0; i < DecadeUnits.Length; i++)
            {
                if (sDecadeUnits == DecadeUnits[i])
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// An index outside 0..4 falls back to "pA" instead of throwing.
        /// </summary>
        public static string GetCurrUnitsString(int iInd)
        {
            if (iInd < 0 || iInd >= DecadeUnits.Length)
            {
                return DecadeUnits[0];
            }
            else 
            {
                return DecadeUnits[iInd];
            }
        }
        /// <summary>
        /// Converts to nanoamperes: pA is scaled by 0.001 and A by 1e9. An enum value outside the
        /// five cases yields 0.0 rather than an error.
        /// </summary>
        public static double CurrentToBase(double dCurrent, eCurrentUnits CUnitsFrom)
        {
            switch (CUnitsFrom)
            {
                case eCurrentUnits.eCurrentUnits_pA:
                    return (dCurrent * 0.001);
                case eCurrentUnits.eCurrentUnits_nA:
                    return (dCurrent);
                case eCurrentUnits.eCurrentUnits_uA:
                    return (dCurrent * 1000);
                case eCurrentUnits.eCurrentUnits_mA:
                    return (dCurrent * 1000000);
                case eCurrentUnits.eCurrentUnits_A:
                    return (dCurrent * 1000000000);
            }
            return 0.0;
        }

        /// <summary>
        /// Inverse of CurrentToBase; for example 2000 nA to pA is 2000 / 0.001 = 2,000,000.
        /// </summary>
        public static double CurrentFromBase(double dCurrent_nA, eCurrentUnits CUnitsTo)
        {
            switch (CUnitsTo)
            {
                case eCurrentUnits.eCurrentUnits_pA:
                    return (dCurrent_nA / 0.001);
                case eCurrentUnits.eCurrentUnits_nA:
                    return (dCurrent_nA);
                case eCurrentUnits.eCurrentUnits_uA:
                    return (dCurrent_nA / 1000);
                case eCurrentUnits.eCurrentUnits_mA:
                    return (dCurrent_nA / 1000000);
                case eCurrentUnits.eCurrentUnits_A:
                    return (dCurrent_nA / 1000000000);
            }
            return 0.0;
        }

        /// <summary>
        /// Two-step conversion through nA: 2 uA to pA gives 2000 nA, then 2,000,000 pA. An
        /// unhandled unit on either side makes the result 0.
        /// </summary>
        public static double ConvertCurrent(double dCurrentFrom, eCurrentUnits CUnitsFrom,
                eCurrentUnits CUnitsTo)
        {
            double dCurrent_nA = CurrentToBase(dCurrentFrom, CUnitsFrom);
            return CurrentFromBase(dCurrent_nA, CUnitsTo);
        }

        /// <summary>
        /// An out-of-range index returns "DECADE ELITE" instead of throwing.
        /// </summary>
        public static string DecadeTypeString(int iDetectorTypeInd)
        {
            if (iDetectorTypeInd<0 || iDetectorTypeInd>=DecadeTypes.Length)
            {
                return DecadeTypes[0];
            }
            return DecadeTypes[iDetectorTypeInd];
        }
        /// <summary>
        /// Exact text match against DecadeTypes. When nothing matches, the debugger assertion fires
        /// and eElite is returned, so an unrecognised name read from XML becomes an Elite
        /// configuration.
        /// </summary>
        public static DecadeDetectorType DecadeType(string sType) {
            for (int i = 0; i < DecadeTypes.Length; i++) {
                if (DecadeTypes[i] == sType) {
                    return (DecadeDetectorType)i;
                }
            }
            CmDebug.DebuggerAssert(false);
            return DecadeDetectorType.eElite;
        }

        /// <summary>
        /// Maps each of the three known members to its counterpart in the other enum; any other
        /// value becomes eUnknown. DecadeTypeId below is the reverse mapping.
        /// </summary>
        public static DecadeDetectorType DecadeTypeFromId(DecadeDetectorTypeId Id)
        {
            switch (Id)
            {
                case DecadeDetectorTypeId.eElite:
                    return DecadeDetectorType.eElite;
                case DecadeDetectorTypeId.eLite:
                    return DecadeDetectorType.eLite;
                case DecadeDetectorTypeId.eRoxy:
                    return DecadeDetectorType.eRoxy;
            }
            return DecadeDetectorType.eUnknown;
        }

        public static DecadeDetectorTypeId  DecadeTypeId(DecadeDetectorType Type)
        {
            switch (Type)
            {
                case DecadeDetectorType.eElite:
                    return DecadeDetectorTypeId.eElite ;
                case DecadeDetectorType.eLite:
                    return DecadeDetectorTypeId.eLite;
                case DecadeDetectorType.eRoxy:
                    return DecadeDetectorTypeId.eRoxy;
            }
            return DecadeDetectorTypeId.eUnknown;
        }
        public static int GetDecadeUnitIndex(string sUnit)
        {
            for (int i = 0; i < DecadeUnits.Length; i++)
            {
                if (sUnit == DecadeUnits[i])
                {
                    return i;
                }                
            }
            return 0;
        }
        /// <summary>
        /// An unknown unit resolves to index 0, so it gets pA's 0 digits.
        /// </summary>
        public static int GetDecadeSignalDigits(string sUnit) {
            return DecadeSignalDigits[GetDecadeUnitIndex(sUnit)];
		}
		
		/// <summary>
		/// Unlike the digits lookup, an unknown unit returns a neutral factor of 1.0 instead of
		/// pA's 0.001.
		/// </summary>
		public static double GetDecadeSignalFactor(string sUnit) {
			for (int i = 0; i < DecadeUnits.Length; i++) {
				if (sUnit == DecadeUnits[i]) {
					return SignalFactor[i];
				}                
			}
			return 1.0;
		}
		
        /// <summary>
        /// The defaults describe an Elite detector with DAC analog output, no valve and no
        /// checksum.
        /// </summary>
        public CmDecadeConfigInfo()
        {

            m_uiInstrModel = (UInt32)eModelType.eDecadeElite;
            m_DetectorType = DecadeDetectorType.eElite;
            m_ValveInstalled = 0;
            m_AnOutputMode = EAnOutputMode.eDAC;
            m_UseCheckSum = 0;
            // These channel arrays are declared in the base class and are replaced here by arrays
            // of ciMaxOfChannels length.
            m_Channels = new string[ciMaxOfChannels];
            m_ChannelUsed = new bool[ciMaxOfChannels];
            m_ChannelUnits = new string[ciMaxOfChannels];
            m_ChannelFactor =new double[ciMaxOfChannels];
            int iChannel;
            for (iChannel = 0; iChannel< ciMaxOfChannels; iChannel++) { 
                // Names are 1-based, so index 0 becomes Decade_Cell1. Only the first channel
                // starts in use, in nA with factor 1; the auxiliary cell channels below follow the
                // same pattern.
                m_Channels[iChannel] = "Decade_Cell" + (iChannel+1).ToString();
                m_ChannelUsed[iChannel] = (iChannel==0);
                m_ChannelUnits[iChannel] = "nA";
                m_ChannelFactor[iChannel] = 1;
            }
            m_AuxICellChannels = new string[ciMaxOfChannels];
            m_AuxICellChannelUsed = new bool[ciMaxOfChannels];
            m_AuxICellChannelUnits = new string[ciMaxOfChannels];
            m_AuxICellChannelFactor = new double[ciMaxOfChannels];
            for (iChannel = 0; iChannel < ciMaxOfChannels; iChannel++)
            {
                m_AuxICellChannels[iChannel] = "Decade_ICell" + (iChannel + 1).ToString();
                m_AuxICellChannelUsed[iChannel] = (iChannel == 0);
                m_AuxICellChannelUnits[iChannel] = "nA";
                m_AuxICellChannelFactor[iChannel] = 1;
            }
            // The temperature trace starts enabled in °C, unlike the second cell channels, which
            // start unused.
            m_TemperatureChannel = "Decade_Temperature";
            m_TemperatureChannelUsed = true;
            m_TemperatureChannelUnits = "°C";
            m_TemperatureChannelFactor = 1;
            m_Events = new string[ciMaxOfEvents];
            m_EventsUsed = new bool[ciMaxOfEvents];
            int i;
            // Events and inputs start with empty names, all unused.
            for (i = 0; i < ciMaxOfEvents; i++) {
                m_Events[i] = "";
                m_EventsUsed[i] = false;
            }
            m_Inputs = new string[ciMaxOfInputs];
            m_InputsUsed = new bool[ciMaxOfInputs];
            for (i = 0; i < ciMaxOfInputs; i++) {
                m_Inputs[i] = "";
                m_InputsUsed[i] = false;
            }
        }
        /// <summary>
        /// The base class serialises first, so iOffset already points past its data; the four
        /// detector ints are then appended. The array is resized to end exactly at the new offset,
        /// and both the return value and iOffset become that end offset. If an
        /// ArgumentOutOfRangeException is caught, the base size is returned and iOffset stays where
        /// the base left it.
        /// </summary>
        public override int PutToByteArray(ref byte[] btArray, ref int iOffset)
        {
            int size = base.PutToByteArray(ref btArray, ref iOffset);

		    try 
            {
			    BinarySerialization bs = new  BinarySerialization();
				
				// The order of these four ints is the byte layout, so reading them back must
				// follow the same order.
				bs.Add ((int)m_DetectorType);	// int
				bs.Add (m_ValveInstalled);			// int
				bs.Add ((int)m_AnOutputMode);	// int
				bs.Add (m_UseCheckSum);	// int

			    Array.Resize (ref btArray,  iOffset + bs.Size);
    
                Buffer.BlockCopy(bs.Array, 0, btArray, iOffset, bs.Size);

                size = iOffset+ bs.Size;
                iOffset = iOffset + bs.Size;
            }
            catch (System.ArgumentOutOfRangeException){
            }

            return size;
        }
        /// <summary>
        /// Reads the Decade-specific parameters after the base class has read its own. Each
        /// parameter is found by its name attribute and overwrites its field only when the node
        /// exists. Any exception, such as text that Convert.ToBoolean rejects, is caught and ends
        /// the read, and fields already set keep their new values.
        /// </summary>
        public override void ReadConfigurationFromXml(System.Xml.XmlNode ConfigurationNode, string sDeviceName)
        {
            base.ReadConfigurationFromXml(ConfigurationNode, sDeviceName);
            try
            {
                string sParamNameXPath = "";
                string Path = "";
                Path = "Driver/Device[@name=\"" + sDeviceName + "\"]/";
                sParamNameXPath = Path + "Parameter[@name=\"Detector Type\"]";
                XmlNode xnDetectorType = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                if (xnDetectorType != null)
                {
					// Only the three known types choose an instrument model; any other type value
					// leaves m_uiInstrModel as it was.
					m_DetectorType = DecadeType(xnDetectorType.InnerText);
                    switch (m_DetectorType) { 
                        case DecadeDetectorType.eElite: 
							m_uiInstrModel = (UInt32)eModelType.eDecadeElite;
							break;
                        case DecadeDetectorType.eLite: 
							m_uiInstrModel = (UInt32)eModelType.eDecadeLite;
							break;
						case DecadeDetectorType.eRoxy:
							m_uiInstrModel = (UInt32)eModelType.eDecadeRoxy;
							break;
                    }
                }

                // The valve, analog output and checksum options sit under Driver/Options, not
                // under the named device.
                Path = "Driver/Options/";
                sParamNameXPath = Path + "Parameter[@name=\"Valve\"]";
                XmlNode xnValve = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                if (xnValve != null)
                {
                    // Convert.ToBoolean accepts "True" or "False" in any letter case; other text
                    // throws and ends the whole read.
                    m_ValveInstalled =Convert.ToBoolean( xnValve.InnerText) ?1:0;
                }

                sParamNameXPath = Path + "Parameter[@name=\"An. Output\"]";
                XmlNode xnAnOutput = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                if (xnAnOutput != null)
                {
                    // Only the exact text "I/E" selects eIE; any other text selects eDAC.
                    m_AnOutputMode = ("I/E" == xnAnOutput.InnerText) ? EAnOutputMode.eIE : EAnOutputMode.eDAC;
                }


                sParamNameXPath = Path + "Parameter[@name=\"Use Checksum\"]";
                XmlNode xnUseCheckSum = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                if (xnUseCheckSum != null)
                {
                    m_UseCheckSum = Convert.ToBoolean(xnUseCheckSum.InnerText) ? 1 : 0;
                }

                Path = "Driver/Channels/";
                // Each auxiliary channel is reset to its constructor default before it is read, so
                // a parameter missing from this XML does not keep a value from an earlier read.
                // Parameter names use the 1-based channel number, for example
                // Aux_Cell2_Current_Trace and its _Used, _Units and _Factor variants.
                for (int iChannel = 0; iChannel < GetMaxOfChannels(); iChannel++)
                {
                    m_AuxICellChannels[iChannel] = "Decade_ICell" + (iChannel + 1).ToString();
                    m_AuxICellChannelUsed[iChannel] = (iChannel == 0);
                    m_AuxICellChannelUnits[iChannel] = "nA";
                    m_AuxICellChannelFactor[iChannel] = 1;
                    string Chann = "Aux_Cell"+(1 + iChannel).ToString()+ "_Current_Trace";
                    sParamNameXPath = Path + "Parameter[@name=\"" + Chann + "\"]";
                    XmlNode xnAuxCell = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                    if (xnAuxCell != null)
                    {
                        m_AuxICellChannels[iChannel] = xnAuxCell.InnerText;
                    }
                    sParamNameXPath = Path + "Parameter[@name=\"" + Chann + "_Used\"]";
                    XmlNode xnAuxCellUsed = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                    if (xnAuxCellUsed != null)
                    {
                        m_AuxICellChannelUsed[iChannel] = Convert.ToBoolean(xnAuxCellUsed.InnerText);
                    }
                    sParamNameXPath = Path + "Parameter[@name=\"" + Chann + "_Units\"]";
                    XmlNode xnAuxCellUnits = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                    if (xnAuxCellUnits != null)
                    {
                        m_AuxICellChannelUnits[iChannel] = xnAuxCellUnits.InnerText;
                    }
                    sParamNameXPath = Path + "Parameter[@name=\"" + Chann + "_Factor\"]";
                    XmlNode xnAuxCellFactor = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                    if (xnAuxCellFactor != null)
                    {
                        m_AuxICellChannelFactor[iChannel] = ParserMisc._ttod(xnAuxCellFactor.InnerText);
                    }
                }

                // The temperature trace has no reset step, so any field absent from this XML keeps
                // its current value.
                sParamNameXPath = Path + "Parameter[@name=\"Aux_Temperature_Trace\"]";
                XmlNode xnTemperature = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                if (xnTemperature != null)
                {
                    m_TemperatureChannel = xnTemperature.InnerText;
                }
                sParamNameXPath = Path + "Parameter[@name=\"Aux_Temperature_Trace_Used\"]";
                XmlNode xnTemperatureUsed = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                if (xnTemperatureUsed != null)
                {
                    m_TemperatureChannelUsed = Convert.ToBoolean(xnTemperatureUsed.InnerText);
                }
                sParamNameXPath = Path + "Parameter[@name=\"Aux_Temperature_Trace_Units\"]";
                XmlNode xnTemperatureUnits = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                if (xnTemperatureUnits != null)
                {
                    m_TemperatureChannelUnits = xnTemperatureUnits.InnerText;
                }
                sParamNameXPath = Path + "Parameter[@name=\"Aux_Temperature_Trace_Factor\"]";
                XmlNode xnTemperatureFactor = ConfigurationNode.SelectSingleNode(sParamNameXPath);
                if (xnTemperatureFactor != null)
                {
                    m_TemperatureChannelFactor = ParserMisc._ttod(xnTemperatureFactor.InnerText);
                }
			}
			catch (Exception)
            {
			}
        }
    }
}

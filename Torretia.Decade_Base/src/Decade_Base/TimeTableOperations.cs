/*
 * Defines the actions a time table can hold and the text options allowed for each, and checks that
 * a value entered for an action is one of them. Each option list is a static string array whose
 * element 0 is "---". The range, filter and offset lists are generated from TOutputSettings when
 * the type initialises, so their labels match the output of GetRangeValue and GetFilterValue.
 * GetValues turns an action index and a text value into an option position or a number, and
 * IsValueValid adds range and potential limit checks on top.
 */
using System;

namespace Torretia.Decade_Base 
{
    public class TimeTableOperations 
    {
        public static string[] szTTOptionsValvePos = new string[] 
        {   
            "---", "Load", "Inject",
        };
        /// <summary>
        /// Both range lists are built for DC mode, and GetValues uses them whatever the cell mode
        /// is.
        /// </summary>
        public static string[] szTTOptionsSensorRange = TTOptionsSensorRange(DecadeDetectorType.eElite,(int)ECellMode.eDC);

        public static string[] szRoxyTTOptionsSensorRange = TTOptionsSensorRange(DecadeDetectorType.eRoxy,(int)ECellMode.eDC);

        /// <summary>
        /// Built for pulse mode only; GetValues instead rebuilds the filter list for the actual
        /// cell mode.
        /// </summary>
        public static string[] szTTOptionsSensorFilter = TTOptionsSensorFilter((int)ECellMode.ePulse);

        public static string[] szTTOptionsSensorAZ = new string[] 
        {   
            "---", "On",  
        };
        /// <summary>
        /// Holds 21 offsets from -50 [%] to 50 [%] in steps of 5, after "---".
        /// </summary>
        public static string[] szTTOptionsSensorOffset = TTOptionsSensorOffset();

		public static string[] szTTOptionsSensorOutAux = new string[] 
         {   
             "---", "On","Off"
        };
		public static string[] szTTOptionsSensorOutRelay = new string[] 
         {   
             "---", "On","Off"
        };

        /// <summary>
        /// A position in this list is the action index, which GetValues casts to TTActions, so the
        /// entries must stay in that enum's order.
        /// </summary>
        public static string[] szTTActions = new string[] 
        {   
           "---",  
           "Valve position", 
           "Sensor range", 
           "Sensor filter", 
           "Sensor autozero", 
           "Sensor offset", 
           "Sensor E Cell",
		   "Sensor output aux 1",
		   "Sensor output aux 2",
		   "Sensor output aux 3",
		   "Sensor output aux 4",
		   "Sensor output relay 1",
		   "Sensor output relay 2"
        };

        public static bool IsCorrectAction(string TTAction) {
            for (int i=0; i<szTTActions.Length; i++) { 
                if( szTTActions[i] == TTAction)  {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Unknown text maps to 0, the "---" entry, rather than to an error value; IsCorrectAction
        /// is what tells the two apart.
        /// </summary>
        public static int IndexFromTTActionsString(string TTAction) {
            for (int i = 0; i < szTTActions.Length; i++)
            {
                if (szTTActions[i] == TTAction)
                {
                    return i;
                }
            }
            return 0;
        }
        /// <summary>
        /// The result has one more entry than the range table: element i holds the label of range
        /// index i-1, so element 12 of the standard DC list is "50 [nA]".
        /// </summary>
        static string[] TTOptionsSensorRange(DecadeDetectorType DetType, int CellMode)
        {
            int iLen=0;
			if (DecadeDetectorType.eRoxy == DetType)
			{

				iLen = (((int)ECellMode.eDC == CellMode) ? TOutputSettings.m_dRoxyOutputRanges_uA.Length
					: TOutputSettings.m_dRoxyPulseOutputRanges_uA.Length) + 1;
			}
			else 
			{
				iLen = (((int)ECellMode.eDC==CellMode)? TOutputSettings.m_dOutputRanges_uA.Length
					:TOutputSettings.m_dPulseOutputRanges_uA.Length ) + 1;
			}
            string[] sArray = new string[iLen];
            sArray[0] = "---";
            for (int i=1; i<iLen; i++) { 
                sArray[i] = TOutputSettings.GetRangeValue(DetType, CellMode, i-1);
            }
            return sArray;
        }
        static string[] TTOptionsSensorFilter(int CellMode)
        {
            int iLen = (((int)ECellMode.eDC == CellMode) ? TOutputSettings.DCOutputFilterFrq.Length
                : TOutputSettings.PulseOutputFilterFrq.Length) + 1;
            string[] sArray = new string[iLen];
            sArray[0] = "---";
            for (int i = 1; i < iLen; i++)
            {
                sArray[i] = TOutputSettings.GetFilterValue(CellMode, i - 1);
            }
            return sArray;
        }
        /// <summary>
        /// Element i is (i-1)*5-50 percent: i=1 gives -50, i=11 gives 0 and i=21 gives 50.
        /// </summary>
        static string[] TTOptionsSensorOffset() {
            int iLen = 22;
            string[] sArray = new string[iLen];
            sArray[0] = "---";
            for (int i = 1; i < iLen; i++)
            {
                sArray[i] = String.Format("{0} [%]", (((i - 1) * 5) - 50));
            }
            return sArray;        
        }

        /// <summary>
        /// Commas are turned into dots on both sides before the exact comparison, so a filter label
        /// formatted with either decimal separator matches. Returns the position counting the "---"
        /// slot, or -1.
        /// </summary>
        static int IndexOf(string s, string[] stringArray) {
            string szT = s.Replace(',','.');
            for (int i=0; i<stringArray.Length; i++) {
                string szS = stringArray[i].Replace(',', '.');
                if (szT == szS) {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// For list-based actions, iValue gets the position in the option list, where 0 means "---"
        /// and is still accepted. For SensorECell, dValue is parsed in the current culture and
        /// iValue is left alone. An index outside the action list returns false.
        /// </summary>
        public static bool GetValues(DecadeDetectorType DetType, ECellMode CellMode, int TTActionInd,
               string Value, ref int iValue, ref double dValue)
        {
            TTActions Action = (TTActions)TTActionInd;
            switch (Action) {
                case TTActions.None:
                    return true;
                case TTActions.ValvePos:
                    iValue = IndexOf(Value, szTTOptionsValvePos);
                    return iValue >=0;
                case TTActions.SensorRange:
					if (DecadeDetectorType.eRoxy == DetType)
					{
						iValue = IndexOf(Value, szRoxyTTOptionsSensorRange);
					}
					else 
					{ 
						iValue = IndexOf(Value, szTTOptionsSensorRange);
					}
					return iValue >= 0;
                case TTActions.SensorFilter:
                    // The filter list is rebuilt for the given cell mode on every call.
                    iValue = IndexOf(Value, TTOptionsSensorFilter((int)CellMode));
                    return iValue>=0;
                case TTActions.SensorAZ:
                    iValue = IndexOf(Value, szTTOptionsSensorAZ);
                    return iValue >= 0;
                case TTActions.SensorOffset:
                    iValue = IndexOf(Value, szTTOptionsSensorOffset);
                    return iValue >= 0;
                case TTActions.SensorECell:
                    return Double.TryParse(Value, out dValue);
					
				case TTActions.SensorOutAux1:
					iValue = IndexOf(Value, szTTOptionsSensorOutAux);
					return iValue>=0;
				case TTActions.SensorOutAux2:
					iValue = IndexOf(Value, szTTOptionsSensorOutAux);
					return iValue >= 0;
				case TTActions.SensorOutAux3:
					iValue = IndexOf(Value, szTTOptionsSensorOutAux);
					return iValue >= 0;
				case TTActions.SensorOutAux4:
					iValue = IndexOf(Value, szTTOptionsSensorOutAux);
					return iValue >= 0; 
				case TTActions.SensorOutRelay1:
					iValue = IndexOf(Value, szTTOptionsSensorOutRelay);
					return iValue >= 0;
				case TTActions.SensorOutRelay2:
					iValue = IndexOf(Value, szTTOptionsSensorOutRelay);
					return iValue >= 0;
				}
                return false;
        }
        /// <summary>
        /// Runs GetValues first, then adds limit checks. A range label is converted back to µA
        /// through the DC table; "---" gives 0 and is rejected, and labels below the mode's
        /// smallest range fail. For example, "50 [pA]" is in the standard DC list, but 0.00005 µA
        /// is below the pulse minimum of 0.01 µA. An E-cell potential must also pass
        /// TCellSettings.IsPotentialValid for the detector type.
        /// </summary>
        public static bool IsValueValid(DecadeDetectorType DetType, ECellMode CellMode, int TTActionInd,
                string Value)
        {
            int iValue =0;
            double dValue=0;
            if (!GetValues(DetType,CellMode, TTActionInd, Value, ref iValue, ref dValue)) {
                return false;
            }
            if (TTActionInd == (int)TTActions.SensorRange) {
                dValue = TOutputSettings.GetRangeDblValue(DetType, Value);
				if (DecadeDetectorType.eRoxy == DetType)
				{
					if (ECellMode.eDC == CellMode)
					{
						if (dValue < TOutputSettings.m_dRoxyOutputRanges_uA[0]) return false;
					}
					else 
					{
						if (dValue < TOutputSettings.m_dRoxyPulseOutputRanges_uA[0]) return false;
					}
				}
				else 
				{ 
					if (ECellMode.eDC == CellMode) {
						if (dValue < TOutputSettings.m_dOutputRanges_uA[0]) return false;
					}
					else if(ECellMode.ePulse == CellMode){
						if (dValue < TOutputSettings.m_dPulseOutputRanges_uA[0]) return false;
					}
				}
            }
            if (TTActionInd == (int)TTActions.SensorECell) {
                if (!TCellSettings.IsPotentialValid(DetType, dValue))
                {
                    return false;
                }
            }
            return true;
        }
    }
}

using System;
using System.Globalization;

namespace Torretia.Decade_Base {
    /// <summary>
    /// One item of the device's 5F settings reply: the sensor board, the command id and the value
    /// text, for example "10Hz", "500ms", "200 µA" or "0.50". The leading number of the text gives
    /// doubleValue and, cut toward zero, intValue; the rest, trimmed, is the Unit.
    /// </summary>
    public class CCymetraCommand {
        /// <summary>
        /// Sensor numbers as Decade_Device.ResponseListFromCmd5F assigns them: 1 for the first 105
        /// items, 2 after.
        /// </summary>
        public enum SensorBoardType {
            SensorBoardA = 1,
            SensorBoardB = 2
        }

        public int Sensor;
        public int CmdId;
        public string stringValue;
        public int intValue;
        public double doubleValue;
        public string Unit;

        public CCymetraCommand(int iSensor, int iCmdId, string sValue) {
            Sensor = iSensor;
            CmdId = iCmdId;
            stringValue = (sValue == null) ? "" : sValue;
            intValue = 0;
            doubleValue = 0.0;
            Unit = "";

            // The number ends at the first character that is not a sign, digit or decimal point; a
            // comma counts as a decimal point.
            string s = stringValue.Trim();
            int iEnd = 0;
            while (iEnd < s.Length && ("+-.,0123456789".IndexOf(s[iEnd]) >= 0)) {
                iEnd++;
            }
            double dVal;
            if (iEnd > 0 && Double.TryParse(s.Substring(0, iEnd).Replace(',', '.'), NumberStyles.Float,
                    CultureInfo.InvariantCulture, out dVal)) {
                doubleValue = dVal;
                intValue = (int)dVal;
                Unit = s.Substring(iEnd).Trim();
            }
            else {
                Unit = s;
            }
        }
    }
}

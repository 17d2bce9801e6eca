/*
 * Translates leak sensor sensitivity between display text and table position. An exact,
 * case-sensitive match returns its index, and unknown or null text returns 0. An out-of-range
 * index returns "Off", so both directions fall back to the first entry.
 */
namespace Torretia.Torrerix.Base
{
    public class CmLeakSensor
    {
        public static string[] sLeakSensorSensitivities = new string[] { "Off", "Low", "Medium", "High"};

        public static int GetLeakSensorSensitivityIndex(string sLeakSensorSensitivity)
        {
            for (int i = 0; i < CmLeakSensor.sLeakSensorSensitivities.Length; i++)
            {

                if (sLeakSensorSensitivity == CmLeakSensor.sLeakSensorSensitivities[i])
                {
                    return i;
                }
            }
            return 0;
        }

        public static string GetsLeakSensorSensitivityString(int iInd)
        {
            if ((iInd < 0) || (iInd >= CmLeakSensor.sLeakSensorSensitivities.Length))
                return CmLeakSensor.sLeakSensorSensitivities[0];
            return CmLeakSensor.sLeakSensorSensitivities[iInd];
        }
    }
}

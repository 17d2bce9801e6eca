using System;
using System.Globalization;

namespace Torretia.Torrerix.Base
{
    /// <summary>
    /// Parsing helpers for text typed by the user or read from the configuration.
    /// </summary>
    public class ParserMisc
    {
        /// <summary>
        /// True for a key that may be typed into an integer box: a digit, a minus sign, or a
        /// control key such as Backspace.
        /// </summary>
        public static bool Allowed4Integer(char ch)
        {
            return Char.IsDigit(ch) || ch == '-' || Char.IsControl(ch);
        }

        /// <summary>
        /// Reads a number the way the C runtime's _ttod does, with '.' as the decimal point:
        /// leading blanks are skipped, the longest leading number is taken ("2.5 mA" gives 2.5),
        /// and text without a leading number gives 0.
        /// </summary>
        public static double _ttod(string sText)
        {
            if (sText == null)
            {
                return 0.0;
            }
            string sTrimmed = sText.TrimStart();
            double dValue;
            for (int iLen = sTrimmed.Length; iLen > 0; iLen--)
            {
                if (Double.TryParse(sTrimmed.Substring(0, iLen), NumberStyles.Float, CultureInfo.InvariantCulture, out dValue))
                {
                    return dValue;
                }
            }
            return 0.0;
        }
    }
}

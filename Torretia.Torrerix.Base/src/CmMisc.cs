using System;
using System.Collections.Generic;

namespace Torretia.Torrerix.Base
{
    /// <summary>
    /// Small helpers shared by the drivers and their pages.
    /// </summary>
    public class CmMisc
    {
        /// <summary>
        /// Number of bits of one event state in an events code; a state is 0..3.
        /// </summary>
        private const int ciBitsPerEvent = 2;

        /// <summary>
        /// True when the two values differ by less than dPrecision.
        /// </summary>
        public static bool IsEqual(double dVal1, double dVal2, double dPrecision)
        {
            return Math.Abs(dVal1 - dVal2) < dPrecision;
        }

        /// <summary>
        /// The lowest offered data rate that is not below dMinRate; entries of zero or less are
        /// not offered. Without such a rate the highest offered rate is taken.
        /// </summary>
        public static double GetOptimalDataRate(double dMinRate, double[] dRates)
        {
            double dOptimal = -1.0;
            double dHighest = dMinRate;
            for (int i = 0; i < dRates.Length; i++)
            {
                if (dRates[i] <= 0)
                    continue;
                if (dRates[i] >= dMinRate && (dOptimal < 0 || dRates[i] < dOptimal))
                {
                    dOptimal = dRates[i];
                }
                if (dRates[i] > dHighest)
                {
                    dHighest = dRates[i];
                }
            }
            return (dOptimal > 0) ? dOptimal : dHighest;
        }

        /// <summary>
        /// The shortest time constant that is not below the sampling interval 1/dRateHz; without
        /// one, the longest time constant.
        /// </summary>
        public static double GetOptimalTConst(double dRateHz, double[] dTConsts)
        {
            double dInterval = 1.0 / dRateHz;
            double dOptimal = -1.0;
            double dLongest = dTConsts[0];
            for (int i = 0; i < dTConsts.Length; i++)
            {
                if (dTConsts[i] >= dInterval && (dOptimal < 0 || dTConsts[i] < dOptimal))
                {
                    dOptimal = dTConsts[i];
                }
                if (dTConsts[i] > dLongest)
                {
                    dLongest = dTConsts[i];
                }
            }
            return (dOptimal >= 0) ? dOptimal : dLongest;
        }

        /// <summary>
        /// True when the list holds a point whose X is within dPrecision of Point's X.
        /// </summary>
        public static bool IsInList(List<PointDI> List, PointDI Point, double dPrecision)
        {
            for (int i = 0; i < List.Count; i++)
            {
                if (List[i].IsXEqual(Point, dPrecision))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Splits an events code into one state byte (0..3) per event: event i takes bits 2i and
        /// 2i+1. The inverse of ConvertBytes2EventsCode.
        /// </summary>
        public static void ConvertEventsCode2Bytes(int iEventsCode, ref byte[] btEvents, int iEvents)
        {
            for (int i = 0; i < iEvents; i++)
            {
                btEvents[i] = (byte)((iEventsCode >> (i * ciBitsPerEvent)) & 0x3);
            }
        }

        /// <summary>
        /// Packs one state (0..3) per event into an events code, event i in bits 2i and 2i+1.
        /// Example: states {1, 3} give 1 + (3 &lt;&lt; 2) = 13.
        /// </summary>
        public static void ConvertBytes2EventsCode(byte[] btEvents, ref int iEventsCode, int iEvents)
        {
            iEventsCode = 0;
            for (int i = 0; i < iEvents; i++)
            {
                iEventsCode |= (btEvents[i] & 0x3) << (i * ciBitsPerEvent);
            }
        }

        /// <summary>
        /// Joins two 16-bit words: sHi in the high word, sLo in the low word. A negative word
        /// keeps its 16 bits and does not spill into the other word: MAKEDWORD(0, -1) is 0xFFFF.
        /// </summary>
        public static UInt32 MAKEDWORD(short sHi, short sLo)
        {
            return ((UInt32)(ushort)sHi << 16) | (ushort)sLo;
        }

        /// <summary>
        /// Rounds to the nearest whole number, halves away from zero: -299.9999 gives -300.
        /// </summary>
        public static int RoundValue(double dValue)
        {
            return (int)Math.Round(dValue, MidpointRounding.AwayFromZero);
        }
    }
}

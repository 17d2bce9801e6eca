using System;
using Torretia.Torrerix.Base;

namespace Torretia.Decade_Base {
    /// <summary>
    /// Status of one measurement cell as the device reports it: mode and on/off as the driver's
    /// "Mode" and "Cell_On" properties take them, the cell current in ICellUnits, the status texts,
    /// the analog output voltage and the cell potential. iStatusCode holds flag bits.
    /// </summary>
    public class TCellStatus {
        /// <summary>
        /// Status code bits: the cell current is out of the range, or the PAD measurement
        /// overflowed. Both may be set at once.
        /// </summary>
        public const int ciOverload = 0x0001;
        public const int ciPADOverload = 0x0002;
        /// <summary>
        /// Fixed string widths of the block, in characters.
        /// </summary>
        public const int ciUnitsLen = 10;
        public const int ciStatusLen = 100;

        public int iMode;
        public int bOn;
        public double dICell;
        public string ICellUnits;
        public int iStatusCode;
        public string CellStatus;
        public string CellStatusEx;
        public double dVOut;
        public double dE;

        public TCellStatus() {
            iMode = 0;
            bOn = 0;
            dICell = 0.0;
            ICellUnits = "nA";
            iStatusCode = 0;
            CellStatus = "";
            CellStatusEx = "";
            dVOut = 0.0;
            dE = 0.0;
        }

        public static bool IsOverload(int iStatusCode) {
            return (iStatusCode & ciOverload) != 0;
        }

        public static bool IsPADOverload(int iStatusCode) {
            return (iStatusCode & ciPADOverload) != 0;
        }

        public void Put(BinarySerialization bs) {
            bs.Add(iMode);
            bs.Add(bOn);
            bs.Add(dICell);
            bs.Add(ICellUnits, ciUnitsLen);
            bs.Add(iStatusCode);
            bs.Add(CellStatus, ciStatusLen);
            bs.Add(CellStatusEx, ciStatusLen);
            bs.Add(dVOut);
            bs.Add(dE);
        }

        /// <summary>
        /// Reads in the order Put writes; the strings end at their first null character.
        /// </summary>
        public void Get(BinarySerialization bs) {
            bs.Get(ref iMode);
            bs.Get(ref bOn);
            bs.Get(ref dICell);
            bs.GetEx(ref ICellUnits, ciUnitsLen);
            bs.Get(ref iStatusCode);
            bs.GetEx(ref CellStatus, ciStatusLen);
            bs.GetEx(ref CellStatusEx, ciStatusLen);
            bs.Get(ref dVOut);
            bs.Get(ref dE);
        }
    }
}

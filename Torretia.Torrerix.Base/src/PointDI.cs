/*
 * A value pair of a double X and an int Y. IsXEqual compares only X, against a strict tolerance:
 * 1.0 against 1.05 with precision 0.1 counts as equal, but a difference exactly equal to the
 * precision does not.
 */
using System;

namespace Torretia.Torrerix.Base
{
    public struct PointDI
    {
        private double x;
        private int y;

        public PointDI(double dX, int iY)
        {
            x = dX;
            y = iY;
        }

        public double X
        {
            get { return x; }
            set { x = value; }
        }

        public int Y
        {
            get { return y; }
            set { y = value; }
        }

        public bool IsXEqual(double dX, double dPrecision)
        {
            return Math.Abs(x - dX) < dPrecision;
        }

        public bool IsXEqual(PointDI point, double dPrecision)
        {
            return Math.Abs(x - point.X) < dPrecision;
        }
    }
}

/*
 * Defines a point made of X and Y coordinates plus a boolean flag M, and a comparer that orders
 * such points by X alone, with a small tolerance.
 */
using System;
using System.Collections.Generic;

namespace Torretia.Decade_Base {
    public struct PointDM {
        private double x;
        private double y;
        private bool m;
        public PointDM(double dX, double dY, bool M) {
            x = dX;
            y = dY;
            m = M;
        }
        public double X { get { return x; } set { x = value; } }
        public double Y { get { return y; } set { y = value; } }
        public bool M { get { return m; } set { m = value; } }
        public void Init() {
            x = 0.0;
            y = 0.0;
            m = false;
        }
        public bool IsXEqual(double dX, double dPrecision) {
            return Math.Abs(x - dX) < dPrecision;
        }
        public bool IsXEqual(PointDM point, double dPrecision) {
            return Math.Abs(x - point.X) < dPrecision;
        }
    }
    public class ListComparerDM : IComparer<PointDM> {
        public int Compare(PointDM P1, PointDM P2) {
            // X values closer than 0.0009 compare as equal whatever Y and M are: 1.0000 and 1.0005
            // give 0, while 1.0 and 1.001 give -1.
            if (Math.Abs(P1.X - P2.X) < 0.0009) {
                return 0;
            }
            if (P1.X > P2.X) {
                return 1;
            }
            return -1;
        }
    }
}

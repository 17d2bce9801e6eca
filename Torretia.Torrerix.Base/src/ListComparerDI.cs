using System;
using System.Collections.Generic;

namespace Torretia.Torrerix.Base
{
    /// <summary>
    /// Orders PointDI entries by X (time); X values within 0.0009 count as equal.
    /// </summary>
    public class ListComparerDI : IComparer<PointDI>
    {
        public int Compare(PointDI P1, PointDI P2)
        {
            if (Math.Abs(P1.X - P2.X) < 0.0009)
            {
                return 0;
            }
            if (P1.X > P2.X)
            {
                return 1;
            }
            return -1;
        }
    }
}

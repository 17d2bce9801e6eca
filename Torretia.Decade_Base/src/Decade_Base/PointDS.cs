using System;

namespace Torretia.Decade_Base {
    /// <summary>
    /// A time table point: X is the time in minutes and Y the "action:value" line at that time.
    /// </summary>
    public struct PointDS {
        private float x;
        private string y;
        public PointDS(float fX, string sY) {
            x = fX;
            y = sY;
        }
        public float X { get { return x; } set { x = value; } }
        public string Y { get { return y; } set { y = value; } }
    }
}

using System;

namespace Torretia.Decade_Base {
    /// <summary>
    /// Scale helper for one chart axis. The caller sets min, max and interv (the absolute span),
    /// then DetScl picks the grid step GStep and the label step LStep as 1, 2 or 5 times a power
    /// of ten, about five grid steps per span, and DetBeg finds the first grid and label positions
    /// at or above min.
    /// </summary>
    public struct HLP_TYPE {
        public double min;
        public double max;
        public double interv;
        public double GStep;
        public double LStep;
        public double Gbeg;
        public double Lbeg;
        public double Limit;
        public double Add;
        public double AddShift;
        public double CurPos;
        public double current;
        public bool bConstAdd;
        public bool bOrderDraw;
        public int MaxLen;

        public void Reset() {
            min = max = interv = 0.0;
            GStep = LStep = 1.0;
            Gbeg = Lbeg = 0.0;
            Limit = Add = AddShift = 0.0;
            CurPos = current = 0.0;
            bConstAdd = false;
            bOrderDraw = false;
            MaxLen = 0;
        }

        /// <summary>
        /// Example: a span of 0.6 gives a raw step of 0.12, so GStep 0.1 and LStep 0.02; a span of
        /// 4 gives GStep 1 and LStep 0.2. A span of 0 or less is taken as 1.
        /// </summary>
        public void DetScl() {
            double dSpan = (interv > 0.0) ? interv : 1.0;
            double dRaw = dSpan / 5.0;
            double dPow = Math.Pow(10.0, Math.Floor(Math.Log10(dRaw)));
            double dMant = dRaw / dPow;
            if (dMant < 1.5) {
                GStep = dPow;
                LStep = dPow / 5.0;
            }
            else if (dMant < 3.5) {
                GStep = 2.0 * dPow;
                LStep = dPow / 2.0;
            }
            else if (dMant < 7.5) {
                GStep = 5.0 * dPow;
                LStep = dPow;
            }
            else {
                GStep = 10.0 * dPow;
                LStep = 2.0 * dPow;
            }
        }

        /// <summary>
        /// The small tolerance keeps a min that lies on a step, up to rounding, as its own start:
        /// min -0.3 with GStep 0.1 gives Gbeg -0.3, not -0.2.
        /// </summary>
        public void DetBeg() {
            Gbeg = Math.Ceiling(min / GStep - 1e-9) * GStep;
            Lbeg = Math.Ceiling(min / LStep - 1e-9) * LStep;
        }
    }
}

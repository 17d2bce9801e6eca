/*
 * Collects device commands as (command, parameter) pairs and condenses them into per-channel
 * wavelengths and per-event values. AddCommand appends pairs, and Clear empties the list and fills
 * both arrays with their unset markers. ProcessList then cancels matching Hold and Continue pairs
 * and stores the last wavelength for each channel and the last value for each event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Dionex.Chromeleon.Symbols;


namespace Torretia.Torrerix.Base
{
    public class TDevLatchList
    {
        /// <summary>
        /// X = -1 marks an invalid entry returned by GetAt, and ProcessList also uses it as "no
        /// position".
        /// </summary>
        public static Point stInvalidPoint = new Point(-1, 0);

        /// <summary>
        /// Each Point holds the command code in X and its parameter in Y.
        /// </summary>
        public List<System.Drawing.Point> m_LatchList;
        public Int32[] m_iWLs;
        public byte[] m_btEvents;

        public Int32 CommandsCount
        {
            get { return m_LatchList.Count; }
        }

        public Point GetAt(Int32 iInd)
        {
            if ((iInd < 0) || (iInd >= m_LatchList.Count))
            {
                return TDevLatchList.stInvalidPoint;
            }
            return m_LatchList[iInd];
        }

        /// <summary>
        /// The arrays start all zero. Only Clear sets wavelengths to -1 and events to
        /// DigEvents.FilledInByte.
        /// </summary>
        public TDevLatchList(Int32 iMaxOfChannels, Int32 iMaxOfEvents)
        {
            m_LatchList = new List<Point>();
            m_iWLs = new int[iMaxOfChannels];
            m_btEvents = new byte[iMaxOfEvents];
        }

        public virtual void Clear()
        {
            m_LatchList.Clear();
            for (int i = 0; i < m_iWLs.Length; i++)
            {
                m_iWLs[i] = -1;
            }
            for (int i = 0; i < m_btEvents.Length; i++)
            {
                m_btEvents[i] = DigEvents.FilledInByte;
            }
        }

        public void AddCommand(eCmCommand Cmd, Int32 iParam)
        {
            Point Cmd2Param = new Point((int)Cmd, iParam);
            m_LatchList.Add(Cmd2Param);
        }

        /// <summary>
        /// iFirstPos must be below iLastPos, because removing the first item shifts later ones down
        /// by one, hence iLastPos - 1. For [A, Hold, B, Continue], positions 1 and 3 leave [A, B].
        /// </summary>
        public virtual void RemovePaarHoldContinue(int iFirstPos, int iLastPos)
        {
            m_LatchList.RemoveAt(iFirstPos);
            m_LatchList.RemoveAt(iLastPos - 1);
        }

        public virtual void ProcessList()
        {
            Point Cmd2Param;
            Int32 iParam;
            Int32 iChannel;
            Int32 iEvNo;

            int rMarker = TDevLatchList.stInvalidPoint.X;
            int rHoldListPos = TDevLatchList.stInvalidPoint.X;
            int iLastListPosMarker = TDevLatchList.stInvalidPoint.X;
            int iLastListPosHoldBlock = TDevLatchList.stInvalidPoint.X;

            // remove Hold->Continue
            for (int i = 0; i < this.m_LatchList.Count; i++)
            {
                // A Hold pairs with the latest unpaired Continue before it, and a Continue with
                // the latest Hold before it, so either order cancels. After both are removed, the
                // markers reset and i drops by 2, so the loop resumes at the element that followed
                // position i. For [Hold, X, Continue, Y], i = 2 removes the pair, leaving [X, Y],
                // and checking continues at Y.
                if ((m_LatchList[i].X == (int)eCmCommand.eHold) ||
                    (m_LatchList[i].X == (int)eCmCommand.eContinue))
                {
                    // Block-Marker
                    if (m_LatchList[i].X == (int)eCmCommand.eHold)
                    {
                        iLastListPosHoldBlock = rHoldListPos = i;
                        rMarker = iLastListPosMarker;
                    }
                    else
                    {
                        iLastListPosHoldBlock = iLastListPosMarker = i;
                        rMarker = rHoldListPos;
                    }
                    if (rMarker >= 0)
                    {
                        // remove Hold->Continue
                        RemovePaarHoldContinue(rMarker, iLastListPosHoldBlock);
                        rHoldListPos = rMarker = iLastListPosHoldBlock = iLastListPosMarker = TDevLatchList.stInvalidPoint.X;
                        i -= 2;
                    }
                }
            }

            // Wavelengths
            for (int j = 0; j < m_LatchList.Count; j++)
            {
                if (m_LatchList[j].X == (int)eCmCommand.eSetWL)
                {
                    Cmd2Param = m_LatchList[j];
                    iParam = Cmd2Param.Y;
                    // The channel sits in the high 16 bits and the wavelength in the low 16: 65790
                    // = (1 << 16) | 254 sets m_iWLs[1] = 254. A later eSetWL for the same channel
                    // overwrites an earlier one.
                    Int32 lowWL = iParam & 0xffff;
                    iParam = m_LatchList[j].Y >> 16;
                    iChannel = iParam & 0xffff;
                    m_iWLs[iChannel] = lowWL;
                }
            }

            //  Events
            for (int j = 0; j < m_LatchList.Count; j++)
            {
                if (m_LatchList[j].X == (int)eCmCommand.eSetEvent)
                {
                    Cmd2Param = m_LatchList[j];
                    iParam = Cmd2Param.Y;
                    // Events use the same packing, and the byte cast keeps only the low 8 bits of
                    // the value: (2 << 16) | 1 sets m_btEvents[2] = 1.
                    Int32 lowEvent = iParam & 0xffff;
                    iParam = m_LatchList[j].Y >> 16;
                    iEvNo = iParam & 0xffff;
                    m_btEvents[iEvNo] = (byte)lowEvent;
                }
            }
        }
    }
}

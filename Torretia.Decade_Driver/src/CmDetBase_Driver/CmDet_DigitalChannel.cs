/*
 * Bridges one detector signal to a Chromeleon DDK channel: OnCreate builds the channel, its
 * properties and command handlers, OnConnect applies the scale factor and data rate, and the
 * acquisition commands set this channel's flag in the owning CmDet_Device. While acquiring, a
 * System.Timers timer ticks at half the packet interval and, once a packet is due, reads trace
 * data from the device controller or asks the device simulation for values, then hands full
 * packets to IChannel.UpdateData. The packet buffer, counters and timer are shared between the
 * command handlers and the timer thread. m_autoEvent signals when a callback has finished, so
 * DestroyAcquisitionTimer can stop the timer after it. Outside acquisition, OnRefreshStatus shows
 * the status signal as the live value.
 */
using System;
using System.Diagnostics;


using Dionex.Chromeleon.DDK;
using Dionex.Chromeleon.Symbols;
using System.Threading;
using Torretia.Torrerix.Base;
using Torretia.CmDetectorBase;

namespace Torretia.CmDetBase_Driver
{
    public class CmDet_DigitalChannel
    {
        protected IChannel m_CmDevice;
        protected IIntProperty m_ChNumberProperty;
        protected IDoubleProperty m_RecordRangeProperty;

        protected CmDet_Device m_DetDevice;

        private bool m_bDbgTraceOn;

        /// <summary>
        /// Handshake between the timer callback and DestroyAcquisitionTimer: it is reset while a
        /// callback works and set when the callback ends. It starts unsignalled, so stopping a
        /// timer that never completed a callback waits the full 5 s.
        /// </summary>
        protected AutoResetEvent m_autoEvent;
        protected bool m_bAcqOn;
        protected bool m_bDataFinished;
        private System.Timers.Timer m_Timer;
        private DateTime m_AcquisitionOnTime;
        /// <summary>
        /// Retention time in minutes at acquisition on, clamped to 0 when not positive; every
        /// channel time is an offset from it.
        /// </summary>
        protected double m_AcquisitionOnRetention;

        /// <summary>
        /// Points per packet: the data rate rounded to the nearest integer, at least 1, set by
        /// OnSetDataRate.
        /// </summary>
        protected int m_iPacketSize;
        protected double m_dDataRateHz;

        protected int[] m_DataPacket;
        /// <summary>
        /// m_DataIndex counts points stored into packets and, modulo m_iPacketSize, gives the next
        /// slot; m_DataIndex0 counts every point received in real acquisition, skipped ones
        /// included, and drives the channel time.
        /// </summary>
        protected int m_DataIndex;
        protected int m_DataIndex0;      
        protected IDoubleProperty m_ChannelTimeProperty;

        /// <summary>
        /// Packets sent since acquisition on; the timer treats the next packet as due once elapsed
        /// time exceeds (m_PacketIndex + 1) packet intervals.
        /// </summary>
        protected int m_PacketIndex;
        TimeSpan m_PacketInterval;

        ISpectrumWriter m_SpectrumWriter;

        /// <summary>
        /// Scale from raw counts to the channel unit: the reciprocal of the unit's absorption
        /// factor, negated when the configured channel factor is negative.
        /// </summary>
        protected double m_dFactor;
        protected DateTime m_LastReportTime;
        protected DateTime m_LastDataReportTime;

        public virtual double GetDataTransmitFactor()
        {
            return 1.0;
        }

        public IChannel GetChannelInterface()
        {
            return m_CmDevice;
        }

        public bool IsAcquisitionOn()
        {
            return m_bAcqOn;
        }

        protected virtual bool NoMoreDataCommandAllowed()
        {
            return true;
        }


        public CmDet_DigitalChannel()
        {
            m_CmDevice = null;
            m_ChNumberProperty = null;
            m_DetDevice = null;

            m_bDbgTraceOn = false;

            m_autoEvent = new AutoResetEvent(false);
            m_bAcqOn = false;
            m_bDataFinished = false;
            m_Timer = null;
            m_AcquisitionOnTime = DateTime.MinValue;
            m_AcquisitionOnRetention = 0;

            m_iPacketSize = 0;
            m_dDataRateHz = 1.0;

            m_DataPacket = null;
            m_DataIndex = 0;
            m_DataIndex0 = 0;
            
            m_ChannelTimeProperty = null;

            m_PacketIndex = 0;
            m_PacketInterval = TimeSpan.MinValue;

            m_SpectrumWriter = null;

            m_dFactor = 1.0;
            m_LastReportTime = DateTime.MinValue;
            m_LastDataReportTime = DateTime.MinValue;
        }

        /// <summary>
        /// The ChannelID property is 1-based; this returns the 0-based index used for the device's
        /// per-channel arrays, or 0 before the property exists.
        /// </summary>
        protected int GetChannelId()
        {
            if (m_ChNumberProperty != null)
            {
                return m_ChNumberProperty.Value.Value - 1;
            }
            return 0;
        }

        public virtual IChannel OnCreate(IDDK cmDDK, CmDet_Device DetDevice, string name, int iChannelID)
        {
            m_DetDevice = DetDevice;
            string strUnit = DetDevice.GetConfigInfo().m_ChannelUnits[iChannelID];
            m_dFactor = 1.0 / CmConfigInfoBase.GetAbsorptionSignalFactor(strUnit);
            // A zero scale would blank every signal value multiplied by it, so 1 is used instead.
            if (m_dFactor == 0) m_dFactor = 1.0;

            // The range is taken before the sign flip below, so a negated channel still gets a
            // symmetric range of plus or minus 1e7 times the factor; for example, factor 0.001
            // gives plus or minus 10000.
            double dRange = 1e+07 * m_dFactor;

            ITypeDouble signalType = cmDDK.CreateDouble(-dRange, +dRange, CmConfigInfoBase.GetAbsorptionSignalDigits(strUnit));
            signalType.Unit = strUnit;
            if (DetDevice.GetConfigInfo().m_ChannelFactor[iChannelID] < 0)
                m_dFactor *= -1.0;

            m_CmDevice = cmDDK.CreateChannel(name, "Signal from detector", signalType);
            m_CmDevice.SetOwner(DetDevice.CmDevice);

            m_CmDevice.AcquisitionOffCommand.OnCommand += new CommandEventHandler(OnAcqOff);
            m_CmDevice.AcquisitionOnCommand.OnCommand += new CommandEventHandler(OnAcqOn);
            m_CmDevice.OnDataFinished += new DataFinishedEventHandler(CmDevice_OnDataFinished);

            // Valid channel numbers are 1..GetMaxOfChannels; the stored value is iChannelID + 1,
            // which GetChannelId converts back.
            ITypeInt intType = cmDDK.CreateInt(1, DetDevice.GetMaxOfChannels());
            intType.Unit = "--";
            m_ChNumberProperty = m_CmDevice.CreateProperty("ChannelID", "Channel number [1..."+DetDevice.GetMaxOfChannels().ToString()+"] as it is selected in the configuration window.", intType);
            m_CmDevice.AddPropertyToChannelInfo(m_ChNumberProperty);
            m_ChNumberProperty.Update(iChannelID + 1);

            // OnSetDataRate writes factor 10000 and divisor rate × 100, so rates from 0.01 to 100
            // Hz keep the divisor inside these 1..10000 limits.
            m_CmDevice.TimeStepFactorProperty.DataType.Minimum = 1;
            m_CmDevice.TimeStepFactorProperty.DataType.Maximum = 10000;
            m_CmDevice.TimeStepDivisorProperty.DataType.Minimum = 1;
            m_CmDevice.TimeStepDivisorProperty.DataType.Maximum = 10000;

            if( NoMoreDataCommandAllowed() )
            {
                ICommand noMoreDataCommand = m_CmDevice.CreateCommand("NoMoreData", "Send IChannel.NoMoreData to stop data acquisition immediately.");
                noMoreDataCommand.OnCommand += new CommandEventHandler(noMoreDataCommand_OnCommand);
            }

            // ChannelTime is in minutes, 0..1000 with 3 decimals; the data methods update it per
            // point, and disconnect and timer teardown reset it to null.
            ITypeDouble doubleType = cmDDK.CreateDouble(0.0, 1000, 3);
            doubleType.Unit = "min";
            m_ChannelTimeProperty = m_CmDevice.CreateProperty("ChannelTime", "Internal time of the channel.", doubleType);

            return m_CmDevice;
        }

        public virtual void CreateMethodFromCurrentSettings()
        {
        }

        protected void noMoreDataCommand_OnCommand(CommandEventArgs args)
        {
            m_CmDevice.NoMoreData();
        }

        public virtual void OnSetDataRate(double dNewDataRate)
        {
            m_dDataRateHz = dNewDataRate;

            // Example: 2.5 Hz gives divisor 250 and packet size 3 (2.5 + 0.5 truncated); 0.2 Hz
            // gives divisor 20 and a packet size that truncates to 0 and is raised to 1.
            m_CmDevice.TimeStepDivisorProperty.Update((int)(m_dDataRateHz * 100.0));
            m_CmDevice.TimeStepFactorProperty.Update(10000);
            m_iPacketSize = (int)(m_dDataRateHz + 0.5);
            if (m_iPacketSize == 0)
                m_iPacketSize = 1;
            CmLog.LOG(string.Format("Chn {0}: OnSetDataRate sets dNewDataRate {1} Hz, m_iPacketSize = {2}", 
                                GetChannelId(), m_dDataRateHz, m_iPacketSize));
        }

        public virtual void OnConnect()
        {
            // The DDK signal factor combines the unit scale with the subclass transmit factor; the
            // data rate then comes from the device's method info.
            m_CmDevice.SignalFactorProperty.Update(m_dFactor * GetDataTransmitFactor());

            m_dDataRateHz = m_DetDevice.GetMethodInfo().m_dDataRateHz;
            OnSetDataRate(m_dDataRateHz);
        }

        public virtual void OnDisconnect()
        {
            if (m_Timer != null)
            {
                DestroyAcquisitionTimer();
            }

            if (m_ChannelTimeProperty != null)
                m_ChannelTimeProperty.Update(null);
        }

        public void CreateAcquisitionTimer()
        {
            if (m_Timer == null)
            {
                // The interval is packet size divided by rate, in ms and rounded; for example, 3
                // points at 2.5 Hz give 1200 ms. The timer ticks at half that, so a due packet is
                // picked up at most half an interval late. The interval is fixed when the timer is
                // created, so a later data-rate change only takes effect with a new timer.
                m_PacketInterval = new TimeSpan(0, 0, 0, 0, (int)((1000.0 / m_dDataRateHz) * m_iPacketSize + 0.5));
                m_Timer = new System.Timers.Timer(m_PacketInterval.TotalMilliseconds / 2.0);
                m_Timer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnTimedEvent);
                m_Timer.Enabled = true;
            }
        }

        public void DestroyAcquisitionTimer()
        {
            if (m_Timer != null)
            {
                // Waits up to 5 s for a running timer callback to signal it has finished; the timer
                // is stopped either way.
                m_autoEvent.WaitOne(new TimeSpan(0, 0, 5), false);
                m_Timer.Enabled = false;
                m_Timer = null;
                m_ChannelTimeProperty.Update(null);
            }

            // The flags are cleared even when no timer existed, which ends the acquisition state
            // for this channel.
            m_bAcqOn = false;
            m_bDataFinished = false;
        }

        protected virtual void OnAcqOn(CommandEventArgs args)
        {
            // Each acquisition starts with a fresh buffer sized from the current packet size and
            // zeroed counters, so no points from a previous run carry over.
            m_LastDataReportTime = System.DateTime.Now;
            m_DataPacket = new int[m_iPacketSize];
            m_DataIndex = 0;
            m_DataIndex0 = 0;
            m_PacketIndex = 0;
            if (m_Timer == null)
            {
                CreateAcquisitionTimer();
            }
            m_bAcqOn = true;
            m_bDataFinished = false;

            m_AcquisitionOnTime = System.DateTime.Now;
            // Non-positive retention times start the channel clock at 0 minutes.
            m_AcquisitionOnRetention = (args.RetentionTime.Minutes > 0) ? args.RetentionTime.Minutes : 0.0;
            CmLog.LOG(string.Format("Chn {0}: OnAcqOn-> m_AcquisitionOnRetention is set to {1}", GetChannelId(), m_AcquisitionOnRetention));

            int iChannelId = GetChannelId();
            // The flag is set before ProcessAcqOn, so the device sees this channel as on when that
            // call runs.
            m_DetDevice.m_bChnAcqOn[iChannelId] = true;
            m_DetDevice.ProcessAcqOn();
        }

        protected void OnAcqOff(CommandEventArgs args)
        {
            // In a manual run, the channel is told that no more data will come before the device
            // flag is cleared.
            if (m_DetDevice.IsManualRunning())
            {
                m_CmDevice.NoMoreData();
            }
            int iChannelId = GetChannelId();
            m_DetDevice.m_bChnAcqOn[iChannelId] = false;
            m_DetDevice.ProcessAcqOff();
        }

        protected void CmDevice_OnDataFinished(DataFinishedEventArgs args)
        {
            // Marking data as finished makes GetChannelData discard further reads once acquisition
            // is also off; the timer is then torn down.
            m_bDataFinished = true;
            if (m_Timer != null)
            {
                DestroyAcquisitionTimer();
            }
        }

        public virtual void OnRefreshStatus(CmStatusInfoBase DetStatusInfo)
        {
            CmDetStatusInfo StatusInfo = (CmDetStatusInfo)DetStatusInfo;
            // The live signal is pushed from the status only while the acquisition state reads 0,
            // scaled by m_dFactor.
            if (0 == m_CmDevice.AcquisitionStateProperty.Value)
            {
                int iChannelId = GetChannelId();
                m_CmDevice.SignalProperty.Update(StatusInfo.m_dSignals[iChannelId] * m_dFactor);
            }
        }

        public virtual int GetCoordinateForSimulation()
        {
            return 0;
        }

        private void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs args)
        {
            // One callback at a time: a slow device read must not overlap the next timer tick.
            lock (m_autoEvent)
            {
                m_autoEvent.Reset(); // false -> so other threads can't do anything w/chromeleon

                // Both deltas are taken from the current time; m_LastReportTime is refreshed at
                // most every 10 s, and only once acquisition has run for over 1 s.
                TimeSpan DeltaTime = System.DateTime.Now - m_AcquisitionOnTime;
                TimeSpan DeltaReport = System.DateTime.Now - m_LastReportTime;
                if (DeltaReport.TotalMilliseconds > 10000.0 && DeltaTime.TotalMilliseconds > 1000.0)
                {
                    m_LastReportTime = System.DateTime.Now;
                }
                // Due test: with a 1200 ms interval and two packets already sent, the next read
                // happens after 3600 ms. A null buffer means OnAcqOn has not run, so timers
                // created without an acquisition do nothing.
                if (null != m_DataPacket && DeltaTime.TotalMilliseconds > ((m_PacketInterval.TotalMilliseconds) * (m_PacketIndex+1)))
                {
                    // Without a controller, the channel takes its values from the device
                    // simulation.
                    if (m_DetDevice.GetController() != null)
                    {
                        GetChannelData();
                    }
                    else
                    {
                        GetChannelSimulatedData();
                    }
                }
                m_autoEvent.Set();
            }
        }

        public virtual void GetChannelData()
        {
            int iChromatogramSize = 0;
            int[] iChromatogramData = null;
            // The channel number is passed 1-based; a failed read leaves all counters untouched,
            // and the next tick tries again.
            if (!m_DetDevice.GetChromTraceData(m_ChNumberProperty.Value.Value, ref iChromatogramSize, ref iChromatogramData))
                return;

            // Once acquisition is off and data has finished, reads are still taken but their
            // points are discarded.
            if ( !m_bAcqOn && m_bDataFinished)
            {
                m_autoEvent.Set();
                return;
            }
            // Resumes a partially filled packet left over from the previous call.
            int iPacketIndex = m_DataIndex % m_iPacketSize;
            // Points received before the channel's acquisition-on offset are not stored: for
            // example, 0.5 min at 2 Hz gives 60, so samples 1..59 only advance the channel time
            // and sample 60 is the first one stored.
            int iDataToSkipPoints = (int)(m_DetDevice.GetChnAcqOnTimeMin(GetChannelId()) * 60.0 * m_dDataRateHz + 0.5);
            TimeSpan tsDeltaToAZCommand = System.DateTime.Now - m_DetDevice.m_LastAZCommandTime;
            // The test holds only before any sample has been counted, and it zeroes the whole
            // first batch, not just one point.
            if( m_DataIndex0 == 0 && tsDeltaToAZCommand.TotalMilliseconds < 2*1000 )
            {
                // kill first sample within 2 secs of a zero command 
                for (int i0 = 0; i0 < iChromatogramSize; i0++)
                    iChromatogramData[i0] = 0;
            }
            for (int i = 0; i < iChromatogramSize; i++)
            {
                m_DataIndex0++;
                // Channel time in minutes: for example, retention 1.0 at 2 Hz makes the 120th
                // point 1.0 + 120 / 2 / 60 = 2.0.
                double dTime = m_AcquisitionOnRetention + (m_DataIndex0) / m_dDataRateHz / 60.0;
                m_ChannelTimeProperty.Update(dTime);
                if ( m_DataIndex0 >= iDataToSkipPoints )
                {
                    m_DataPacket[iPacketIndex] = iChromatogramData[i];
                    m_DataIndex++;
                    iPacketIndex++;
                    if (iPacketIndex >= m_iPacketSize)
                    {
                        // Sending a packet advances m_PacketIndex, which moves the timer's next
                        // due time; the same buffer is then refilled from slot 0.
                        m_PacketIndex++;
                        m_CmDevice.UpdateData(0, m_DataPacket);
                        iPacketIndex = 0;
                    }
                }
            }
            m_LastDataReportTime = System.DateTime.Now;
        }

        public virtual void GetChannelSimulatedData()
        {
            // The simulation fills a whole packet per due tick; point times start from m_DataIndex
            // 0, so the first point sits exactly at the acquisition-on retention.
            for (int iPacketIndex = 0; iPacketIndex < m_iPacketSize; iPacketIndex++)
            {
                double dTime = m_AcquisitionOnRetention + (m_DataIndex) / m_dDataRateHz / 60.0;
                m_ChannelTimeProperty.Update(dTime);

                m_DataPacket[iPacketIndex] = GetCurrentSimulatedData(dTime);
                m_DataIndex++;

                if (GetChannelId() == 0)
                {
                    string s = string.Format("CurrentTime {0:F3} min [{1:F1} sec], Signal {2:F} [{3}]",
                        dTime, dTime * 60, m_DataPacket[iPacketIndex], m_DataIndex - 1);
                }
            }

            m_PacketIndex++;
            m_CmDevice.UpdateData(0, m_DataPacket);
        }

        public virtual int GetCurrentSimulatedData(double dCurrentTimeMin)
        {
            // Subclasses choose the simulation coordinate through GetCoordinateForSimulation; the
            // base passes 0.
            return m_DetDevice.m_Det_Simulation.GetCurrentData(dCurrentTimeMin, GetCoordinateForSimulation());
        }

        internal void OnHardwareError()
        {
            // A hardware error is handled like the end of data: the flags are set and the timer is
            // stopped; the event args are not used.
            CmDevice_OnDataFinished(null);
        }

        protected virtual int GetCmdId(string sPropertyName)
        {
            int iCmdId = -1;
            // Only Wavelength maps to a command id; any other name gives -1.
            switch (sPropertyName)
            {
                case "Wavelength": iCmdId = 101; break;
                default:
                    break;
            }
            return iCmdId;
        }

        protected virtual void UpdateIntProperty(string sPropertyName, int iNewVal)
        {
        }

        protected void OnSetIntProperty(SetPropertyEventArgs args)
        {
            SetIntPropertyEventArgs intArgs = args as SetIntPropertyEventArgs;
            int iNewVal = intArgs.NewValue.Value;
            string sPropertyName = intArgs.Property.Name;
            string sOwnerName = intArgs.Property.Symbol.Owner.Name;

            int iChannelId = GetChannelId();
            if (m_bDbgTraceOn)
            {
                string sTrace = string.Format("Channel {0}: {1} is set to {2} nm.", iChannelId, sPropertyName, iNewVal);
            }
            try
            {
                // The command carries one value per channel, with the new value in this channel's
                // slot and -1 elsewhere; for example, 4 channels, channel 1 and value 254 give -1,
                // 254, -1, -1.
                int[] iValues = new int[m_DetDevice.GetMaxOfChannels()];
                for (int i = 0; i < m_DetDevice.GetMaxOfChannels(); i++)
                {
                    iValues[i] = (i == iChannelId) ? iNewVal : -1;
                }

                BinarySerialization bsCmdInfo = new BinarySerialization();
                for (int i = 0; i < m_DetDevice.GetMaxOfChannels(); i++)
                    bsCmdInfo.Add(iValues[i]);
                int iCmdId = GetCmdId(sPropertyName);
                CmCommandInfoBase cmdInfo = new CmCommandInfoBase(iCmdId, bsCmdInfo.Array);
                // While the device is running, no command is sent but the property is still
                // updated; otherwise the property updates only when SendDCCommand succeeds.
                if (m_DetDevice.IsRunning() || m_DetDevice.SendDCCommand(ref cmdInfo))
                {
                    UpdateIntProperty(sPropertyName, iNewVal);
                }
            }
            catch (Exception e)
            {
                // Failures go to the audit trail and the debugger output instead of reaching the
                // DDK caller.
                m_DetDevice.AuditMessage(AuditLevel.Error, e.Message);
                Debugger.Log(0, Debugger.DefaultCategory, e.Message);
            }
            return;
        }
    }


}

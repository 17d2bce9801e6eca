namespace Torretia.Torrerix.Base
{
    /// <summary>
    /// Keeps count of failed status requests and tells when communication counts as broken.
    /// Commands are sent only while CommunicationOn is true.
    /// </summary>
    public class CmCommunicationStatusBase
    {
        /// <summary>
        /// Communication counts as broken at the failure after this many, the same count at which
        /// the controller wrapper gives a device up.
        /// </summary>
        public const int ciMaxFailures = 3;

        private bool m_bCommunicationOn;
        private bool m_bToBeDisconnected;
        private int m_iFailures;

        public CmCommunicationStatusBase()
        {
            Reset();
        }

        public bool CommunicationOn
        {
            get { return m_bCommunicationOn; }
        }

        /// <summary>
        /// Set when the driver is to disconnect at the next status tick.
        /// </summary>
        public bool ToBeDisconnected
        {
            get { return m_bToBeDisconnected; }
            set { m_bToBeDisconnected = value; }
        }

        public int Failures
        {
            get { return m_iFailures; }
            set { m_iFailures = value; }
        }

        /// <summary>
        /// A fresh connection: no failures, communication taken as on.
        /// </summary>
        public void Reset()
        {
            m_iFailures = 0;
            m_bCommunicationOn = true;
            m_bToBeDisconnected = false;
        }

        /// <summary>
        /// Takes the communication state of one status request. On clears the failures and turns
        /// communication on; off counts one failure. Returns true only at the request that turns
        /// communication from on to broken (the failure after ciMaxFailures).
        /// </summary>
        public bool Failed(bool bCommunicationOn)
        {
            if (bCommunicationOn)
            {
                m_iFailures = 0;
                m_bCommunicationOn = true;
                return false;
            }
            m_iFailures++;
            if (m_iFailures <= ciMaxFailures || !m_bCommunicationOn)
            {
                return false;
            }
            m_bCommunicationOn = false;
            return true;
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Torretia.LanBrowseWindow
{
    ///----------------------------------------------------------------------------------
    /// <summary>
    /// One UDP socket of a LAN scan, bound to one local IPv4 address. It sends the broadcast
    /// requests and collects the answers in the background until it is disposed (or the scan
    /// time is over). Answers are kept per sender: ResponseMap holds identify texts,
    /// LantronixResponseMap the devices that answered the XPort query (with their MAC).
    /// </summary>
    public class UdpListener
    {
        #region private members
        private const int m_iXPortUdpPort = 30718;
        private const uint m_uiQueryXport = 0xF6000000;
        private const string m_sQueryIdentify = "IDENTIFY?\n\r";
        private const int m_iTcpTimeout = 1000;
        // The whole scan time of LanLookUp (2500 + 2500 + 1000 ms): after it the socket closes itself.
        private const int m_iListenTime = 6000;

        private UdpClient m_udpClient;
        private IPAddress m_localAddress;
        private int m_iPort;
        private ScanFilter m_filter;
        private bool m_bDecade;
        private volatile bool m_bDisposed;
        private Thread m_receiveThread;

        private ConcurrentDictionary<EndPoint, string> m_responseMap = new ConcurrentDictionary<EndPoint, string>();
        private ConcurrentDictionary<EndPoint, string> m_lantronixResponseMap = new ConcurrentDictionary<EndPoint, string>();
        #endregion

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Starts receiving on the bound client. port is the device port: the identify query goes
        /// to it, and an XPort answer is kept under it (the device's TCP/UDP port, not 30718).
        /// </summary>
        public UdpListener(UdpClient boundClient, IPAddress localAddress, int port, ScanFilter inFilter)
        {
            m_udpClient = boundClient;
            m_localAddress = localAddress;
            m_iPort = port;
            m_filter = inFilter;
            m_udpClient.Client.ReceiveTimeout = 100;
            m_receiveThread = new Thread(ReceiveLoop);
            m_receiveThread.IsBackground = true;
            m_receiveThread.Start();
        }

        /// <summary>
        /// Identify answers: sender to answer text.
        /// </summary>
        public ConcurrentDictionary<EndPoint, string> ResponseMap
        {
            get { return m_responseMap; }
        }

        /// <summary>
        /// Devices that answered the XPort query: device endpoint to MAC address.
        /// </summary>
        public ConcurrentDictionary<EndPoint, string> LantronixResponseMap
        {
            get { return m_lantronixResponseMap; }
        }

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Stops receiving and closes the socket.
        /// </summary>
        public void Dispose()
        {
            m_bDisposed = true;
            m_udpClient.Close();
        }

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Broadcasts the IDENTIFY? query to the device port.
        /// </summary>
        public void SendUDPBroadcast()
        {
            Send(Encoding.ASCII.GetBytes(m_sQueryIdentify), m_iPort);
        }

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Broadcasts the XPort query (0xF6000000, sent low byte first: 00 00 00 F6) to UDP 30718.
        /// bDecade says how the devices that answer are read out afterwards: with the DECADE TCP
        /// commands, or with a direct IDENTIFY? query.
        /// </summary>
        public void SendUDPBroadcastLantronix(bool bDecade)
        {
            m_bDecade = bDecade;
            Send(BitConverter.GetBytes(m_uiQueryXport), m_iXPortUdpPort);
        }

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Autosamplers answer the IDENTIFY? query on the filter's port.
        /// </summary>
        public void SendASBroadcastRequest(ScanFilter inFilter)
        {
            Send(Encoding.ASCII.GetBytes(m_sQueryIdentify), inFilter.m_IpPort);
        }

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Ovens answer the IDENTIFY? query on the filter's port.
        /// </summary>
        public void SendOvenBroadcastRequest(ScanFilter inFilter)
        {
            Send(Encoding.ASCII.GetBytes(m_sQueryIdentify), inFilter.m_IpPort);
        }

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Reads the identify text of a device that answered the XPort query into
        /// devInfo.m_strIdentify (left empty when the device does not answer).
        /// </summary>
        public void ReadLantronixDevInfo(ref DeviceInfo devInfo)
        {
            string strMAC = "";
            m_lantronixResponseMap.TryGetValue(new IPEndPoint(devInfo.m_IpAdress, devInfo.m_IpPort), out strMAC);
            if (m_bDecade)
            {
                ReadDecadeIdentify(devInfo, strMAC);
                return;
            }
            byte[] response = new byte[256];
            int responseLen = 0;
            LanLookUp.SendUdpCommand(devInfo.m_IpAdress, devInfo.m_IpPort, m_sQueryIdentify, ref response, ref responseLen);
            if (responseLen > 0)
            {
                string strAnswer = Encoding.ASCII.GetString(response, 0, responseLen);
                if (strAnswer.StartsWith("IDENTIFY:"))
                {
                    devInfo.m_strIdentify = strAnswer;
                }
            }
        }

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Stores an answer: a Torretia device's identify text in ResponseMap, a Lantronix
        /// device's MAC in LantronixResponseMap. A later answer of the same sender replaces the
        /// earlier one.
        /// </summary>
        public void UpdateResponseMap(EDeviceType deviceType, EndPoint endPoint, string strAnswer, EUpdateReason reason)
        {
            SyslogB.LOG("UpdateResponseMap: {0} {1} {2}: '{3}'", deviceType, reason, endPoint, strAnswer);
            if (EDeviceType.LantronixDevice == deviceType)
            {
                m_lantronixResponseMap[endPoint] = strAnswer;
            }
            else
            {
                m_responseMap[endPoint] = strAnswer;
            }
        }

        #region private methods
        private void Send(byte[] data, int port)
        {
            try
            {
                SyslogB.LOG("Broadcast from {0} to port {1}", m_localAddress, port);
                m_udpClient.Send(data, data.Length, new IPEndPoint(IPAddress.Broadcast, port));
            }
            catch (Exception e)
            {
                SyslogB.LOG("Broadcast failed: {0}", e.Message);
            }
        }

        private void ReceiveLoop()
        {
            DateTime startTime = DateTime.Now;
            while (!m_bDisposed && (DateTime.Now - startTime).TotalMilliseconds < m_iListenTime)
            {
                try
                {
                    IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                    byte[] data = m_udpClient.Receive(ref remote);
                    OnReceive(remote, data);
                }
                catch (SocketException)
                {
                    // receive timeout: look at the time and the dispose flag again
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
            }
            m_bDisposed = true;
            m_udpClient.Close();
        }

        private void OnReceive(IPEndPoint remote, byte[] data)
        {
            if (m_iXPortUdpPort == remote.Port)
            {
                SXPortFirmwareInfo info = new SXPortFirmwareInfo();
                if (info.ParseXPortAnswer(data))
                {
                    string strMAC = BitConverter.ToString(info.abtMAC);
                    UpdateResponseMap(EDeviceType.LantronixDevice, new IPEndPoint(remote.Address, m_iPort), strMAC, EUpdateReason.DeviceType);
                }
                return;
            }
            UpdateResponseMap(EDeviceType.TorretiaDevice, remote, Encoding.ASCII.GetString(data).TrimEnd('\0'), EUpdateReason.Identify);
        }

        /// <summary>
        /// One DECADE TCP session: 1215 opens it, 117A gives the serial number (bytes 22 to 29 of
        /// the reply, as ReadDecadeInfoRS232 reads it), 1177 the firmware version, 1216 closes it.
        /// The identify text is built in the format ParseIdentifyAnswer reads for the DECADE,
        /// with the MAC as seventh field.
        /// </summary>
        private void ReadDecadeIdentify(DeviceInfo devInfo, string strMAC)
        {
            TcpClient client = null;
            NetworkStream stream = LanLookUp.OpenTcpConnection(devInfo.m_IpAdress, devInfo.m_IpPort, ref client);
            try
            {
                if (null == stream)
                {
                    return;
                }
                stream.ReadTimeout = m_iTcpTimeout;
                byte[] response = new byte[1024];
                int responseLen = 0;
                LanLookUp.SendTcpCommand(stream, LanLookUp.StringToDecadeCmd("1215"), ref response, ref responseLen);
                if (1 != responseLen || LanLookUp.ACK != response[0])
                {
                    return;
                }
                LanLookUp.SendTcpCommand(stream, LanLookUp.StringToDecadeCmd("117A"), ref response, ref responseLen);
                if (responseLen < 30)
                {
                    return;
                }
                string strSerial = Encoding.ASCII.GetString(response, 22, 8).Trim('\0', ' ');

                int iVersion = 0;
                string strModification = "";
                LanLookUp.SendTcpCommand(stream, LanLookUp.StringToDecadeCmd("1177"), ref response, ref responseLen);
                if (responseLen > 1)
                {
                    byte[] frame = new byte[responseLen];
                    Buffer.BlockCopy(response, 0, frame, 0, responseLen);
                    byte SensorId = 0;
                    byte CmdType = 0;
                    string CmdId = "";
                    string Value = "";
                    string Units = "";
                    LanLookUp.DecodeDecadeResponse(ref frame, ref SensorId, ref CmdType, ref CmdId, ref Value, ref Units);
                    string[] strValues = Value.Trim('\0', ' ').Split('.');
                    if (strValues.Length >= 2)
                    {
                        Int32.TryParse(strValues[0], out iVersion);
                        strModification = strValues[1];
                    }
                }
                LanLookUp.SendTcpCommand(stream, LanLookUp.StringToDecadeCmd("1216"), ref response, ref responseLen);

                devInfo.m_strIdentify = String.Format("IDENTIFY:{0},{1},{2},{3},{4},{5},{6}", (int)InstCategory.UV,
                    "Cymetra", Torretia.Torrerix.Base.CmDeviceCommIds.sDecadeCommId, strSerial, iVersion, strModification, strMAC);
            }
            finally
            {
                LanLookUp.CloseTcpConnection(ref client);
            }
        }
        #endregion
    }
}

namespace Torretia.LanBrowseWindow
{
    ///----------------------------------------------------------------------------------
    /// <summary>
    /// Runs a scan for frmBrowse and hands every device found to its callback.
    /// </summary>
    public class DeviceScanner
    {
        // The progress bar's length: the two UDP waits of a scan, 2500 + 2500 ms.
        private const int m_iScanTimeout = 5000;

        private LanLookUp m_lookUp;

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Scans the filter's interface (LAN or RS232) and calls inCallback for each device
        /// that passes the filter.
        /// </summary>
        public void Scan(ScanFilter inFilter, DeviceFoundCallback inCallback)
        {
            DeviceList deviceList;
            if ((int)SerialInterface.LAN == inFilter.m_ComInterface)
            {
                m_lookUp = new LanLookUp();
                deviceList = m_lookUp.Scan(inFilter);
                m_lookUp.Dispose();
            }
            else
            {
                deviceList = LanLookUp.CntlBrowse(inFilter);
            }
            if (null == deviceList)
            {
                return;
            }
            foreach (DeviceInfo info in deviceList)
            {
                inCallback(info);
            }
        }

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Closes the sockets of a LAN scan.
        /// </summary>
        public void Dispose()
        {
            if (null != m_lookUp)
            {
                m_lookUp.Dispose();
            }
        }

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Length of a scan in ms.
        /// </summary>
        public static int GetScanTimeout()
        {
            return m_iScanTimeout;
        }
    }
}

/*
 * Runs a dialog that lists devices found by a DeviceScanner and hands the chosen one back through
 * caller-supplied callbacks. A scan fills m_deviceList while lvNetDev_AddDevice adds matching
 * rows, marshalled onto the UI thread, and FillListView then writes the final count to the status
 * bar. A timer advances the progress bar toward the scan timeout while the scan runs. Choosing a
 * row looks up the DeviceInfo at the same index in m_deviceList, so the list and the list view
 * must stay in the same order. The ScanFilter chosen in the constructor also decides whether a
 * fifth column is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using Torretia.Torrerix.Base;

namespace Torretia.LanBrowseWindow
{
	/// <summary>
	///  This dialog browses the ICC devices in its Net
	/// </summary>
	public partial class frmBrowse : Form
	{ 
		////////////////////////////////////////////////////////////////////////////////
		#region Private data

		protected DeviceList m_deviceList;
		/// <summary>
		/// Read by the constructor and by every row builder; its m_eAddOption decides whether a
		/// fifth sub-item is added to each row.
		/// </summary>
		protected ScanFilter m_deviceFilter;
		/// <summary>
		/// Called with null when Refresh is pressed or when the dialog closes with no row selected.
		/// </summary>
		protected GetDeviceCallback m_getDevicesCallback;
        /// <summary>
        /// Receives the DeviceInfo of the chosen row; it can set m_bSelError to keep the dialog
        /// open.
        /// </summary>
        protected GetDeviceConfigCallback m_getDeviceConfigCallback; 
        private Thread m_SearchThread;
        /// <summary>
        /// Created by RefreshDevices and disposed in frmBrowse_FormClosing.
        /// </summary>
        protected DeviceScanner m_scanner;

		#endregion


		////////////////////////////////////////////////////////////////////////////////
		#region Constructor

		public frmBrowse( ScanFilter inFilter,GetDeviceCallback inCallback, GetDeviceConfigCallback DeviceConfigCallback )
		{
			m_deviceFilter = inFilter;
			m_getDevicesCallback = inCallback;
            m_getDeviceConfigCallback = DeviceConfigCallback; 

            InitializeComponent();
			// An RS232 filter lists COM ports, so the first column gets a new header.
			if( (int)SerialInterface.RS232 == m_deviceFilter.m_ComInterface )
			{
				lvNetDev.Columns[0].Text = "COM Port";
			}
            // Both add options shrink the fixed columns and add a fifth column, matching the fifth
            // sub-item that the row builders add for the same option.
            if (ScanFilter.EAddOptions.UseForEmbedded == m_deviceFilter.m_eAddOption)
			{
				chDevice.Width = 120;
				chSoftVersion.Width = 70;
				chSerial.Width = 100;
				lvNetDev.Columns.Add( "Embedded in", 150 );
			}
			else if( ScanFilter.EAddOptions.AddInformation == m_deviceFilter.m_eAddOption )
			{
				chDevice.Width = 120;
				chSoftVersion.Width = 70;
				chSerial.Width = 100;
				lvNetDev.Columns.Add( "Add. Info", 150 );
			}
		}

		#endregion


		////////////////////////////////////////////////////////////////////////////////
		#region Public methods

		private void btnRefresh_Click( object sender, EventArgs e )
		{
            lvNetDev.Items.Clear();
		    stBar.Items[0].Text = "Scanning for devices";
            stBar.Items[0].Visible = true;
            // The list was just cleared, so this disables Select.
            EnableSelectButton(); 
            SearchDevices(); 
			m_getDevicesCallback( null );
		}

        /// <summary>
        /// start the timer that updates the progress bar 
        /// </summary>
        private void SearchDevices()
        {
            CmDebug.DebuggerLaunch();

            // Items[1] is the progress bar and Items[0] the status label, in the order the
            // designer adds them.
            ToolStripProgressBar progressBar = (ToolStripProgressBar)stBar.Items[1];
            progressBar.Value = 0;
            progressBar.Visible = true;
            progressTimer.Start(); 

        }

		protected delegate void FillListViewCallback();

		/// <summary>
		/// Finishes a scan with no arguments, using the m_deviceList that lvNetDev_AddDevice
		/// filled; when called off the UI thread it re-enters itself there through Invoke.
		/// </summary>
		protected void FillListView()
		{
			if ( this.lvNetDev.InvokeRequired ) 
			{
				FillListViewCallback d= new FillListViewCallback( FillListView );
				this.Invoke(d, new object[] { }  );
			} 
			else 
			{
                ToolStripProgressBar progressBar = (ToolStripProgressBar)stBar.Items[1];
                // Jumps the bar to full whatever the timer reached, so the end of the scan is
                // shown.
                progressBar.Value = progressBar.Maximum;

				if (null == m_deviceList || 0 == m_deviceList.Count)  // list of found components empty 
				{
					stBar.Items[0].Text = "0 device(s) found";
                    stBar.Refresh();
                    Thread.Sleep(500);            // so the users sees that we are done 
                    progressBar.Visible = false; 
					return;
				}
                EnableSelectButton(); 
				if( stBar.Items.Count > 0 )
					stBar.Items[0].Text = m_deviceList.Count.ToString() + " device(s) found";
				 
                progressBar.Visible = false;                
			}
		}

		/// <summary>
		/// Replaces m_deviceList with devList and rebuilds every row from it, in list order, so a
		/// row's Index equals its list position.
		/// </summary>
		public void FillListView( DeviceList devList )
		{
			m_deviceList = devList;
            ToolStripProgressBar progressBar = (ToolStripProgressBar)stBar.Items[1];
            progressBar.Value = progressBar.Maximum;

			// On a null or empty list the rows already shown are left in place and only the status
			// changes.
			if (null == m_deviceList || 0 == m_deviceList.Count) 
			{
				stBar.Items[0].Text = "0 device(s) found"; 
                stBar.Refresh();
                Thread.Sleep(500);            // so the users sees that we are done 
                progressBar.Visible = false; 
				return;
			}
			lvNetDev.Items.Clear();

			foreach( DeviceInfo info in m_deviceList )
			{
				String sIP = "";
				// LAN devices show "address" or "address:port"; RS232 devices show "COM" plus the
				// port number; any other interface leaves the cell empty.
				if ((int)SerialInterface.LAN == info.m_ComInterface )
				{
					sIP = info.m_IpAdress.ToString();
					if( info.m_bShowIpPort)
						sIP = String.Format( "{0}:{1}", info.m_IpAdress, info.m_IpPort );
				}
				else if( (int)SerialInterface.RS232 == info.m_ComInterface )
				{
					sIP = "COM" + info.m_ComPort.ToString();
				}

				ListViewItem item = new ListViewItem( sIP );
				item.SubItems.Add( info.m_strVisibleModel );
				item.SubItems.Add( info.m_strSerial );
                item.SubItems.Add(info.FullVersion); 

				if( ScanFilter.EAddOptions.UseForEmbedded == m_deviceFilter.m_eAddOption )
				{
					String strEmb="n/a";
					if( String.Empty != info.m_strSerialAsm )
					{
						// Only eAsm22L gets the first prefix; every other ASM type gets the
						// second.
						strEmb = ( (uint)eModelType.eAsm22L == info.m_uiAsmType )?"ASM2.2L: ":"ASM2.1L: ";
						strEmb += info.m_strSerialAsm;
					}
					item.SubItems.Add( strEmb );
				}
				else if( ScanFilter.EAddOptions.AddInformation == m_deviceFilter.m_eAddOption )
				{
					String strMac="n/a";
					if( String.Empty != info.m_strMAC )
					{
						strMac = info.m_strMAC;
					}
					item.SubItems.Add( strMac );
				}

				this.lvNetDev.Items.Add( item );
			}
            EnableSelectButton(); 
            if (stBar.Items.Count > 0)
                stBar.Items[0].Text = m_deviceList.Count.ToString() + " device(s) found";
                                
            progressBar.Visible = false;                     
		
        }

		/// <summary>
		/// With a selected row, the config callback gets that device and the dialog closes unless
		/// the callback set m_bSelError; with no selection, the devices callback gets null and the
		/// dialog closes.
		/// </summary>
		private void SelectDevice()
		{
			bool bClose = true;
			if( 0 < lvNetDev.SelectedItems.Count )
			{
                ListViewItem li = lvNetDev.SelectedItems[0];
				// Relies on row order matching m_deviceList order; sorting the list view would
				// pick the wrong device.
				DeviceInfo info = m_deviceList[ li.Index ];
				m_getDeviceConfigCallback( info );
				if( info.m_bSelError )
					bClose = false;
			}
			else
				m_getDevicesCallback( null );

			if( bClose )
				Close();
		}

		#endregion


		////////////////////////////////////////////////////////////////////////////////
		#region Protected methods

        /// <summary>
        /// Refresh the list (new scan)  
        /// </summary>
		protected virtual void RefreshDevices()
		{
			// The new list must exist before Scan starts, because lvNetDev_AddDevice adds each
			// found device to it.
			m_deviceList = new DeviceList();
            DeviceFoundCallback devFound = new DeviceFoundCallback(lvNetDev_AddDevice);
            m_scanner = new DeviceScanner();
			m_scanner.Scan( m_deviceFilter, devFound );

            // FillListView then completes the bar and sets the final count, and the timer is
            // stopped so it no longer advances the bar.
            FillListView();

            progressTimer.Stop();             
		}

		#endregion

        /// <summary>
        /// Closes the dialog. 
        /// </summary>
		private void btnClose_Click( object sender, EventArgs e )
		{		
			Close();
		}

		private void lvNetDev_DoubleClick( object sender, EventArgs e )
		{
			SelectDevice();
		}

		private void btnSelect_Click( object sender, EventArgs e )
		{
			SelectDevice();
		}

        private void lvNetDev_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
        }



        private void lvNetDev_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableSelectButton(); 
        }


        /// <summary>
        /// Disposes the scanner and aborts the search thread, if either exists, before the form
        /// goes away.
        /// </summary>
        private void frmBrowse_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (null != m_scanner)
                m_scanner.Dispose();

            if(m_SearchThread != null )
                m_SearchThread.Abort(); 
            
        }

        // called when the dialog is opened to start the timer that updates the progressbar 
        private void frmBrowse_Load(object sender, EventArgs e)
        {
            lvNetDev.Items.Clear();
            stBar.Items[0].Text = "Scanning for devices";
            stBar.Items[0].Visible = true;
            stBar.Items[1].Visible = true;
            ((ToolStripProgressBar)stBar.Items[1]).Maximum = DeviceScanner.GetScanTimeout(); 
            SearchDevices(); 

            //dont do any scan here - this just prevents all the other stuff from working ... 
		}

        // this function is passed to DeviceScanner.Scan() which calls it for every new device. Device is added immediatelly
        // not as advertised that all devices must first be found and then show up in dialog 
        // see also FillListView() 
        protected delegate void AddDeviceCallback(DeviceInfo info);
        /// <summary>
        /// Called by the scanner for each device found; Invoke runs it on the UI thread and blocks
        /// the calling thread until the row is added.
        /// </summary>
        protected void lvNetDev_AddDevice(DeviceInfo info)
        {
            String sIP;
            ListViewItem item ;  // the new item to add to the List view     
            if (this.lvNetDev.InvokeRequired)
            {
                AddDeviceCallback d = new AddDeviceCallback(lvNetDev_AddDevice);
                this.Invoke(d, new object[] { info });
            }
            else
            {
                // Appending to m_deviceList and then to the list view keeps both in the same order
                // for SelectDevice.
                m_deviceList.Add(info);

                // Unlike FillListView(DeviceList), this path always shows the IP address form,
                // whatever the interface.
                sIP = info.m_IpAdress.ToString();
                if (info.m_bShowIpPort)
                    sIP = String.Format("{0}:{1}", info.m_IpAdress, info.m_IpPort);

                item = new ListViewItem(sIP);
                // Falls back to m_strModel when the visible model name is empty.
                if (info.m_strVisibleModel.Length != 0)
                    item.SubItems.Add(info.m_strVisibleModel);
                else
                    item.SubItems.Add(info.m_strModel); 
                
                item.SubItems.Add(info.m_strSerial);
                item.SubItems.Add(info.FullVersion); 

                if (ScanFilter.EAddOptions.UseForEmbedded == m_deviceFilter.m_eAddOption)
                {
                    String strEmb = "n/a";
                    if (String.Empty != info.m_strSerialAsm)
                    {
                        strEmb = ((uint)eModelType.eAsm22L == info.m_uiAsmType) ? "ASM2.2L: " : "ASM2.1L: ";
                        strEmb += info.m_strSerialAsm;
                    }
                    item.SubItems.Add(strEmb);
                }
                else if (ScanFilter.EAddOptions.AddInformation == m_deviceFilter.m_eAddOption)
                {
                    String strMac = "n/a";
                    if (String.Empty != info.m_strMAC)
                    {
                        strMac = info.m_strMAC;
                    }
                    item.SubItems.Add(strMac);
                }

                this.lvNetDev.Items.Add(item);

                // set the # devs found  
                if (stBar.Items.Count > 0)
                    stBar.Items[0].Text = m_deviceList.Count.ToString() + " device(s) found";
            }
        }

        /// <summary>
        /// Adds Interval to the bar on each tick but skips any step that would pass Maximum; with
        /// Interval 500 and Maximum 2800 the value goes 500, 1000 … 2500 and then stays there.
        /// </summary>
        private void progressTimer_Tick(object sender, EventArgs e)
        {
            ToolStripProgressBar progressBar = (ToolStripProgressBar)stBar.Items[1];
            int val = progressBar.Value;
            val += progressTimer.Interval;
            if (val <= progressBar.Maximum)
                progressBar.Value = val;
        }

        private void EnableSelectButton()
        {
            // Select is usable only while a row is selected.
            btnSelect.Enabled = (0 < lvNetDev.SelectedItems.Count); 
        }

	}
}

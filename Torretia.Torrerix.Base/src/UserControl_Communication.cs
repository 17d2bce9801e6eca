/*
 * Lets the user choose a communication interface (TCP/IP or RS232) and edit its settings: IP
 * address, IP port, a use-S/N checkbox, COM port and baud rate. Selecting an interface in
 * cmbInterface swaps which controls are visible and relabels the shared label1 and label2. Each
 * editing control can hold an XmlNode in its Tag; the ...NodeEx setters store the node and load
 * its InnerText into the control, and the Get... methods read current values back. While the S/N
 * checkbox shows a placeholder or the LAN controls are hidden, the typed address is kept in
 * m_sIpAddress.
 */
using Torretia.Torrerix;
using System.ComponentModel;
using System.Xml;
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Torretia.Torrerix.Base
{
	public class UserControl_Communication : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Passed as the identifier in the browse request raised by btnBrowse_Click.
		/// </summary>
		private string m_sIdentifier = "";
		/// <summary>
		/// Holds the address whenever the text box is showing the S/N placeholder instead of it.
		/// </summary>
		private string m_sIpAddress = "";
		/// <summary>
		/// Read only by ShowLanControls, so a change takes effect the next time the LAN controls
		/// are shown.
		/// </summary>
		private bool m_bShowIPPort = true;
		/// <summary>
		/// Defaults to false, so the browse button stays hidden on RS232 unless
		/// ShowBrowseButtonForRS232(true) is called.
		/// </summary>
		private bool m_bShowBrowseButtonForRS232;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.GroupBox grbCommunication;
		private System.Windows.Forms.TextBox txtbIPAddress;
		private System.Windows.Forms.CheckBox chbUseSNasId;
		private System.Windows.Forms.TextBox txtbIPPort;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.ComboBox cmbCOMPort;
		private System.Windows.Forms.ComboBox cmbBaudRate;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cmbInterface;

		public delegate void UserRequest(object sender, EventArgs e);
		public event UserRequest OnUserRequest;

		public UserControl_Communication()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Replaces every item in the combo; an empty array leaves it empty.
		/// </summary>
		public void AddItems(ref System.Windows.Forms.ComboBox cmb, System.String[] sItems)
		{
			cmb.Items.Clear();

			for (int nItem = 0; nItem < sItems.Length; ++nItem)
				cmb.Items.Add(sItems[nItem]);
		}

		/// <summary>
		/// FindStringExact ignores case; when there is no match the first item is selected, e.g.
		/// "COM9" in a list of COM1 and COM4 selects COM1, so the combo must hold at least one
		/// item.
		/// </summary>
		public void SelectItem(ref System.Windows.Forms.ComboBox cmb, System.String sItem)
		{
			int iIndex = cmb.FindStringExact(sItem);
			if (iIndex < 0)
				iIndex = 0;

			cmb.SelectedIndex = iIndex;
		}

		public void AddInterfaces(System.String[] sInterfaces)
		{
			AddItems(ref this.cmbInterface, sInterfaces);
		}

		public void SelectInterface(System.String sInterface)
		{
			SelectItem(ref this.cmbInterface, sInterface);
		}

		public void AddComPorts(System.String[] sPorts)
		{
			AddItems(ref this.cmbCOMPort, sPorts);
		}

		/// <summary>
		/// Ports {1, 4} become "COM1" and "COM4", the same form SelectComPort(int) searches for.
		/// </summary>
		public void AddComPorts(int[] iPorts)
		{
			String[] sPorts = new string[iPorts.Length];
			int nPort = 0;
			foreach (int i in iPorts)
				sPorts[nPort++] = "COM" + i.ToString();

			AddComPorts(sPorts);
		}

		public void SelectComPort(System.String sPort)
		{
			SelectItem(ref this.cmbCOMPort, sPort);
		}

		public void SelectComPort(int iPort)
		{
			String sPort = "COM" + iPort.ToString();
			SelectComPort(sPort);
		}

		public void AddBaudRates(System.String[] sBRates)
		{
			AddItems(ref this.cmbBaudRate, sBRates);
		}

		public void AddBaudRates(int[] iBRates)
		{
			System.String[] sBRates = new System.String[iBRates.Length];
			for (int i = 0; i < iBRates.Length; i++)
				sBRates[i] = iBRates[i].ToString();

			AddBaudRates(sBRates);
		}

		public void SelectBaudRate(System.String sBaudRate)
		{
			SelectItem(ref this.cmbBaudRate, sBaudRate);
		}

		public void SelectBaudRate(int iBaudRate)
		{
			string sBaudRate = iBaudRate.ToString();
			SelectBaudRate(sBaudRate);
		}

		/// <summary>
		/// When shown, restores labels and puts back either the placeholder or the cached address;
		/// when hidden with the box unchecked, saves the typed address first.
		/// </summary>
		private void ShowLanControls(bool bShow)
		{
			if (bShow)
			{
				this.label1.Text = "IP Address: ";
				// The label is blanked when the port field is hidden, since label2 is shared with
				// the baud rate.
				this.label2.Text = m_bShowIPPort ? "IP Port: " : "";

				this.txtbIPAddress.Text = this.chbUseSNasId.Checked ? "Obtained using S/N" : m_sIpAddress;
				this.txtbIPAddress.Enabled = !this.chbUseSNasId.Checked;
			}
			else if (!this.chbUseSNasId.Checked)
			{
				// The typed address is kept so that it comes back with the LAN controls.
				m_sIpAddress = this.txtbIPAddress.Text;
			}

			this.txtbIPAddress.Visible = bShow;
			this.txtbIPPort.Visible = bShow && m_bShowIPPort;
			this.chbUseSNasId.Visible = bShow;
		}

		/// <summary>
		/// Labels are set only when showing, because ShowLanControls sets them for the TCP/IP case.
		/// </summary>
		private void ShowRS232Controls(bool bShow)
		{
			if (bShow)
			{
				this.label1.Text = "COM Port: ";
				this.label2.Text = "Baud Rate: ";
			}

			this.cmbCOMPort.Visible = bShow;
			this.cmbBaudRate.Visible = bShow;
		}

		/// <summary>
		/// Any string matching neither type, such as the designer's initial empty item, leaves the
		/// visible controls unchanged.
		/// </summary>
		private void OnInterfaceChanged(System.String sSelInterface)
		{
			if (CmConfigInfoBase.GetCommTypeString(eCommunicationType.eCommType_TCPIP) == sSelInterface)
			{
				ShowLanControls(true);
				ShowRS232Controls(false);
				this.btnBrowse.Visible = true;
			}
			else if (CmConfigInfoBase.GetCommTypeString(eCommunicationType.eCommType_RS232) == sSelInterface)
			{
				ShowLanControls(false);
				ShowRS232Controls(true);
				this.btnBrowse.Visible = m_bShowBrowseButtonForRS232;
			}
		}

		private void cmbInterface_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			System.String sSelInterface = this.cmbInterface.SelectedItem.ToString();
			OnInterfaceChanged(sSelInterface);
		}

		public void btnBrowse_Click(object sender, System.EventArgs e)
		{
			OnUserRequest(this, new UserRequestEventArgs(RequestType.eOnBrowse, Identifier));
		}

		/// <summary>
		/// Checking saves the typed address before the placeholder replaces it; unchecking restores
		/// it. Also runs when SetUseSNasId or SetUseSNasIdNodeEx changes Checked.
		/// </summary>
		private void chbUseSNasId_CheckedChanged(object sender, EventArgs e)
		{
			if(chbUseSNasId.Checked)
				m_sIpAddress = txtbIPAddress.Text;
			txtbIPAddress.Text = this.chbUseSNasId.Checked ? "Obtained using S/N" :m_sIpAddress;
			txtbIPAddress.Enabled = !this.chbUseSNasId.Checked;
		}

		/// <summary>
		/// Only typed characters are filtered, so Validate still parses the port and checks its
		/// range.
		/// </summary>
		private void txtbIPPort_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (!ParserMisc.Allowed4Integer(e.KeyChar))
				e.Handled = true;
		}

		/// <summary>
		/// Checks only TCP/IP settings; any other interface returns true. sError is overwritten as
		/// checks proceed, so only the last failure is shown, and the port is checked even when the
		/// S/N is used.
		/// </summary>
		public bool Validate(string sSerialNumber)
		{
			string sError = "";

			if (CmConfigInfoBase.GetCommTypeString(eCommunicationType.eCommType_TCPIP) == 
				GetCommunicationType())
			{
				if (this.chbUseSNasId.Checked && "" == sSerialNumber)
				{
					sError = "The Serial Number is invalid.\nThe Serial Number cannot be empty if the option\n\"Use S/N to identify the device\" is selected.";
				}
				else if (!this.chbUseSNasId.Checked)
				{
					if ("" == this.txtbIPAddress.Text)
					{
						sError = "The IP address is invalid.\nThe IP address cannot be empty.";
					}
					else
					{
						string[] fields = txtbIPAddress.Text.Split('.');
						if (fields.Length != 4)
						{
							sError = "Invalid IP address \"" + txtbIPAddress.Text + "\".";
						}
						else
						{
							for (int i = 0; i < fields.Length; ++i)
							{
								int val = -1;
								// NumberStyles.Integer accepts surrounding whitespace and a
								// leading sign, so " 7" passes; "300" fails the range check.
								bool ok = int.TryParse(fields[i], System.Globalization.NumberStyles.Integer, null, out val);
								if (!ok || val < 0 || val > 255)
								{
									sError = "Invalid IP address \"" + txtbIPAddress.Text + "\".";
								}
							}
						}
					}
				}

				if ("" == this.txtbIPPort.Text)
				{
					sError = "The IP port is invalid.\nThe IP port cannot be empty.";
				}
				else
				{
					int val = 0;
					// Accepts 1 to 65535, e.g. "70000" or "0" fails.
					if (!int.TryParse(this.txtbIPPort.Text, out val) || val < 1 || val > 65535)
					{
						sError = "The IP port is invalid.\nPlease enter a value from 1 to 65535.";
					}
				}
			}

			// finalize
			if ("" != sError)
			{
				// The user sees the message and the caller gets false.
				CmError.ShowError(sError);
				return false;
			}

			return true;
		}

		public System.String Identifier
		{
			get { return m_sIdentifier; }
			set { m_sIdentifier = value; }
		}

		public void SetCommunicationTypeNode(XmlNode Node)
		{
			this.cmbInterface.Tag = Node;
		}

		/// <summary>
		/// Unlike SetCommunicationTypeNode, also selects the node's text, which raises
		/// SelectedIndexChanged and updates the visible controls when the index changes.
		/// </summary>
		public void SetCommunicationTypeNodeEx(XmlNode Node)
		{
			this.cmbInterface.Tag = Node;
			SelectInterface(Node.InnerText);
		}

		public XmlNode GetCommunicationTypeNode()
		{
			return this.cmbInterface.Tag as XmlNode;
		}

		public String GetCommunicationType()
		{
			return this.cmbInterface.Text;
		}

		public void SetIPAddressNode(XmlNode Node)
		{
			this.txtbIPAddress.Tag = Node;
		}

		public void SetIPAddressNodeEx(XmlNode Node)
		{
			this.txtbIPAddress.Tag = Node;
			// Cached so the address survives while the placeholder is displayed.
			m_sIpAddress = Node.InnerText;
			this.txtbIPAddress.Text = this.chbUseSNasId.Checked ? "Obtained using S/N" : m_sIpAddress;
		}

		public void SetIPAddress(System.String sIPAddress)
		{
			m_sIpAddress = sIPAddress;
			this.txtbIPAddress.Text = this.chbUseSNasId.Checked ? "Obtained using S/N" : m_sIpAddress;
		}

		public XmlNode GetIPAddressNode()
		{
			return this.txtbIPAddress.Tag as XmlNode;
		}

		/// <summary>
		/// While checked, the box shows the placeholder, so the cached address is returned instead.
		/// </summary>
		public String GetIPAddress()
		{
			if (this.chbUseSNasId.Checked)
				return m_sIpAddress;
			
			return this.txtbIPAddress.Text;
		}

		public void SetIPPortNode(XmlNode Node)
		{
			this.txtbIPPort.Tag = Node;
		}

		public void SetIPPortNodeEx(XmlNode Node)
		{
			this.txtbIPPort.Tag = Node;
			this.txtbIPPort.Text = Node.InnerText;
		}

		public XmlNode GetIPPortNode()
		{
			return this.txtbIPPort.Tag as XmlNode;
		}

		public String GetIPPort()
		{
			int iIpPort;
			// Non-numeric or empty text yields "10001"; numeric text is returned as typed, without
			// the range check, e.g. "80" gives "80".
			if (!int.TryParse(this.txtbIPPort.Text, out iIpPort))
				return 10001.ToString();

			return this.txtbIPPort.Text;
		}

		public void SetIPPort(int IpPort)
		{
			this.txtbIPPort.Text = IpPort.ToString();
		}

		public void ShowIPPortFields(bool bShow)
		{
			m_bShowIPPort = bShow;
		}

		public void SetUseSNasIdNode(XmlNode Node)
		{
			this.chbUseSNasId.Tag = Node;
		}

		public void SetUseSNasIdNodeEx(XmlNode Node)
		{
			this.chbUseSNasId.Tag = Node;
			// Convert.ToBoolean accepts "True" or "False" in any case and throws FormatException
			// otherwise; changing Checked runs chbUseSNasId_CheckedChanged.
			this.chbUseSNasId.Checked = Convert.ToBoolean(Node.InnerText);
		}

		public XmlNode GetUseSNasIdNode()
		{
			return this.chbUseSNasId.Tag as XmlNode;
		}

		/// <summary>
		/// Returns "True" or "False", the form SetUseSNasIdNodeEx reads back.
		/// </summary>
		public String GetUseSNasId()
		{
			return this.chbUseSNasId.Checked.ToString();
		}

		public void SetUseSNasId(System.Boolean bUseSNasId)
		{
			this.chbUseSNasId.Checked = bUseSNasId;
		}

		public void SetCOMPortNode(XmlNode Node)
		{
			this.cmbCOMPort.Tag = Node;
		}

		public void SetCOMPortNodeEx(XmlNode Node)
		{
			this.cmbCOMPort.Tag = Node;
			// A name not in the list selects the first COM port.
			SelectComPort(Node.InnerText);
		}

		public XmlNode GetCOMPortNode()
		{
			return this.cmbCOMPort.Tag as XmlNode;
		}

		public String GetCOMPort()
		{
			return this.cmbCOMPort.Text;
		}

		public void SetBaudRateNode(XmlNode Node)
		{
			this.cmbBaudRate.Tag = Node;
		}

		public void SetBaudRateNodeEx(XmlNode Node)
		{
			this.cmbBaudRate.Tag = Node;
			SelectBaudRate(Node.InnerText);
		}

		public XmlNode GetBaudRateNode()
		{
			return this.cmbBaudRate.Tag as XmlNode;
		}

		public String GetBaudRate()
		{
			return this.cmbBaudRate.Text;
		}

		/// <summary>
		/// Read only in OnInterfaceChanged, so it applies at the next interface change.
		/// </summary>
		public void ShowBrowseButtonForRS232(bool bShow)
		{
			m_bShowBrowseButtonForRS232 = bShow;
		}

		public void EnableBrowseButton(bool bEnabled)
		{
			this.btnBrowse.Enabled = bEnabled;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// The address box and COM combo share one location, as do the port box and baud combo, and
		/// all start visible; the interface combo starts with one empty item that matches neither
		/// type, so no switching happens until a real interface is selected.
		/// </summary>
		private void InitializeComponent()
		{
			this.grbCommunication = new System.Windows.Forms.GroupBox();
			this.txtbIPAddress = new System.Windows.Forms.TextBox();
			this.chbUseSNasId = new System.Windows.Forms.CheckBox();
			this.txtbIPPort = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.label8 = new System.Windows.Forms.Label();
			this.cmbCOMPort = new System.Windows.Forms.ComboBox();
			this.cmbBaudRate = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cmbInterface = new System.Windows.Forms.ComboBox();
			this.grbCommunication.SuspendLayout();
			this.SuspendLayout();
			// 
			// grbCommunication
			// 
			this.grbCommunication.Controls.Add(this.txtbIPAddress);
			this.grbCommunication.Controls.Add(this.chbUseSNasId);
			this.grbCommunication.Controls.Add(this.txtbIPPort);
			this.grbCommunication.Controls.Add(this.label2);
			this.grbCommunication.Controls.Add(this.btnBrowse);
			this.grbCommunication.Controls.Add(this.label8);
			this.grbCommunication.Controls.Add(this.cmbCOMPort);
			this.grbCommunication.Controls.Add(this.cmbBaudRate);
			this.grbCommunication.Controls.Add(this.label1);
			this.grbCommunication.Controls.Add(this.cmbInterface);
			this.grbCommunication.Location = new System.Drawing.Point(3, 3);
			this.grbCommunication.Name = "grbCommunication";
			this.grbCommunication.Size = new System.Drawing.Size(304, 139);
			this.grbCommunication.TabIndex = 4;
			this.grbCommunication.TabStop = false;
			this.grbCommunication.Text = "Communication";
			// 
			// txtbIPAddress
			// 
			this.txtbIPAddress.Location = new System.Drawing.Point(78, 50);
			this.txtbIPAddress.Name = "txtbIPAddress";
			this.txtbIPAddress.Size = new System.Drawing.Size(190, 20);
			this.txtbIPAddress.TabIndex = 8;
			// 
			// chbUseSNasId
			// 
			this.chbUseSNasId.AutoSize = true;
			this.chbUseSNasId.Location = new System.Drawing.Point(78, 109);
			this.chbUseSNasId.Name = "chbUseSNasId";
			this.chbUseSNasId.Size = new System.Drawing.Size(169, 17);
			this.chbUseSNasId.TabIndex = 7;
			this.chbUseSNasId.Text = "&Use S/N to identify the device";
			this.chbUseSNasId.UseVisualStyleBackColor = true;
			this.chbUseSNasId.CheckedChanged += new System.EventHandler(this.chbUseSNasId_CheckedChanged);
			// 
			// txtbIPPort
			// 
			this.txtbIPPort.Location = new System.Drawing.Point(78, 78);
			this.txtbIPPort.Name = "txtbIPPort";
			this.txtbIPPort.Size = new System.Drawing.Size(190, 20);
			this.txtbIPPort.TabIndex = 6;
			this.txtbIPPort.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtbIPPort_KeyPress);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(6, 81);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(45, 13);
			this.label2.TabIndex = 5;
			this.label2.Text = "IP &Port: ";
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(274, 21);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(24, 23);
			this.btnBrowse.TabIndex = 2;
			this.btnBrowse.Text = "...";
			this.btnBrowse.UseVisualStyleBackColor = true;
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(6, 25);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(52, 13);
			this.label8.TabIndex = 0;
			this.label8.Text = "&Interface:";
			// 
			// cmbCOMPort
			// 
			this.cmbCOMPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbCOMPort.FormattingEnabled = true;
			this.cmbCOMPort.Items.AddRange(new object[] {
			"COM1"});
			this.cmbCOMPort.Location = new System.Drawing.Point(78, 50);
			this.cmbCOMPort.Name = "cmbCOMPort";
			this.cmbCOMPort.Size = new System.Drawing.Size(190, 21);
			this.cmbCOMPort.TabIndex = 1;
			// 
			// cmbBaudRate
			// 
			this.cmbBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbBaudRate.FormattingEnabled = true;
			this.cmbBaudRate.Items.AddRange(new object[] {
			"115200"});
			this.cmbBaudRate.Location = new System.Drawing.Point(78, 78);
			this.cmbBaudRate.Name = "cmbBaudRate";
			this.cmbBaudRate.Size = new System.Drawing.Size(190, 21);
			this.cmbBaudRate.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(6, 53);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(61, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "IP &Address:";
			// 
			// cmbInterface
			// 
			this.cmbInterface.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbInterface.FormattingEnabled = true;
			this.cmbInterface.Items.AddRange(new object[] {
			""});
			this.cmbInterface.Location = new System.Drawing.Point(78, 22);
			this.cmbInterface.Name = "cmbInterface";
			this.cmbInterface.Size = new System.Drawing.Size(190, 21);
			this.cmbInterface.TabIndex = 1;
			this.cmbInterface.SelectedIndexChanged += new System.EventHandler(this.cmbInterface_SelectedIndexChanged);
			// 
			// UserControl_Communication
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.grbCommunication);
			this.Name = "UserControl_Communication";
			this.Size = new System.Drawing.Size(315, 148);
			this.grbCommunication.ResumeLayout(false);
			this.grbCommunication.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}

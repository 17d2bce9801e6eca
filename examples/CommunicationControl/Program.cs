/*
 * Builds the form around an in-memory XML document and binds each field of the communication
 * control to one Parameter node in it. The constructor loads the document first, then fills the
 * control's choices and finds the nodes through Param. Apply moves values in one direction only:
 * it writes the validated field values into the nodes the control returns, then reads the whole
 * document back through CmConfigInfoBase. Report shows every result in the text box and on the
 * console. Main can start a timer-driven demo before the message loop runs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Torretia.Torrerix.Base;

namespace CommunicationControl
{
    /// <summary>
    /// A form with the communication settings control, bound to the communication nodes of a
    /// driver configuration. "Apply" writes the fields into the nodes and shows what the nodes
    /// hold, read back through CmConfigInfoBase. With "--demo N" the form switches from LAN to
    /// RS232 by itself, prints the nodes after each step and closes N seconds after the last.
    /// </summary>
    public class Program : Form
    {
        /// <summary>
        /// LAN is the starting interface. Element names and name attributes must match the paths
        /// passed to Param, or that parameter gets no node.
        /// </summary>
        private const string csConfiguration =
            "<Configuration><Driver><Communication>" +
            "<CommunicationType name=\"CommunicationType\"><Parameter name=\"Interface\">LAN</Parameter></CommunicationType>" +
            "<RS232Communication name=\"RS232Communication\"><Parameter name=\"Port\">COM1</Parameter>" +
            "<Parameter name=\"Baud Rate\">9600</Parameter></RS232Communication>" +
            "<LANCommunication name=\"LANCommunication\"><Parameter name=\"IP Address\">127.0.0.1</Parameter>" +
            "<Parameter name=\"IP Port\">10001</Parameter><Parameter name=\"Use SN as Id\">False</Parameter></LANCommunication>" +
            "</Communication></Driver></Configuration>";

        private readonly XmlDocument m_Doc = new XmlDocument();
        private readonly UserControl_Communication m_Control = new UserControl_Communication();
        private readonly TextBox m_Nodes = new TextBox();

        private XmlNode Param(string sPath, string sName)
        {
            // Builds an XPath such as
            // /Configuration/Driver/Communication/RS232Communication[@name="RS232Communication"]/Parameter[@name="Port"],
            // which selects the node holding COM1. SelectSingleNode returns null when nothing
            // matches.
            return m_Doc.SelectSingleNode("/Configuration/Driver/Communication/" + sPath + "/Parameter[@name=\"" + sName + "\"]");
        }

        public Program()
        {
            Text = "Communication settings";
            ClientSize = new Size(420, 340);
            // The document must be loaded before the Param calls below, because they query it.
            m_Doc.LoadXml(csConfiguration);

            m_Control.Location = new Point(5, 5);
            m_Control.Identifier = "Detector 1";
            // The interface strings come from GetCommTypeString, which is also what the demo
            // passes to SelectInterface. This keeps the list entries and the selection in step.
            m_Control.AddInterfaces(new string[] {
                CmConfigInfoBase.GetCommTypeString(eCommunicationType.eCommType_TCPIP),
                CmConfigInfoBase.GetCommTypeString(eCommunicationType.eCommType_RS232) });
            m_Control.AddComPorts(new int[] { 1, 2, 3, 4 });
            m_Control.AddBaudRates(new int[] { 9600, 19200, 57600, 115200 });
            m_Control.ShowBrowseButtonForRS232(true);
            // Each field gets its node here. Apply later writes into the nodes that the control's
            // Get…Node methods return.
            m_Control.SetUseSNasIdNodeEx(Param("LANCommunication[@name=\"LANCommunication\"]", "Use SN as Id"));
            m_Control.SetIPAddressNodeEx(Param("LANCommunication[@name=\"LANCommunication\"]", "IP Address"));
            m_Control.SetIPPortNodeEx(Param("LANCommunication[@name=\"LANCommunication\"]", "IP Port"));
            m_Control.SetCOMPortNodeEx(Param("RS232Communication[@name=\"RS232Communication\"]", "Port"));
            m_Control.SetBaudRateNodeEx(Param("RS232Communication[@name=\"RS232Communication\"]", "Baud Rate"));
            m_Control.SetCommunicationTypeNodeEx(Param("CommunicationType[@name=\"CommunicationType\"]", "Interface"));
            m_Control.OnUserRequest += delegate(object sender, EventArgs e)
            {
                // The handler's signature takes EventArgs, so the cast throws InvalidCastException
                // if anything other than UserRequestEventArgs is passed.
                UserRequestEventArgs args = (UserRequestEventArgs)e;
                Report("Browse requested (" + args.Request + ") by " + args.Identifier);
            };
            Controls.Add(m_Control);

            Button btnApply = new Button();
            btnApply.Text = "Apply";
            btnApply.Location = new Point(8, 158);
            btnApply.Click += delegate { Apply(); };
            Controls.Add(btnApply);

            m_Nodes.Multiline = true;
            m_Nodes.ReadOnly = true;
            m_Nodes.Location = new Point(8, 188);
            m_Nodes.Size = new Size(314, 145);
            Controls.Add(m_Nodes);
        }

        /// <summary>
        /// Validates the fields and writes them into their nodes, then shows the nodes.
        /// </summary>
        private void Apply()
        {
            // When validation fails, nothing is written and the nodes keep their previous values.
            if (!m_Control.Validate("1761001"))
            {
                return;
            }
            m_Control.GetCommunicationTypeNode().InnerText = m_Control.GetCommunicationType();
            m_Control.GetIPAddressNode().InnerText = m_Control.GetIPAddress();
            m_Control.GetIPPortNode().InnerText = m_Control.GetIPPort();
            m_Control.GetUseSNasIdNode().InnerText = m_Control.GetUseSNasId();
            m_Control.GetCOMPortNode().InnerText = m_Control.GetCOMPort();
            m_Control.GetBaudRateNode().InnerText = m_Control.GetBaudRate();

            CmConfigInfoBase Config = new CmConfigInfoBase();
            // The read-back happens after all six writes, so it shows the values as stored in the
            // document rather than as shown in the fields.
            Config.ReadConfigurationFromXml(m_Doc.DocumentElement, "");
            string sReport = "";
            CmConfigInfoBase.GetConfigurationReport(m_Doc.DocumentElement, "", ref sReport);
            // Only the part of the report from the communication type line onward is kept. The
            // read-back values follow it on one line.
            Report("Nodes hold:\r\n" + sReport.Substring(sReport.IndexOf("\tCommunication Type")) +
                 String.Format("Read back: interface {0}, port COM{1}, {2} baud, {3}:{4}",
                               Config.m_uiInterface, Config.m_uiPort, Config.m_uiBaudRate, Config.m_strIpAddr, Config.m_uiIpPort));
        }

        private void Report(string sText)
        {
            m_Nodes.Text = sText;
            // The text box needs \r\n to break lines. The console copy drops the \r, so its lines
            // end in \n only.
            Console.WriteLine(sText.Replace("\r", ""));
        }

        /// <summary>
        /// The demo: LAN as loaded, then RS232 with COM3 at 115200 baud.
        /// </summary>
        private void RunDemo(int iCloseAfterSec)
        {
            // The timer first ticks after 1 s. Tick 0 applies LAN, tick 1 switches to RS232 with
            // COM3 at 115200 baud and applies, and tick 2 closes the form. Example: with "--demo
            // 5", the switch happens at 2 s and the close at 7 s.
            int iStep = 0;
            Timer Steps = new Timer();
            Steps.Interval = 1000;
            Steps.Tick += delegate
            {
                switch (iStep++)
                {
                    case 0:
                        Apply();
                        break;
                    case 1:
                        m_Control.SelectInterface(CmConfigInfoBase.GetCommTypeString(eCommunicationType.eCommType_RS232));
                        m_Control.SelectComPort(3);
                        m_Control.SelectBaudRate(115200);
                        Apply();
                        // A count of 0 or less still waits 1 s before closing.
                        Steps.Interval = Math.Max(1, iCloseAfterSec) * 1000;
                        break;
                    default:
                        // The timer is stopped before Close so that no further tick runs.
                        Steps.Stop();
                        Close();
                        break;
                }
            };
            Steps.Start();
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Program frm = new Program();
            if (args.Length > 0 && args[0] == "--demo")
            {
                // Without a count, the form closes 2 s after the last step. int.Parse throws on a
                // count that is not a whole number. The timer is started here, but its ticks only
                // run once Application.Run starts the message loop.
                frm.RunDemo(args.Length > 1 ? int.Parse(args[1]) : 2);
            }
            Application.Run(frm);
        }
    }
}

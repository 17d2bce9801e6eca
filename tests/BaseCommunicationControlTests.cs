// Test of part 001's communication settings control: interface switch, fields written back into
// their nodes, validation and the Browse request.
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Torretia.Torrerix.Base;
using Xunit;

namespace Torretia.Tests
{
    public class BaseCommunicationControlTests
    {
        /// <summary>
        /// Builds a Parameter element with the name attribute and text, appends it under the root
        /// so the later XPath reads by name find it, and returns it for a Set...NodeEx call to
        /// hold.
        /// </summary>
        static XmlNode Node(XmlDocument Doc, string sName, string sText)
        {
            XmlElement e = Doc.CreateElement("Parameter");
            e.SetAttribute("name", sName);
            e.InnerText = sText;
            Doc.DocumentElement.AppendChild(e);
            return e;
        }

        // Validate shows its error in a modal box; close it so the call returns.
        static bool ValidateClosingError(UserControl_Communication c, Form owner, ref int iBoxes)
        {
            int iClosed = 0;
            // This is the Windows Forms timer, whose ticks run on the UI thread; the modal box's
            // own message loop dispatches them, so the handler can close the box while Validate is
            // still blocked inside it.
            Timer t = new Timer();
            t.Interval = 200;
            t.Tick += delegate
            {
                // Every open form other than the host is taken as an error box; ToArray copies the
                // list first because closing a form changes Application.OpenForms mid-loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != owner).ToArray())
                {
                    f.Close();
                    iClosed++;
                }
            };
            t.Start();
            bool bValid = c.Validate("");
            t.Stop();
            // The count is added to the caller's total so the test can check how many boxes
            // appeared over several calls.
            iBoxes += iClosed;
            return bValid;
        }

        [Fact]
        public void Control_SwitchesInterface_WritesNodes_ValidatesAndRequestsBrowse()
        {
            XmlDocument Doc = new XmlDocument();
            Doc.LoadXml("<Communication/>");
            string sLan = CmConfigInfoBase.GetCommTypeString(eCommunicationType.eCommType_TCPIP);
            string sSerial = CmConfigInfoBase.GetCommTypeString(eCommunicationType.eCommType_RS232);

            using (Form form = new Form())
            {
                UserControl_Communication c = new UserControl_Communication();
                form.Controls.Add(c);
                c.Identifier = "Det1";
                c.AddInterfaces(new[] { sLan, sSerial });
                c.AddComPorts(new[] { 1, 2, 3 });
                c.AddBaudRates(new[] { 9600, 115200 });
                c.SetUseSNasIdNodeEx(Node(Doc, "Use SN as Id", "False"));
                c.SetIPAddressNodeEx(Node(Doc, "IP Address", "127.0.0.1"));
                c.SetIPPortNodeEx(Node(Doc, "IP Port", "10001"));
                c.SetCOMPortNodeEx(Node(Doc, "Port", "COM2"));
                c.SetBaudRateNodeEx(Node(Doc, "Baud Rate", "9600"));
                c.SetCommunicationTypeNodeEx(Node(Doc, "Interface", sLan));
                // A child control reports Visible as true only while its parent form is shown, so
                // Show must come before the visibility checks.
                form.Show();
                Func<string, bool> Shown = name => c.Controls.Find(name, true)[0].Visible;

                Assert.True(Shown("txtbIPAddress"));
                Assert.False(Shown("cmbCOMPort"));
                int iBoxes = 0;
                Assert.True(ValidateClosingError(c, form, ref iBoxes));
                c.SetIPAddress("127.0.0.300");
                Assert.False(ValidateClosingError(c, form, ref iBoxes));
                Assert.Equal(1, iBoxes);
                c.Controls.Find("txtbIPAddress", true)[0].Text = "10.0.0.5";

                c.SelectInterface(sSerial);
                c.SelectComPort(3);
                c.SelectBaudRate(115200);
                Assert.False(Shown("txtbIPAddress"));
                Assert.True(Shown("cmbCOMPort"));
                // Each getter's text is written into the node the control returns, and the XPath
                // reads that follow confirm those are the same elements appended to Doc;
                // SelectComPort(3) comes back as COM3.
                c.GetCommunicationTypeNode().InnerText = c.GetCommunicationType();
                c.GetCOMPortNode().InnerText = c.GetCOMPort();
                c.GetBaudRateNode().InnerText = c.GetBaudRate();
                Assert.Equal(sSerial, Doc.SelectSingleNode("//Parameter[@name='Interface']").InnerText);
                Assert.Equal("COM3", Doc.SelectSingleNode("//Parameter[@name='Port']").InnerText);
                Assert.Equal("115200", Doc.SelectSingleNode("//Parameter[@name='Baud Rate']").InnerText);
                // Back on LAN, the address typed before the switch is still returned, so the
                // hidden text box keeps its content.
                c.SelectInterface(sLan);
                Assert.Equal("10.0.0.5", c.GetIPAddress());

                UserRequestEventArgs Request = null;
                c.OnUserRequest += (s, e) => Request = (UserRequestEventArgs)e;
                // The click handler is called directly, without a real click; the raised args
                // carry the eOnBrowse request and the Identifier set above.
                c.btnBrowse_Click(c, EventArgs.Empty);
                Assert.Equal(RequestType.eOnBrowse, Request.Request);
                Assert.Equal("Det1", Request.Identifier);
            }
        }
    }
}

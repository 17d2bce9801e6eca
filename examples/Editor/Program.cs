using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Dionex.Chromeleon.DDK;
using Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Dionex.Chromeleon.DDK.V2.Symbols.Client;
using Dionex.Chromeleon.Symbols;
using Torretia.Decade_Driver;
using Torretia.Decade_Driver.EditorPlugIn;

namespace Editor
{
    /// <summary>
    /// The host's part for the driver's method editor pages: the driver is created in demo mode
    /// with the DDK stand-in, its device symbol goes to the editor plug-in, and the plug-in's pages
    /// are shown on a form. On closing, the pages are validated and the steps they wrote into the
    /// method are printed. With "--demo N" the example edits a few fields as a user would, one a
    /// second, and closes N seconds after the last.
    /// </summary>
    public static class Program
    {
        private static Control Find(EditorPage page, string sName)
        {
            return page.Control.Controls.Find(sName, true)[0];
        }

        /// <summary>
        /// The edits of the demo: E cell of the first cell, oven temperature and acquisition of the
        /// first cell on the detector page (the last page), then the last cell in extended pulse mode.
        /// </summary>
        private static void RunDemo(MethodEditor editor, int iCloseAfterSec)
        {
            int iStep = 0;
            int iDetectorPage = editor.Pages.Count - 1;
            Timer steps = new Timer();
            steps.Interval = 1000;
            steps.Tick += delegate
            {
                switch (iStep++)
                {
                    case 0:
                        Find(editor.Pages[0], "TxtBoxECell").Text = "0.40";
                        break;
                    case 1:
                        editor.Select(iDetectorPage);
                        Find(editor.Pages[iDetectorPage], "txtBTemp").Text = "40";
                        ((DataGridView)Find(editor.Pages[iDetectorPage], "m_2DChannelGrid")).Rows[0].Cells[1].Value = true;
                        break;
                    case 2:
                        editor.Select(iDetectorPage - 1);
                        ((ComboBox)Find(editor.Pages[iDetectorPage - 1], "CmbBoxCellMode")).SelectedIndex = 1;
                        ((CheckBox)Find(editor.Pages[iDetectorPage - 1], "ChkBExtPulseMode")).Checked = true;
                        steps.Interval = Math.Max(1, iCloseAfterSec) * 1000;
                        break;
                    default:
                        steps.Stop();
                        editor.Form.Close();
                        break;
                }
            };
            steps.Start();
        }

        [STAThread]
        public static void Main(string[] args)
        {
            // The host finds the driver class by its DriverID, and edits its default configuration
            // for demo mode.
            Type driverType = null;
            foreach (Type type in typeof(Decade_Driver).Assembly.GetTypes())
            {
                if (type.GetCustomAttributes(typeof(DriverIDAttribute), false).Length > 0)
                {
                    driverType = type;
                }
            }
            Decade_Driver driver = (Decade_Driver)Activator.CreateInstance(driverType);
            XmlDocument config = new XmlDocument();
            config.LoadXml(driver.Configuration);
            config.SelectSingleNode("/Configuration/Driver/Device/Parameter[@name='Demo Mode']").InnerText = "True";
            driver.Configuration = config.OuterXml;
            Ddk ddk = new Ddk();
            driver.InitPorts(ddk);
            driver.Init(ddk);

            Symbol device = null;
            foreach (Symbol symbol in ddk.Symbols)
            {
                if (symbol is Device && !(symbol is Channel))
                {
                    device = symbol;
                }
            }

            Application.EnableVisualStyles();
            MethodEditor editor = new MethodEditor(new DecadeEditorPlugIn(), ClientSymbol.From(device), EditMode.Constant);
            List<string> pages = new List<string>();
            foreach (EditorPage page in editor.Pages)
            {
                pages.Add(page.Control.Text);
            }
            Console.WriteLine("Device symbol '{0}', pages: {1}", device.Name, string.Join(", ", pages.ToArray()));

            editor.Form.FormClosing += delegate
            {
                IList<string> failures = editor.Save();
                Console.WriteLine("Validation: {0}", (failures.Count == 0) ? "passed" : string.Join("; ", new List<string>(failures).ToArray()));
                Console.WriteLine("Method steps written by the pages:");
                foreach (string line in editor.Method.Describe())
                {
                    Console.WriteLine("  " + line);
                }
            };
            if (args.Length > 0 && args[0] == "--demo")
            {
                RunDemo(editor, args.Length > 1 ? int.Parse(args[1]) : 2);
            }
            Application.Run(editor.Form);
        }
    }
}

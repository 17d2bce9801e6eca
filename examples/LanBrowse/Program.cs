// Example: the browse dialog (frmBrowse) as a host program uses it. Refresh asks the host for the
// devices (GetDeviceCallback with null): the host scans through the text protocol the detector
// driver's OnSendReceive hands on (LanLookUp.ProcessBrowse) and fills the list (FillListView).
// Select hands the chosen device to the config callback, which reads its additional
// configuration the same way and prints it.
// --demo clicks Refresh itself, selects the first device found 2 seconds later and clicks Select.
// With arguments "mode,rest" it prints what ProcessBrowse answers to each, one line each, and ends.
// Scans broadcast: run it only through stubs/LanDevice/netns-run.sh.
using System;
using System.Threading;
using System.Windows.Forms;
using Torretia.LanBrowseWindow;

namespace LanBrowse
{
    public static class Program
    {
        private static frmBrowse m_form;
        private static ScanFilter m_filter;
        private static bool m_bDemo;

        [STAThread]
        public static int Main(string[] args)
        {
            m_bDemo = 1 == args.Length && "--demo" == args[0];
            if (args.Length > 0 && !m_bDemo)
            {
                foreach (string request in args)
                {
                    string output;
                    LanLookUp.ProcessBrowse(request, out output);
                    Console.WriteLine(output);
                }
                return 0;
            }
            // what the detector driver's host asks for: a DECADE detector on the LAN
            m_filter = new ScanFilter();
            m_filter.m_ComInterface = (int)SerialInterface.LAN;
            m_filter.m_instCategory = (int)InstCategory.UV;
            m_filter.m_strModel = "DECADE";
            m_filter.m_eAddOption = ScanFilter.EAddOptions.AddInformation;
            m_form = new frmBrowse(m_filter, OnGetDevices, OnDeviceSelected);
            if (m_bDemo)
            {
                m_form.Shown += (s, e) => ((Button)m_form.Controls["btnRefresh"]).PerformClick();
            }
            Application.Run(m_form);
            return 0;
        }

        private static void OnGetDevices(DeviceInfo info)
        {
            Thread scan = new Thread(() =>
            {
                string output;
                LanLookUp.ProcessBrowse((int)BrowseMode.ScanFilter + "," + m_filter.ToString(), out output);
                DeviceList devices = new DeviceList();
                foreach (string device in output.Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    DeviceInfo found = new DeviceInfo();
                    if (found.Parse(device))
                    {
                        devices.Add(found);
                    }
                }
                Console.WriteLine("found {0} device(s)", devices.Count);
                m_form.Invoke((Action)(() =>
                {
                    m_form.FillListView(devices);
                    if (m_bDemo)
                    {
                        System.Windows.Forms.Timer select = new System.Windows.Forms.Timer { Interval = 2000 };
                        select.Tick += (s, e) => { select.Stop(); DemoSelect(); };
                        select.Start();
                    }
                }));
            });
            scan.IsBackground = true;
            scan.Start();
        }

        private static void DemoSelect()
        {
            ListView list = (ListView)m_form.Controls["lvNetDev"];
            if (0 == list.Items.Count)
            {
                m_form.Close();
                return;
            }
            list.Items[0].Selected = true;
            ((Button)m_form.Controls["btnSelect"]).PerformClick();
        }

        private static void OnDeviceSelected(DeviceInfo info)
        {
            string output;
            LanLookUp.ProcessBrowse((int)BrowseMode.DeviceInfo + "," + info.ToString(), out output);
            Console.WriteLine("selected: " + output);
        }
    }
}

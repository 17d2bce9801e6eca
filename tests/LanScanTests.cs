// The jobs of part 003 on the LAN, as the driver hands them on (LanLookUp.ProcessBrowse): every
// scan runs through stubs/LanDevice/netns-run.sh, in network namespaces made for the run, with the
// LAN device stand-in in the other one. Needs root (ip netns).
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Torretia.LanBrowseWindow;
using Xunit;

namespace Torretia.Tests
{
    /// <summary>
    /// Runs the namespace script once and keeps its output; as an IClassFixture it is built a
    /// single time and shared by every test in LanScanTests.
    /// </summary>
    public class LanNamespaceRun
    {
        public const string Address = "10.77.0.2";     // the stand-in's side of the script's veth pair
        public readonly string[] Answers;
        public readonly string Log;

        /// <summary>
        /// Starts bash on netns-run.sh with the device command before "--" and the browse command
        /// with its requests after it, then collects stdout and stderr.
        /// </summary>
        public LanNamespaceRun()
        {
            DeviceInfo chosen = new DeviceInfo { m_ComInterface = 3, m_IpAdress = IPAddress.Parse(Address), m_IpPort = 10001, m_strModel = "DECADE" };
            // The tests read Answers[i] as the reply line to the i-th entry here, so reordering
            // these shifts every index used below.
            string[] requests =
            {
                "0,2,3,10001,1,9600,DECADE,,False,0",        // what the detector's host asks for
                "0,2,3,10001,1,9600,DECADE,Other,False,0",   // the same, for another manufacturer
                "1," + chosen.ToString(),                    // device info of the chosen device
                "0,2,3,10001",                               // a filter that does not parse
            };
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            ProcessStartInfo start = new ProcessStartInfo("bash")
            {
                Arguments = string.Format("\"{0}\" mono \"{1}\" serial=10004711 mac=00-20-4A-0A-0B-0C dettype=6 cells=3 range=7 -- mono \"{2}\" \"{3}\"",
                    Path.Combine(dir, "netns-run.sh"), Path.Combine(dir, "LanDevice.exe"), Path.Combine(dir, "LanBrowse.exe"), string.Join("\" \"", requests)),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process run = Process.Start(start))
            {
                string stderr = "";
                // stderr is drained on an event thread while stdout is read directly, so neither
                // pipe can fill up and stall the child.
                run.ErrorDataReceived += (s, e) => { if (e.Data != null) stderr += e.Data + "\n"; };
                run.BeginErrorReadLine();
                string stdout = run.StandardOutput.ReadToEnd();
                run.WaitForExit(60000);
                // Log combines both streams and serves as the failure message in the asserts.
                Log = stdout + stderr;
                // Splitting on '\n' keeps empty lines, so a request that finds nothing still takes
                // its own index.
                Answers = stdout.Split(new[] { '\n' });
            }
        }
    }

    public class LanScanTests : IClassFixture<LanNamespaceRun>
    {
        private readonly LanNamespaceRun m_run;

        public LanScanTests(LanNamespaceRun run)
        {
            m_run = run;
            // Runs before each test, so indexes 0 to 3 exist, with the log shown if the run
            // produced too little.
            Assert.True(run.Answers.Length >= 4, run.Log);
        }

        [Fact]
        public void Scan_FindsTheStandIn_AndDropsItUnderAnotherManufacturer()
        {
            // Devices in one reply are tab-separated; RemoveEmptyEntries discards empty fields, so
            // this expects exactly one device.
            string[] found = m_run.Answers[0].Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.True(1 == found.Length, m_run.Log);
            DeviceInfo device = new DeviceInfo();
            Assert.True(device.Parse(found[0]));
            Assert.Equal(LanNamespaceRun.Address, device.m_IpAdress.ToString());
            Assert.Equal(10001, device.m_IpPort);
            Assert.Equal("DECADE", device.m_strModel);
            Assert.Equal("10004711", device.m_strSerial);
            Assert.Equal("00-20-4A-0A-0B-0C", device.m_strMAC);
            Assert.Equal(2, device.m_btCategory);

            // The filter naming another manufacturer must yield an empty line.
            Assert.Equal("", m_run.Answers[1]);
        }

        [Fact]
        public void DeviceInfo_ReadsTypeAndConfigurationOverTcp()
        {
            DeviceInfo device = new DeviceInfo();
            // The model gains " LITE" and the configuration "3,7" matches the cells=3 range=7
            // arguments given to the device.
            Assert.True(device.Parse(m_run.Answers[2]), m_run.Log);
            Assert.Equal("DECADE LITE", device.m_strModel);
            Assert.Equal("DECADE LITE", device.m_strVisibleModel);
            Assert.Equal("3,7", device.m_strAddConfigInfo);
        }

        [Fact]
        public void Scan_WithAFilterThatDoesNotParse_GivesTheErrorText()
        {
            // The malformed filter must produce this exact text on its own line.
            Assert.Equal("Error: parse of the scan filter failed.", m_run.Answers[3]);
        }
    }
}

// Tests of the installation-qualification program (004). Each run starts CmCymetraIQ.exe under Mono
// as users run it, on a made-up install in a temp folder: the registry (MONO_REGISTRY_PATH), the
// install folder with IQ.chk and the files it lists, and a SystemRoot with an assembly cache.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Torretia.Tests
{
    /// <summary>A made-up host install; Run starts the IQ program on it and returns IQ.html.</summary>
    public sealed class IqInstall : IDisposable
    {
        // The time the entries record for their files.
        public static readonly DateTime Time = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public readonly string Root = Path.Combine(Path.GetTempPath(), "iq-" + Guid.NewGuid().ToString("N"));
        readonly List<string> m_Entries = new List<string>();

        public IqInstall()
        {
            // The program reads "bin\Chromeleon.exe" and "Bin\DDK\..." under the install folder.
            Directory.CreateDirectory(Path.Combine(Root, "host", "bin"));
            File.WriteAllText(Path.Combine(Root, "host", "bin", "Chromeleon.exe"), "");
            foreach (string sView in new[] { "software/wow6432node", "software" })
            {
                string sKey = Path.Combine(Root, "registry", "LocalMachine", sView, "dionex/chromeleon/7");
                Directory.CreateDirectory(sKey);
                File.WriteAllText(Path.Combine(sKey, "values.xml"),
                    "<values><value name=\"InstDir\" type=\"string\">" + Root + "/host/</value></values>");
            }
            Directory.CreateDirectory(Path.Combine(Root, "host", "Bin", "DDK", "V1"));
            Directory.CreateDirectory(Path.Combine(Root, "Windows", "assembly"));
        }

        public void AddFile(string sName, string sContent, DateTime dt)
        {
            string sPath = Path.Combine(Root, "host", "Bin", "DDK", "V1", sName);
            File.WriteAllText(sPath, sContent);
            File.SetLastWriteTimeUtc(sPath, dt);
        }

        // "##" stands for the install's Bin\DDK folder.
        public void AddEntry(string sName, int iCrc, DateTime dt, int iSize, string sVersion = "")
        {
            m_Entries.Add($@"##\V1\{sName};False;True;{iCrc};{dt.ToFileTimeUtc()};{iSize};{sVersion};");
        }

        // An assembly cache folder "GAC_MSIL\<name>\<version>__<key token>\<name>.dll".
        public void AddAssembly(string sName, string sVersionFolder)
        {
            string sDir = Path.Combine(Root, "Windows", "assembly", "GAC_MSIL", sName, sVersionFolder);
            Directory.CreateDirectory(sDir);
            File.WriteAllText(Path.Combine(sDir, sName + ".dll"), "");
        }

        public void AddAssemblyEntry(string sName, string sVersion)
        {
            m_Entries.Add($"{sName};True;True;0;0;0;{sVersion};");
        }

        public string Run()
        {
            // IQ.chk: every UTF-16 byte of each line XORed with 8.
            string sChkDir = Path.Combine(Root, "host", "Bin", "DDK", "V1", "Drivers", "Cymetra", "ECD");
            Directory.CreateDirectory(sChkDir);
            File.WriteAllLines(Path.Combine(sChkDir, "IQ.chk"), m_Entries.Select(l => new string(l.Select(c => (char)(c ^ 0x0808)).ToArray())));
            ProcessStartInfo psi = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName,
                "\"" + new Uri(typeof(CmCymetraIQ.IQFileProperties).Assembly.CodeBase).LocalPath + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Root, "registry");
            psi.EnvironmentVariables["SystemRoot"] = Path.Combine(Root, "Windows");
            psi.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(Root, "data");
            psi.EnvironmentVariables["PATH"] = Root; // no browser opens the report
            string sOut;
            using (Process p = Process.Start(psi))
            {
                sOut = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
            }
            string sReport = Path.Combine(Root, "data", "Cymetra", "Chromeleon", "IQ.html");
            Assert.True(File.Exists(sReport), psi.FileName + " " + psi.Arguments + ": " + sOut);
            return File.ReadAllText(sReport);
        }

        // The six cells (file, path, version, size, date, status) of the row for sFile.
        public static string[] Row(string sHtml, string sFile)
        {
            return sHtml.Split('\n')
                .Select(l => Regex.Matches(l, "<TD[^>]*>(.*?)</TD>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray())
                .Single(c => c.Length == 6 && c[0] == sFile);
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }

    public class IqJobTests
    {
        [Fact]
        public void Main_WritesReportRowsThatFollowFromTheInstall()
        {
            using (IqInstall inst = new IqInstall())
            {
                // "123456789" has the CRC-16/ARC check value 0xBB3D = 47933.
                inst.AddFile("same.txt", "123456789", IqInstall.Time);
                inst.AddEntry("same.txt", 47933, IqInstall.Time, 9);
                inst.AddFile("changed.txt", "123456780", IqInstall.Time);
                inst.AddEntry("changed.txt", 47933, IqInstall.Time, 9);
                inst.AddEntry("gone.txt", 47933, IqInstall.Time, 9);
                inst.AddAssembly("Torretia.Decade_Driver", "1.2.3.4__0123456789abcdef");
                inst.AddAssemblyEntry("Torretia.Decade_Driver", "1.2.3.4");

                string sHtml = inst.Run();

                string sDir = inst.Root + @"/host/Bin\DDK\V1";
                string sDate = IqInstall.Time.ToShortDateString() + ", " + IqInstall.Time.ToShortTimeString();
                Assert.Equal(new[] { "same.txt", sDir, "", "9", sDate, "Passed" }, IqInstall.Row(sHtml, "same.txt"));
                Assert.Equal(new[] { "changed.txt", sDir, "", "9", sDate, "bad checksum" }, IqInstall.Row(sHtml, "changed.txt"));
                Assert.Equal(new[] { "gone.txt", sDir, "n/a", "n/a", "n/a", "missing" }, IqInstall.Row(sHtml, "gone.txt"));
                Assert.Equal(new[] { "Torretia.Decade_Driver", "Global Assembly Cache", "1.2.3.4", "", "", "Passed" },
                    IqInstall.Row(sHtml, "Torretia.Decade_Driver"));
                Assert.Contains("<H2 CLASS=\"failed\">\nInstallation Qualification Test: Failed\n", sHtml.Replace("\r", ""));
                Assert.DoesNotContain("Test: Passed", sHtml);
            }
        }
    }

    /// <summary>The rules the rows rest on, read from one report with one entry per case.</summary>
    public class IqRulesTests : IClassFixture<IqRulesTests.Report>
    {
        public sealed class Report : IDisposable
        {
            readonly IqInstall m_Install = new IqInstall();
            public readonly string Html;

            public Report()
            {
                DateTime t = IqInstall.Time;
                // The CRC starts at 0, so a leading zero byte keeps 47933: the checksum passes, the size fails.
                m_Install.AddFile("zero-lead.txt", "\0" + "123456789", t);
                m_Install.AddEntry("zero-lead.txt", 47933, t, 9);
                // The version is compared before the checksum.
                m_Install.AddFile("version.txt", "123456789", t);
                m_Install.AddEntry("version.txt", 1, t, 9, "1.0");
                // A whole hour off (time zone) passes; 9 s off (90000000 ticks) does not.
                m_Install.AddFile("hour.txt", "123456789", t);
                m_Install.AddEntry("hour.txt", 47933, t.AddHours(1), 9);
                m_Install.AddFile("seconds.txt", "123456789", t);
                m_Install.AddEntry("seconds.txt", 47933, t.AddSeconds(9), 9);
                // Assemblies: the version comes from the cache folder name; checksum, time and size are not read.
                m_Install.AddAssembly("Asm.Other", "2.0.0.0__0123456789abcdef");
                m_Install.AddAssemblyEntry("Asm.Other", "1.0.0.0");
                m_Install.AddAssemblyEntry("Asm.Absent", "1.0.0.0");
                Html = m_Install.Run();
            }

            public void Dispose()
            {
                m_Install.Dispose();
            }
        }

        readonly Report m_Report;

        public IqRulesTests(Report report)
        {
            m_Report = report;
        }

        [Theory]
        [InlineData("zero-lead.txt", "", "10", "bad size")]
        [InlineData("version.txt", "", "9", "bad version")]
        [InlineData("hour.txt", "", "9", "Passed")]
        [InlineData("seconds.txt", "", "9", "bad creation time")]
        [InlineData("Asm.Other", "2.0.0.0", "", "bad version")]
        [InlineData("Asm.Absent", "n/a", "", "missing")]
        public void Row_FollowsTheEntryRules(string sFile, string sVersion, string sSize, string sStatus)
        {
            string[] cells = IqInstall.Row(m_Report.Html, sFile);
            Assert.Equal(new[] { sVersion, sSize, sStatus }, new[] { cells[2], cells[3], cells[5] });
        }
    }
}

/*
 * Builds an installation-qualification HTML report by comparing files on disk and assemblies in
 * the global assembly cache against a reference list kept in IQ.chk, and has a second mode that
 * generates that IQ.chk from an IQ.list description. Main makes sure the report folder exists and
 * calls ProcessIQListFile in analysis mode. That mode reads IQ.chk through GetIQChkData, measures
 * each entry with GetFileProperties or GetAssemblyFileVersion, and judges it with GetIQLineResult.
 * IQHTMLCreator appends the report's lines in document order to a MemWriter, and the finished
 * lines are saved to IQ.html and opened. Every path is built from the install directory that
 * GetCmInstallPath reads from the registry, through the 32-bit registry view on 64-bit systems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Management;
using CmCymetraIQ;

namespace CmCymetraIQ
{
    /// <summary>
    /// Runs one WMI query on Win32_OperatingSystem at construction and caches five strings; the
    /// accessors only return them. GetCmInstallPath and WriteIQInfoHeader each construct their own
    /// instance, so each call runs the query again.
    /// </summary>
    public class OSProperties
    {
        string m_sOSArchitecture;
        string m_sOSName;
        string m_sOSVersion;
        string m_sSerialNumber;
        string m_sOSBuild;

        public OSProperties()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_OperatingSystem");
            // First() takes the first operating-system instance the query yields and throws if
            // there is none.
            ManagementObject oRet = searcher.Get().Cast<ManagementObject>().First();

            m_sOSArchitecture = (string)oRet["OSArchitecture"];
            m_sOSName = ((string)oRet["Caption"]).Trim();     // get OS name/edition
            m_sOSVersion = (string)oRet["Version"];           // get OS version number
            m_sSerialNumber = (string)oRet["SerialNumber"];   // get OS serial number
            m_sOSBuild = (string)oRet["BuildNumber"];         // get OS build number
        }

        /// <summary>
        /// Relies on the OSArchitecture text: "64-bit" contains "64-" and gives true, while
        /// "32-bit" gives false. The result decides whether registry reads go through Wow6432Node.
        /// </summary>
        public Boolean Is64Bit()
        {
 	         return m_sOSArchitecture.Contains ("64-");
        }

        public string OSArchitecture()
        {
            return m_sOSArchitecture;
        }

        public string OSName()
        {
            return m_sOSName;
        }

        public string OSVersion()
        {
            return m_sOSVersion;
        }

        public string SerialNumber()
        {
            return m_sSerialNumber;
        }

        public string OSBuild()
        {
            return m_sOSBuild;
        }
    }

    /// <summary>
    /// In-memory line buffer used both for report HTML and for IQ.chk lines. After every WriteLine,
    /// m_IQHTMLLines has exactly m_IQHTMLLinesCount elements. It stays null until the first write,
    /// so code that reads its Length before any write gets a NullReferenceException.
    /// </summary>
    public class MemWriter
    {
        public int m_IQHTMLLinesCount;
        public string[] m_IQHTMLLines;

        public MemWriter()
        {
            m_IQHTMLLinesCount = 0;
            m_IQHTMLLines = null;
        }

        public void WriteLine (string sLine)
        {
            // Each call reallocates the array to the new count and copies all earlier lines. For
            // example, the third call copies two lines into a new three-element array and stores
            // the new line in the last slot.
            m_IQHTMLLinesCount++;
            if  (m_IQHTMLLines == null) 
            {
                m_IQHTMLLines = new string[m_IQHTMLLinesCount];
            }
            else 
            {
                m_IQHTMLLines = (string [])ArrayMgm.ResizeArray (m_IQHTMLLines, m_IQHTMLLinesCount);
            }
            m_IQHTMLLines [m_IQHTMLLinesCount - 1] = sLine;
        }
    }

    /// <summary>
    /// Appends report HTML to m_writer and writes nothing to disk itself. The calls must follow
    /// document order: WriteIQHeader, WriteIQInfoHeader, WriteIQResult, WriteIQFilesHeader, one
    /// WriteIQFileLine per entry, WriteIQFooter, then SetResultFailed when needed.
    /// </summary>
    public class IQHTMLCreator
    {
        public MemWriter m_writer;

        public IQHTMLCreator()
        {
            m_writer = new MemWriter();
        }

       public void WriteIQHeader()
       {
            string sHTML = "";

            // The DOCTYPE declaration is split across this line and the next; together they form
            // one declaration.
            sHTML = string.Format("<!DOCTYPE html PUBLIC \"-//W3C//DTD HTML 4.01//EN\"");
            m_writer.WriteLine (sHTML);
            sHTML = string.Format("\"http://www.w3.org/TR/html4/strict.dtd\">");
            m_writer.WriteLine (sHTML);
            m_writer.WriteLine ("<HTML>");
            m_writer.WriteLine ("<HEAD>");
            sHTML = string.Format("<meta http-equiv=\"Content-type\" content=\"text/html;charset=UTF-8\">");
            m_writer.WriteLine (sHTML);
            m_writer.WriteLine ("<TITLE>");
            m_writer.WriteLine ("Installation Qualification Report");
            m_writer.WriteLine ("</TITLE>");
            // Defines the passed and failed classes that WriteIQResult, SetResultFailed and
            // WriteIQFileLine use for green and red text.
            sHTML = string.Format("<STYLE type=\"text/css\">");
            m_writer.WriteLine (sHTML);
            m_writer.WriteLine ("BODY {font-family: Arial, Helvetica, Verdana, sans-serif;}");
            m_writer.WriteLine (".passed {color: green;}");
            m_writer.WriteLine (".failed {color: red;}");
            m_writer.WriteLine (".nobr {white-space: nowrap;}");
            m_writer.WriteLine (".tableStyle {font-size:10pt;}"); 
            m_writer.WriteLine (".textStyle {font-size:10pt;}");
            m_writer.WriteLine ("</STYLE>");
            m_writer.WriteLine ("</HEAD>");
            m_writer.WriteLine("<BODY>");
            m_writer.WriteLine ("<H2>");
            m_writer.WriteLine ("Cymetra Device Drivers for Chromeleon 7");
            m_writer.WriteLine ("</H2>");
            m_writer.WriteLine ("<H2>");
            m_writer.WriteLine ("Installation Qualification Report");
            m_writer.WriteLine ("</H2>");

        }

        public void WriteIQInfoHeader()
        {
            // Writes a two-column table with the run date, the application's file version, the
            // driver package version, the current user and the operating system.
            OSProperties curOSProperties = new OSProperties();
            string sOSArchitecture = curOSProperties.OSArchitecture();
            string sOSName = curOSProperties.OSName();
            string sOSVersion = curOSProperties.OSVersion();
            string sOSBuild = curOSProperties.OSBuild();
            string sHTML = "";

            DateTime theDate = DateTime.Now;
            System.Version osVersion = System.Environment.OSVersion.Version;
            string sOSServicePack = System.Environment.OSVersion.ServicePack; 
            string sUserName = System.Security.Principal.WindowsIdentity.GetCurrent().Name;

            string sCmInstallPath = Program.GetCmInstallPath();
            // The install path is concatenated without a separator, so the registry value is
            // expected to end with a backslash.
            string sChromeleonWFCAPP = sCmInstallPath + "bin\\Chromeleon.exe";

            System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(sChromeleonWFCAPP);
            string sProductVersionString = fvi.FileVersion;

            // The driver package version is DisplayVersion under the uninstall key for this fixed
            // product GUID, read through Wow6432Node on 64-bit systems. If the key or value is
            // absent, Registry.GetValue returns null and string.Format renders an empty cell.
            string sGUID = "{5E2CBCC7-302B-436A-89C3-667D71C5A220}";
            string sRegistrySubkey;
            if (curOSProperties.Is64Bit())
                sRegistrySubkey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + sGUID;
            else
                sRegistrySubkey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + sGUID;

            string sCymetraProduct = (string)Registry.GetValue(sRegistrySubkey, "DisplayVersion", null);

            m_writer.WriteLine ("<P>");
               
            m_writer.WriteLine("<TABLE BORDER=\"1\" CELLPADDING=\"1\" CELLSPACING=\"0\" CLASS=\"tableStyle\">");

            // Uses the current culture's short date and time formats of local time.
            sHTML = string.Format("<TR><TH ALIGN=LEFT CLASS=\"nobr\">Date</TH><TD CLASS=\"nobr\">{0}, {1}</TD></TR>", theDate.ToShortDateString(), theDate.ToShortTimeString());
            m_writer.WriteLine(sHTML);

            sHTML = string.Format("<TR><TH ALIGN=LEFT CLASS=\"nobr\">Version of application</TH><TD CLASS=\"nobr\">Chromeleon version {0}</TD></TR>", sProductVersionString); 
            m_writer.WriteLine(sHTML);

            sHTML = string.Format("<TR><TH ALIGN=LEFT CLASS=\"nobr\">Version of Cymetra drivers</TH><TD CLASS=\"nobr\">{0}</TD></TR>", sCymetraProduct);
            m_writer.WriteLine(sHTML);

            sHTML = string.Format("<TR><TH ALIGN=LEFT CLASS=\"nobr\">User name</TH><TD CLASS=\"nobr\">{0}</TD></TR>", sUserName);
            m_writer.WriteLine (sHTML);

            // Combines the WMI values with the service-pack text from Environment.OSVersion, which
            // can be empty.
            sHTML = string.Format("<TR><TH ALIGN=LEFT CLASS=\"nobr\">Operating system</TH><TD CLASS=\"nobr\">{0} {1} Version {2} {3} (Build {4})</TD></TR>", sOSName, sOSArchitecture, sOSVersion, sOSServicePack, sOSBuild);
            m_writer.WriteLine (sHTML);

            m_writer.WriteLine("</TABLE>");

        }

        /// <summary>
        /// Writes the heading tag and its text on separate lines. SetResultFailed depends on this
        /// layout because it rewrites the line just before the text. ProcessIQListFile always
        /// passes false here and patches the heading later, since the outcome is known only after
        /// every row is written.
        /// </summary>
        public void WriteIQResult(Boolean bFailed)
        {
            string sHTML = "";
            m_writer.WriteLine("<P>");
            m_writer.WriteLine("<BR>");
            if (bFailed)
            {
                sHTML = string.Format("<H2 CLASS=\"failed\">");
                m_writer.WriteLine (sHTML);
                m_writer.WriteLine ("Installation Qualification Test: Failed");
            }
            else
            {
                sHTML = string.Format("<H2 CLASS=\"passed\">");
                m_writer.WriteLine (sHTML);
                m_writer.WriteLine ("Installation Qualification Test: Passed");
            }
            m_writer.WriteLine ("</H2>");
        }

        public void SetResultFailed()
        {
            // Scans from the top for the first line containing the passed text. It replaces that
            // line with the failed text and the line before it with the failed heading tag, then
            // stops. If no line matches, nothing changes, so a second call has no further effect.
            int i = 0;
            string sLine = "";
            for (i = 0; i < m_writer.m_IQHTMLLines.Length; i++)
            {
                sLine = m_writer.m_IQHTMLLines[i];
                if (sLine.Contains("Installation Qualification Test: Passed"))
                {
                    sLine = "Installation Qualification Test: Failed";
                    m_writer.m_IQHTMLLines[i] = sLine;
                    if (i > 1)
                    {
                        sLine = m_writer.m_IQHTMLLines[i - 1];
                        sLine = string.Format("<H2 CLASS=\"failed\">");  
                        m_writer.m_IQHTMLLines[i - 1] = sLine;
                    }
                    break;
                }              
            }   
        }


        public void WriteIQFilesHeader()
        {
            // Opens the file table that WriteIQFooter closes with its leading </TABLE>; every
            // WriteIQFileLine row goes between the two.
            m_writer.WriteLine ("<H4>");
            m_writer.WriteLine ("Files");
            m_writer.WriteLine ("</H4>");

            m_writer.WriteLine ("<TABLE BORDER=\"1\" CELLPADDING=\"1\" CELLSPACING=\"0\" WIDTH=\"100%\" CLASS=\"tableStyle\">");

            m_writer.WriteLine ("<TR>");
            m_writer.WriteLine ("<TH>File</TH><TH>Path</TH><TH>Version</TH><TH>Size</TH><TH>File date</TH><TH>Status</TH>");
            m_writer.WriteLine  ("</TR>");

        }

        public void WriteIQFileLine(IQFileProperties IQFileProp)
        {
            // Writes one row of six cells matching the header: name, directory, version, size,
            // date and status.
            string sHTML = "";
            string sFileDate = "";
 
            // Assemblies get an empty date cell. For files, m_dt holds the UTC last-write time
            // from GetFileProperties and is printed without conversion to local time.
            sFileDate = "";
            if (IQFileProp.m_bAssembly == false)
                sFileDate = string.Format("{0}, {1}", IQFileProp.m_dt.ToShortDateString(), IQFileProp.m_dt.ToShortTimeString());

            m_writer.WriteLine("<TR>");
            // In both branches an assembly's path cell reads Global Assembly Cache and its size
            // cell is empty.
            if (IQFileProp.m_bResult == true)
            {
                sHTML = string.Format("<TD CLASS=\"nobr\">{0}</TD><TD>{1}</TD><TD CLASS=\"nobr\">{2}</TD><TD ALIGN=RIGHT CLASS=\"nobr\">{3}</TD><TD CLASS=\"nobr\">{4}</TD><TD CLASS=\"passed\">Passed</TD>", 
                    IQFileProp.GetFileName(),
                    IQFileProp.m_bAssembly ? "Global Assembly Cache" : IQFileProp.GetDir(),  
                    IQFileProp.m_sVersion, 
                    IQFileProp.m_bAssembly ? "" : IQFileProp.m_ulLength.ToString(),
                    sFileDate);
            }
            else
            {
                string sFailureMsg = string.Format ("<TD CLASS=\"failed\">{0}</TD>", IQFileProp.m_FailureMsg);
                // Only the exact message "missing" turns version, size and date into n/a. Other
                // failures, such as bad version, still show the measured values next to the red
                // message. For a missing assembly the size stays empty, because the assembly test
                // runs before the missing test.
                Boolean bMissing = ("missing" == IQFileProp.m_FailureMsg) ? true : false;
                sHTML = string.Format("<TD CLASS=\"nobr\">{0}</TD><TD>{1}</TD><TD CLASS=\"nobr\">{2}</TD><TD ALIGN=RIGHT CLASS=\"nobr\">{3}</TD><TD CLASS=\"nobr\">{4}</TD>{5}", IQFileProp.GetFileName(),
                    IQFileProp.m_bAssembly ? "Global Assembly Cache" : IQFileProp.GetDir(),                
                    bMissing ? "n/a" : IQFileProp.m_sVersion, 
                    IQFileProp.m_bAssembly ? "" : bMissing ? "n/a" : IQFileProp.m_ulLength.ToString(),
                    bMissing ? "n/a" : sFileDate, sFailureMsg);
            }
            m_writer.WriteLine (sHTML);
            m_writer.WriteLine("</TR>");          
        }

        public void WriteIQFooter()
        {
            // Closes the file table, adds blank Checked by and Signature lines for manual
            // sign-off, and ends the document.
            string sHTML = "";  
            m_writer.WriteLine ("</TABLE>");
            m_writer.WriteLine("<P>");
            m_writer.WriteLine ("<BR>");
            sHTML = string.Format("<P CLASS=\"textStyle\">");
            m_writer.WriteLine (sHTML);
            m_writer.WriteLine("<BR>");
            sHTML = string.Format("<SPAN CLASS=\"nobr\">");
            m_writer.WriteLine (sHTML);
            m_writer.WriteLine ("&nbsp;&nbsp;Checked by :&nbsp;&nbsp;........................&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</SPAN>");
            sHTML = string.Format("<SPAN CLASS=\"nobr\">");
            m_writer.WriteLine (sHTML);
            m_writer.WriteLine ("&nbsp;&nbsp;Signature :&nbsp;&nbsp;........................</SPAN>");
            m_writer.WriteLine ("</P>");

            m_writer.WriteLine("</BODY>");
            m_writer.WriteLine("</HTML>");

        }
    }


    class Program
    {
        /// <summary>
        /// Switches the XOR-with-8 byte transform on for both reading and writing IQ.chk. Writer
        /// and reader must use the same setting, or the text read back differs from what was
        /// written.
        /// </summary>
        public static bool m_bEnableEnCoding = true;
        /// <summary>
        /// Selects what ProcessIQListFile does: write a new IQ.chk from IQ.list, or check the
        /// installation against IQ.chk and write the report.
        /// </summary>
        public enum eMode
        {
            eCreateChkFile = 0,
            eAnalyseInstallation = 1
        };

        public string m_sCmInstallPath;

        /// <summary>
        /// Same logic as ArrayMgm.ResizeArray; GetIQChkData uses this copy. Growing from 3 to 5
        /// copies three elements and leaves two nulls, and resizing to 0 copies nothing.
        /// </summary>
        public static System.Array ResizeArray(System.Array oldArray, int newSize)
        {
         int oldSize = oldArray.Length;
         System.Type elementType = oldArray.GetType().GetElementType();
         System.Array newArray = System.Array.CreateInstance(elementType,newSize);
         int preserveLength = System.Math.Min(oldSize,newSize);
         if (preserveLength > 0)
             System.Array.Copy (oldArray,newArray,preserveLength);
         return newArray;
        }

        /// <summary>
        /// One step of a reflected CRC-16 with polynomial 0xA001, feeding the eight low bits of c
        /// least-significant bit first. Each round compares the low bits of crc and c; if they
        /// differ, crc is shifted right and XORed with the polynomial, otherwise it is only
        /// shifted. Example: crc 0 with c 0x01 passes through 0xA001, 0xF001, 0xD801, 0xCC01,
        /// 0xC601, 0xC301 and 0xC181, ending at 0xC0C1.
        /// </summary>
        static ushort UpdateCrc16(ushort crc, ushort c)
        {
            ushort cPoly = 0xa001;

            for (int i = 0; i < 8; ++i)
            {
                if (((crc ^ c) & 1) != 0)
                    crc = (ushort)((crc >> 1) ^ cPoly);
                else
                    crc >>= 1;
                c >>= 1;
            }
            return crc;
        }

        static ushort CalcBufferCrc16(byte[] btBuffer)
        {
            // Starts from 0 and folds in every byte in order, with no final XOR. An empty buffer
            // gives 0. The one-byte buffer {0x01} gives 0xC0C1, which GetIQLineResult compares
            // with IQ.chk as the decimal text 49345.
            ushort crc16 = 0;
            for (long lPos = 0; lPos < btBuffer.Length; ++lPos)
                crc16 = UpdateCrc16(crc16, btBuffer[lPos]);
            return (crc16);
        }

        static bool IsDll(string sFilePath)
        {
            // Decides which files get a version read. It returns true when ".dll", ".exe" or
            // ".ocx" appears anywhere in the path, case-sensitively, and not only as the
            // extension.
            if (sFilePath.Contains(".dll") || sFilePath.Contains(".exe") || sFilePath.Contains(".ocx"))
                return (true);
            else
                return (false);
        }

        /// <summary>
        /// Returns the InstDir registry value, read through Wow6432Node on 64-bit systems, or null
        /// if the key or value is absent. Callers append relative parts such as Bin\\DDK directly,
        /// so the value must end with a backslash.
        /// </summary>
        static public string GetCmInstallPath()
        {
            OSProperties curOSProperties = new OSProperties();
            string sCmInstallPath = "";
            if (curOSProperties.Is64Bit())
                sCmInstallPath = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Dionex\\Chromeleon\\7", "InstDir", null);
            else
                sCmInstallPath = (string)Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Dionex\\Chromeleon\\7", "InstDir", null);
            return (sCmInstallPath);
        }

        static Boolean GetAssemblyFileVersion(string [] AssemblyFiles, string sCymetraAssembly, ref string sAssemblyFileVersion)
        {
            foreach (string curPath in AssemblyFiles)
            {
                int iStart;
                int iStop;
                if (curPath.Contains(sCymetraAssembly))
                {
                    iStart = curPath.IndexOf(sCymetraAssembly) + sCymetraAssembly.Length + 1;
                    iStop = curPath.IndexOf("__",iStart);
                    sAssemblyFileVersion = curPath.Substring(iStart,iStop - iStart);
                    return (true);
                }
            }
            return (false);
        }

        /// <summary>
        /// Collects the measured values that IQ.chk entries are compared with: existence, UTC
        /// last-write time, length, the CRC-16 of the whole content read into memory, and the file
        /// version for .dll, .exe and .ocx paths. When the file is absent, only m_bExists is set
        /// and the other fields keep whatever the constructor gave them.
        /// </summary>
        static IQFileProperties GetFileProperties(string sLine, string sCurFilePath)
        {
            IQFileProperties IQFileProp = new IQFileProperties(sCurFilePath);

            if (File.Exists(sCurFilePath) == false)
            {
                IQFileProp.m_bExists = false;
                return (IQFileProp);
            }
            IQFileProp.m_bExists = true;
            DateTime dt = File.GetLastWriteTimeUtc(sCurFilePath);
            IQFileProp.m_dt = dt;

            File.GetAttributes(sCurFilePath);

            FileInfo fileInfo = new FileInfo(sCurFilePath);
            IQFileProp.m_ulLength = (ulong)fileInfo.Length;

            byte[] bytes = File.ReadAllBytes(sCurFilePath);
            UInt16 wCRC = Program.CalcBufferCrc16(bytes);   
            IQFileProp.m_wCRC = wCRC;

            if (IsDll(sCurFilePath))
            {
                System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(sCurFilePath);
                IQFileProp.m_sVersion = fvi.FileVersion;
                IQFileProp.m_sVersion = IQFileProp.m_sVersion.Replace(",",".");
            }
            return (IQFileProp); 
        }

        /// <summary>
        /// Returns the lines of IQ.chk from the driver folder under the install directory, with the
        /// byte transform undone. If the file is not found it shows a message box and returns null;
        /// other I/O exceptions propagate to the caller.
        /// </summary>
        static string [] GetIQChkData()
        {
            string[] sIQChkData = null;
            string sCmInstallPath = GetCmInstallPath();

            string fileChk = sCmInstallPath + "Bin\\DDK\\V1\\Drivers\\Cymetra\\ECD\\IQ.chk";

            StreamReader txtData = null;
            int iLineCnt = 0;
            string sLine = "";

            try
            {
                txtData = File.OpenText(fileChk);
            }
            catch (FileNotFoundException e)
            {
                MessageBox.Show(e.Message);
                return (sIQChkData);
            }
          
            // The array grows by one element per line through ResizeArray, so its length always
            // equals the number of lines read. An empty file returns null, the same as a missing
            // one, and ProcessIQListFile then returns false.
            while (true)
            {
                sLine = txtData.ReadLine();
                if (sLine == null)
                    break;
                iLineCnt++;

                if (sIQChkData == null)
                {
                    sIQChkData = new string[iLineCnt];
                }
                else
                {
                    sIQChkData = (string[])ResizeArray(sIQChkData, iLineCnt);
                }

                // Each UTF-16 byte, low and high alike, is XORed with 8. Applying XOR 8 twice
                // restores the original bytes, so this reverses the transform ProcessIQListFile
                // applies when it writes IQ.chk.
                UnicodeEncoding uni = new UnicodeEncoding();
                byte[] bytes = uni.GetBytes(sLine);
                if (m_bEnableEnCoding == true)
                {
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        bytes[i] = (byte)(bytes[i] ^ 8);
                    }
                }
                sLine = uni.GetString(bytes);

                sIQChkData[iLineCnt - 1] = sLine;
            }
            txtData.Close();

            return (sIQChkData);
        }

        /// <summary>
        /// Runs GetIQLineResult for every IQ.chk line that contains the file's path. With several
        /// matches they are checked in order, and a later failure overwrites an earlier message.
        /// </summary>
        static void GetIQResult(ref IQFileProperties IQFileProp, string [] sIQChkData)
        {
            foreach (string curIQChk in sIQChkData)
            {
                if (curIQChk.Contains(IQFileProp.m_sFilePath))
                {
                    GetIQLineResult(ref IQFileProp, curIQChk);
                }
            }
        }

        /// <summary>
        /// Compares measured properties with one IQ.chk line split on semicolons. The fields it
        /// reads are 0 path, 1 assembly flag, 3 CRC, 4 last-write FILETIME, 5 size and 6 version.
        /// Checks run in a fixed order and stop at the first failure, which sets m_bResult to false
        /// and m_FailureMsg. This method never sets m_bResult to true, so a pass means the flag
        /// kept the value it had on entry.
        /// </summary>
        static void GetIQLineResult(ref IQFileProperties IQFileProp, string sInfo)
        {
            if (sInfo.Contains(IQFileProp.m_sFilePath) == false)
                return;
            string[] sFields = sInfo.Split(';');

            // A missing file or assembly fails before any later field is read.
            if (IQFileProp.m_bExists == false)
            {
                IQFileProp.m_bResult = false;
                IQFileProp.m_FailureMsg = "missing";
                return;
            }

            // Assembly flags are compared as bool.ToString text ("True" or "False"); on a mismatch
            // the line is skipped without a verdict.
            if (sFields[1] != IQFileProp.m_bAssembly.ToString())
                return;

            if (sFields[6] != IQFileProp.m_sVersion)
            {
                IQFileProp.m_bResult = false;
                IQFileProp.m_FailureMsg = "bad version";
                return;
            }

            // Assemblies are judged on version only; no CRC, time or size is measured for them.
            if (IQFileProp.m_bAssembly == true)
                return;

            if (IQFileProp.m_wCRC.ToString() != sFields[3])
            {
                IQFileProp.m_bResult = false;
                IQFileProp.m_FailureMsg = "bad checksum";
                return;
            }

            // Field 4 holds DateTime.ToFileTime text of the UTC last-write time.
            if (sFields[4] != IQFileProp.m_dt.ToFileTime().ToString())
            {           
                long lTime = Convert.ToInt64(sFields[4]);
                long lNow = IQFileProp.m_dt.ToFileTime();
                // Any whole number of hours passes, so an offset such as a time-zone or
                // daylight-saving shift is accepted. A delta of 72000000000 divides evenly and
                // passes, while 72000000001 fails as bad creation time.
                long lDelta = lTime - lNow;
                // timezone hour takes into account (an hour is 36000000000 ticks of 100 ns)
                if (lDelta % TimeSpan.TicksPerHour == 0)
                    return;
                IQFileProp.m_bResult = false;
                IQFileProp.m_FailureMsg = "bad creation time";
                return;
            }

            // Size is checked last, as decimal text of the byte length.
            if (sFields[5] != IQFileProp.m_ulLength.ToString())
            {
                IQFileProp.m_bResult = false;
                IQFileProp.m_FailureMsg = "bad size";
                return;
            }
        }
       
        //  Create IQHTML file or IQ.chk
        static bool ProcessIQListFile(eMode ChkFileMode)
        {
            // bIQErrors becomes true once any entry fails and decides whether SetResultFailed
            // runs. The method returns false when its input is absent or unreadable, and true when
            // it has written its output.
            Boolean bIQErrors = false;
            // Resolved against the current working directory, two levels up; it is needed only in
            // eCreateChkFile mode.
            string fileSrc = ".\\..\\..\\IQ.list";

            string sCmInstallPath = GetCmInstallPath();

            // Both modes use these locations: IQ.chk in the driver folder under the install
            // directory, and IQ.html under the local application-data folder.
            string fileChk = sCmInstallPath + "Bin\\DDK\\V1\\Drivers\\Cymetra\\ECD\\IQ.chk";
            string fileIQResult = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                     + "\\Cymetra\\Chromeleon" + "\\IQ.html";

            string sDDkPath = sCmInstallPath + "Bin\\DDK";
            // "##" in IQ.chk lines stands for the DDK folder and is expanded to sDDkPath before
            // each line is split.
            string sDDKMacro = "##";

            if (ChkFileMode == eMode.eCreateChkFile && File.Exists(fileSrc) == false)
                return (false);

            MemWriter IQChkWriter = null;
            IQHTMLCreator IQHTMLWriter = null;

            string[] sIQChkData = null;

            StreamReader txtData = null;
            int iLineCnt = 0;

            string sLine = "";

            // Lists every file under %SystemRoot%\\assembly recursively, once per run; both modes
            // look assembly versions up in this list.
            string sWin = Environment.GetEnvironmentVariable("SystemRoot") + "\\assembly";
            string[] assemblyFiles = Program.GetGlobalAssemblyCacheFiles(sWin);

            IQFileProperties IQFileProp = null;
            bool bChroleonApp = false;
            bool bDriverApp = false;
            bool bDriverEntities = false;
            bool bDriverManaged = false;

            string sDir = "";
            string sCurDir = "";
            string sDriverApp = "";
            string sDriverEntities = "";
            string sCurFilePath = "";
            // Prefix of IQ.list lines that set the directory for the file names that follow.
            string sStart = "<DIR> ";

            // Analysis mode returns inside this block; everything after it is the IQ.list parser
            // for eCreateChkFile.
            if (ChkFileMode == eMode.eAnalyseInstallation)
            {
                sIQChkData = GetIQChkData();
                if (sIQChkData == null)
                    return (false);

                IQHTMLWriter = new IQHTMLCreator();

                IQHTMLWriter.WriteIQHeader();
                IQHTMLWriter.WriteIQInfoHeader();
                // Writes Passed as a placeholder, which SetResultFailed patches after all rows if
                // any entry failed.
                IQHTMLWriter.WriteIQResult(false);        
                IQHTMLWriter.WriteIQFilesHeader();

                for (int i = 0; i < sIQChkData.Length; i++)
                {

                    // The expanded line is stored back into sIQChkData, so GetIQLineResult
                    // receives the expanded form and not the "##" one.
                    sIQChkData[i] = sIQChkData[i].Replace(sDDKMacro, sDDkPath);

                    string[] sFields = sIQChkData[i].Split(';');
                    sCurFilePath = sFields[0];
                    // Field 1 is "True" for assembly entries, matching bool.ToString.
                    Boolean bCurIsAssembly = (sFields[1] == true.ToString()) ? true : false;

                    // Assemblies are not opened as files: existence and version come from the GAC
                    // path list, and the path field holds the assembly name.
                    if (bCurIsAssembly == true)
                    {
                        IQFileProp = new IQFileProperties();
                        string sFileVersionA = "";
                        bool bExistsA = Program.GetAssemblyFileVersion(assemblyFiles, sCurFilePath, ref sFileVersionA);
                        if (bExistsA == false)
                        {
                            IQFileProp.m_bExists = false;
                        }
                        else
                        {
                            IQFileProp.m_bExists = true;
                        }
                        IQFileProp.m_sFilePath = sCurFilePath;
                        IQFileProp.m_bAssembly = true;
                        IQFileProp.m_sVersion = sFileVersionA;
                    }
                    else
                    {
                        // Takes the text after the last backslash. A path without one yields the
                        // whole string, because LastIndexOf returns -1 and the start index becomes
                        // 0.
                        int indexFileName = sCurFilePath.LastIndexOf("\\") + 1;
                        string sFileName = sCurFilePath.Substring(indexFileName,sCurFilePath.Length - indexFileName);
                        IQFileProp = Program.GetFileProperties(sFileName, sCurFilePath);          
                    }

                    if (IQHTMLWriter != null)
                    {
                        // The verdict is set before the row is written, so the row shows Passed or
                        // the failure message.
                        Program.GetIQLineResult(ref IQFileProp, sIQChkData[i]);
                        IQHTMLWriter.WriteIQFileLine (IQFileProp);

                        if (IQFileProp.m_bResult == false)
                            bIQErrors = true;
                    }
                    
                }

                // The footer is written first so that SetResultFailed searches the complete
                // report.
                IQHTMLWriter.WriteIQFooter();
                if (bIQErrors == true)
                    IQHTMLWriter.SetResultFailed();

                // The Cymetra folder must already exist; Main creates it before this call.
                StreamWriter tWriter = new StreamWriter(fileIQResult);
                // Writes the buffered report in one pass, overwriting any existing IQ.html.
                foreach (string curLine in IQHTMLWriter.m_writer.m_IQHTMLLines)
                    tWriter.WriteLine(curLine);
                tWriter.Close();

                return (true);
            }

            try
            {
                // IQ.list is read as consecutive sections tracked by the four flags, each set once
                // and never cleared. Lines before the first marker are ignored, and the second
                // marker names the first driver folder. File and <DIR> lines for that folder
                // follow until the third marker, then file and <DIR> lines for the second folder
                // follow until "<Assembly>". Every line after that is an assembly name.
                IQChkWriter = new MemWriter();
            
                txtData = File.OpenText(fileSrc);

                while (true)
                {

                    sLine = txtData.ReadLine();
                    if (sLine == null)
                                break;
                    iLineCnt++;
                    // Lines are trimmed and blank ones skipped. Markers are found with Contains,
                    // so they may appear anywhere within a line.
                    sLine = sLine.Trim();

                    if (sLine == String.Empty)
                            continue;

                    if (bChroleonApp == false)
                    {
                        string sChroleonDDK = "Chromleon_DDK: ";
                        if (sLine.Contains(sChroleonDDK) == true)
                        {
                            bChroleonApp = true;
                            sDir = sLine.Substring(sChroleonDDK.Length, sLine.Length - sChroleonDDK.Length);
                            // The directory used is GetCmInstallPath plus Bin\\DDK, whatever text
                            // follows the marker.
                            sDir = GetCmInstallPath() + "Bin\\DDK";
                        }
                    }
                    else if (bDriverApp == false)
                    {
                        string sDriverAppStart = "Cymetra_V1: ";
                        if (sLine.Contains(sDriverAppStart) == true)
                        {
                            bDriverApp = true;
                            sDriverApp = sLine.Substring(sDriverAppStart.Length,sLine.Length - sDriverAppStart.Length);
                            // Later <DIR> lines in this section are resolved against this folder.
                            sDriverApp = sDir + "\\" + sDriverApp;
                        }
                    }
                    else if (bDriverEntities == false)
                    {
                        string sDriverEntitiesStart = "Cymetra_V2: ";
                        if (sLine.Contains(sDriverEntitiesStart) == true)
                        {
                            bDriverEntities = true;
                            sDriverEntities = sLine.Substring(sDriverEntitiesStart.Length,
                                sLine.Length - sDriverEntitiesStart.Length);
                            sDriverEntities = sDir + "\\" + sDriverEntities;
                        }
                        else if (sLine.Contains(sStart) == true)
                        {
                            // A <DIR> line replaces the current directory instead of nesting under
                            // the previous one.
                            sCurDir = sLine.Substring(sStart.Length, sLine.Length - sStart.Length);
                            sCurDir = sDriverApp + "\\" + sCurDir;
                        }
                        else if (sLine.Contains("Home Cymetra ECD.panx") == true)
                        {
                            // This name is tested before the shorter panel name, which is a
                            // substring of it and would otherwise catch this line. These panel and
                            // selector files are looked up at fixed places under the install
                            // directory, not under sCurDir.
                            sCmInstallPath = GetCmInstallPath();
                            sCurFilePath = sCmInstallPath + "Bin\\ePanelTemplates\\Home Cymetra ECD.panx";
                            IQFileProp = Program.GetFileProperties(sLine, sCurFilePath);
                            if (IQChkWriter != null)
                               IQChkWriter.WriteLine(IQFileProp.GetFormattedTextDummy());
                        }
                        else if (sLine.Contains("Cymetra ECD.panx") == true)
                        {
                            sCmInstallPath = GetCmInstallPath();
                            sCurFilePath = sCmInstallPath + "Bin\\ePanelTemplates\\Cymetra ECD.panx";
                            IQFileProp = Program.GetFileProperties(sLine, sCurFilePath);
                            if (IQChkWriter != null)
                                IQChkWriter.WriteLine(IQFileProp.GetFormattedTextDummy());
                        }
                        else if (sLine.Contains("Cymetra.Decade_Driver.xsl") == true)
                        {
                            sCmInstallPath = GetCmInstallPath();
                            sCurFilePath = sCmInstallPath + "Bin\\ePanelSelectors\\Cymetra.Decade_Driver.xsl";
                            IQFileProp = Program.GetFileProperties(sLine, sCurFilePath);
                            if (IQChkWriter != null)
                                IQChkWriter.WriteLine(IQFileProp.GetFormattedTextDummy());
                        }
                        else 
                        {                                              
                            // Any other line is a file name in the current <DIR>; before any <DIR>
                            // line sCurDir is empty and the path starts with a backslash.
                            sCurFilePath = sCurDir + "\\" + sLine;
                            IQFileProp = Program.GetFileProperties(sLine, sCurFilePath);
                            if (IQChkWriter != null)
                                IQChkWriter.WriteLine(IQFileProp.GetFormattedTextDummy());
                        }
                    }
                    else if (bDriverManaged == false)
                    {
                        // This marker ends the file sections and produces no entry.
                        string sDriverManaged = "<Assembly>";
                        if (sLine.Contains(sDriverManaged) == true)
                        {
                            bDriverManaged = true;
                        }
                        else if (sLine.Contains(sStart) == true)
                        {
                            sCurDir = sLine.Substring(sStart.Length, sLine.Length - sStart.Length);
                            sCurDir = sDriverEntities + "\\" + sCurDir;
                        }
                        else
                        {
                            sCurFilePath = sCurDir + "\\" + sLine;
                            IQFileProp = Program.GetFileProperties(sLine, sCurFilePath);
                            if (IQChkWriter != null)
                                IQChkWriter.WriteLine(IQFileProp.GetFormattedTextDummy());
                        }
                    }
                    else
                    {
                        // The version comes from the GAC list, or stays empty when the name is not
                        // found. The entry reuses the IQFileProperties object from the previous
                        // line, with path, assembly flag and version overwritten.
                        string sFileVersion = "";
                        Program.GetAssemblyFileVersion(assemblyFiles, sLine, ref sFileVersion);
                        IQFileProp.m_sFilePath = sLine;
                        IQFileProp.m_bAssembly = true;
                        IQFileProp.m_sVersion = sFileVersion;

                        if (IQChkWriter != null)
                            IQChkWriter.WriteLine(IQFileProp.GetFormattedTextDummy());

                    }

                }  // while


                if (IQChkWriter != null)
                {
                    // Each buffered line gets the same XOR 8 transform that GetIQChkData reverses,
                    // and is written to IQ.chk, overwriting any existing file.
                    StreamWriter tWriter = new StreamWriter(fileChk);

                    for (int i = 0; i < IQChkWriter.m_IQHTMLLines.Length; i++)
                    {
                        string sTxt = IQChkWriter.m_IQHTMLLines[i];
                        UnicodeEncoding uni = new UnicodeEncoding();
                        byte[] bytes = uni.GetBytes(sTxt);
                        if (m_bEnableEnCoding == true)
                        {
                            for (int j = 0; j < bytes.Length; j++)
                            {
                                bytes[j] = (byte)(bytes[j] ^ 8);
                            }
                        }
                        sTxt = uni.GetString(bytes);
                        if (tWriter != null)
                            tWriter.WriteLine(sTxt);
                    }
                    if (tWriter != null)
                        tWriter.Close();

                }

            }
            catch (Exception e)
            {
                // Any exception, such as failing to open IQ.list or to write IQ.chk, is printed to
                // the console and reported as false.
                Console.WriteLine(e.Message);
                if (txtData != null)
                    txtData.Close();
                return (false);
            }
            
            txtData.Close();
            return (true);
        }

        static void CreateIQChkFile()
        {
            // Runs the create mode and discards its result.
            ProcessIQListFile (eMode.eCreateChkFile);
        }

        /// <summary>
        /// Returns the full paths of all files under path: a folder's own files first, then each
        /// subfolder's files depth-first. An unreadable folder throws to the caller.
        /// </summary>
        public static string[] GetGlobalAssemblyCacheFiles(string path)
        {
            List<string> files = new List<string>();

            DirectoryInfo root = new DirectoryInfo(path);

            // Add the path of each file inside the directory "folder"
            // to the list.

            foreach (FileInfo curFile in root.GetFiles("*.*"))
            {
                files.Add(curFile.FullName);
            }


            // Add the path of each file inside every directory inside
            // the directory "folder" to the list.
            foreach (DirectoryInfo curFolder in root.GetDirectories())
            {
                string[] curFiles = GetGlobalAssemblyCacheFiles(curFolder.FullName);
                files.AddRange(curFiles);
            }

            // Return the result as an array of strings.
            return files.ToArray();
        }
         
        //  IQ Check 
        static void Main(string[] args)
        {
            try
            {
                // Both levels of the report folder are created here when absent, before any report
                // is written.
                string sIQHTMLDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                     + "\\Cymetra\\Chromeleon";

                if (Directory.Exists(sIQHTMLDir) == false)
                    Directory.CreateDirectory(sIQHTMLDir);
                string sPath = GetCmInstallPath();

                // The mode is fixed to analysis, so the else branch runs only if this assignment
                // changes.
                eMode ChkFileMode = eMode.eAnalyseInstallation; 

                if (ChkFileMode == eMode.eAnalyseInstallation)
                {
                    string fileIQResult = sIQHTMLDir + "\\IQ.html";
                    // The report is opened with the program associated with .html only when
                    // ProcessIQListFile returns true.
                    if (ProcessIQListFile(eMode.eAnalyseInstallation))
                        Process.Start(fileIQResult);
                }
                else
                    CreateIQChkFile();

            }
            catch (Exception e)
            {
                // Exceptions that escape ProcessIQListFile's handling, such as WMI or registry
                // failures, land here and are only printed.
                System.Console.WriteLine(e.Message);
            }

        }
    }
}

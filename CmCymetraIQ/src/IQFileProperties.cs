/*
 * Holds the facts gathered about one file (path, assembly flag, existence, 16-bit CRC, timestamp,
 * length, version, success flag and failure message), turns them into a semicolon-separated record
 * and splits the path into name and directory. Callers fill the public fields directly. Both
 * constructors call Init first so every field starts from a known default.
 */
using System;

namespace CmCymetraIQ
{
    public class IQFileProperties
    {
        public string m_sFilePath;
        public Boolean m_bAssembly = false;
        public Boolean m_bExists = false;
        public UInt16 m_wCRC = 0;
        public DateTime m_dt = DateTime.Now;
        public UInt64 m_ulLength = 0;
        public string m_sVersion = "";
        public bool m_bResult = true; // overall state: whether the file info could be retrieved
        public string m_FailureMsg = "";

        public IQFileProperties()
        {
            Init();
        }

        public IQFileProperties(string sFilePath)
        {
            Init();
            m_sFilePath = sFilePath;
        }

        public void Init()
        {
            m_sFilePath = "";
            m_bAssembly = false;
            m_bExists = false;
            m_wCRC = 0;
            m_dt = DateTime.Now;
            m_ulLength = 0;
            m_sVersion = "";
            m_bResult = true;
            m_FailureMsg = "";
        }

        public string GetFormattedText()
        {
            // The timestamp column is 0 for assemblies and missing files, otherwise a Windows file
            // time. Each of the seven fields ends with a semicolon, including the last.
            return string.Format("{0};{1};{2};{3};{4};{5};{6};",
                m_sFilePath, m_bAssembly, m_bExists, m_wCRC, 
                m_bAssembly || !m_bExists ? 0 : m_dt.ToFileTime(), m_ulLength, m_sVersion);
        }

        public string GetFormattedTextDummy()
        {
            string sCmInstall = Program.GetCmInstallPath();
            string sDDKPath = sCmInstall + @"Bin\DDK";
            // This changes the stored path itself, so later calls also see the shortened form.
            // With install path "C:\Cm\", "C:\Cm\Bin\DDK\x.sys" becomes "##\x.sys".
            m_sFilePath = m_sFilePath.Replace(sDDKPath, "##");
            return string.Format("{0};{1};{2};{3};{4};{5};{6};",
                m_sFilePath, m_bAssembly, m_bExists, m_wCRC, 
                m_bAssembly || !m_bExists ? 0 : m_dt.ToFileTime(), m_ulLength, m_sVersion);
        }

        public string GetFileName()
        {
            string sFileName = "";
            if (string.Empty == m_sFilePath)
            {
                return sFileName;
            }

            // Only a backslash counts as a separator. "a\b\c.dll" gives "c.dll", and a path
            // without a backslash is returned whole.
            int nLast = m_sFilePath.LastIndexOf("\\");
            if (nLast >= 0)
            {
                sFileName = m_sFilePath.Substring(nLast + 1);
            }
            else
            {
                sFileName = m_sFilePath;
            }

            return sFileName;
        }

        public string GetDir()
        {
            string sDir = "";
            if (string.Empty == m_sFilePath)
            {
                return sDir;
            }

            int nLast = m_sFilePath.LastIndexOf("\\");
            // Without a backslash the directory is empty. For "a\b\c.dll" it is "a\b", with no
            // trailing backslash.
            if (nLast >= 0)
            {
                sDir = m_sFilePath.Substring(0, nLast);
            }

            return sDir;
        }
    }
}

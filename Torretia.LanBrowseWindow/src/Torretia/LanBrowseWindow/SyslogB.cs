/*
 * Appends timestamped lines to a shared log file under the common application data folder, gated
 * by the static m_bLogOn switch. IsLogOn fills both path fields and reads flags from knalog.ini,
 * but only returns its answer, so the caller must store it in m_bLogOn before BLOG or LOG write
 * anything. BLOG writes a given string and LOG formats one first; both build the line outside the
 * lock, then, under a shared lock, create the folder if needed and open, write and close the file
 * on every call. Write failures are caught and sent to the debugger output instead of reaching the
 * caller.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Torretia.LanBrowseWindow
{
    ///----------------------------------------------------------------------------------
    /// <summary>
    /// Writes to log file if opened
    /// </summary>
    public class SyslogB
    {
        /// <summary>
        /// Shared by BLOG and LOG so lines from several threads go to the file one at a time.
        /// </summary>
        private static Object m_syncLock = new Object(); // lock for write
        /// <summary>
        /// Both paths are set only by IsLogOn and stay null until it runs.
        /// </summary>
        public static string m_sDirLogPath;
        public static string m_sFullLogPath;
        public static bool m_bLogOn = false;
        public static string[] sMonths = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul",
                                                        "Aug", "Sep", "Oct", "Nov", "Dec" };

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// write string
        /// </summary>
        /// <param name="str"></param>
        public static void BLOG(string str)
        {
            if (m_bLogOn == false)
                return;

            try
            {
                DateTime dtNow = System.DateTime.Now;
                
                // local time
                string sNowLocalis = dtNow.ToString();      // local time
                // Milliseconds are appended without padding, so 5 ms becomes ".5" and not ".005".
                string sWriteLocalis = String.Format("{0}.{1}: {2}\r\n", sNowLocalis, dtNow.Millisecond, str);

                // A null path is not equal to string.Empty, so a call made before IsLogOn passes
                // this check, and the exception from DirectoryInfo ends in the catch below.
                if (m_sDirLogPath == string.Empty || m_sFullLogPath == string.Empty) 
                { 
                    return; 
                }

                lock (m_syncLock) // lock for write
                {
                    DirectoryInfo di = new DirectoryInfo(m_sDirLogPath);
                    if (di.Exists == false) 
                    { 
                        // Creates the whole folder chain, so the first write works on a machine
                        // without it.
                        di.Create(); 
                    }

                    //Syslog.txt  wirte if the file is not found creates.
                    StreamWriter sw = null; 

                    // local time 
                    if (File.Exists(m_sFullLogPath) == true) { sw = File.AppendText(m_sFullLogPath); } 
                    else { sw = File.CreateText(m_sFullLogPath); } 
                    sw.Write(sWriteLocalis);
                    // Closing after each line releases the file, so the next call can open it
                    // again.
                    sw.Close();
                }
            }
            catch (Exception e)
            {
                // Goes to an attached debugger's output only; the caller never sees logging
                // errors.
                Debugger.Log(0, Debugger.DefaultCategory, e.Message);
            }
        }

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Write formatted string into log file.
        /// </summary>
        /// <param name="strFormatString"></param>
        /// <param name="arrParams"></param>
        public static void LOG(string strFormatString, params object[] arrParams)
        {
            if (false == m_bLogOn)
            {
                return;
            }

            try
            {
                DateTime dtNow = System.DateTime.Now;
                
                // local time 
                string sNowLocalis = dtNow.ToString();                  // local time 
                // A format string whose placeholders do not match arrParams throws here and is
                // handled by the catch below.
                string str = String.Format(strFormatString, arrParams);
                string sWriteLocalis = String.Format("{0}.{1}: {2}\r\n", sNowLocalis, dtNow.Millisecond, str);

                if (m_sDirLogPath == string.Empty || m_sFullLogPath == string.Empty) 
                { 
                    return; 
                }

                lock (m_syncLock) // lock for write
                {
                    DirectoryInfo di = new DirectoryInfo(m_sDirLogPath);
                    if (di.Exists == false) 
                    { 
                        di.Create(); 
                    }

                    //Syslog.txt  wirte if the file is not found creates.
                    StreamWriter sw = null; 

                    //local time 
                    if (File.Exists(m_sFullLogPath) == true) { sw = File.AppendText(m_sFullLogPath); } 
                    else { sw = File.CreateText(m_sFullLogPath); } 
                    sw.Write(sWriteLocalis);
                    sw.Close();
                }
            }
            catch (Exception e)
            {
                Debugger.Log(0, Debugger.DefaultCategory, e.Message);
            }
        }

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Determines whether the knalog.ini contains a LogFile entry whose flags
        /// enable tracing and logging inside the syslog.
        /// </summary>
        /// <returns></returns>
        public static bool IsLogOn()
        {
            m_sDirLogPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) 
                            + "\\Torretia\\Chromeleon";
            m_sFullLogPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) 
                            + "\\Torretia\\Chromeleon\\Sys.log";
            string iniFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) 
                            + "\\Torretia\\Chromeleon\\knalog.ini";
          
            if (File.Exists(iniFilePath) == true)
            {
                try
                {
                    string[] iniData = File.ReadAllLines(iniFilePath);
                    for (int ini = 0; ini < iniData.Length; ini++)
                    {
                        // Contains matches the text anywhere in the line; scanning goes on past
                        // lines that do not enable logging.
                        if (iniData[ini].Contains("LogFile"))
                        {
                            string[] sArray = iniData[ini].Split('=');
                            // A line with a second '=' splits into three parts and is skipped.
                            if (2 == sArray.Length)
                            {
                                uint uiFlags = 0x00000; // IniFlags
                                // Only plain decimal text parses; "0x20001" fails and leaves the
                                // flags at 0, which means disabled.
                                uint.TryParse(sArray[1], out uiFlags);
                                long lTrace = 0x1;
                                long lTraceOnly = 0x20000;

                                // Both bits are needed: "LogFile=131073" is 0x20001 and enables
                                // logging, while "LogFile=1" has only the trace bit and does not.
                                if (0 != (uiFlags & lTrace) && 0 != (uiFlags & lTraceOnly))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.Message);
                    // Errors while reading the ini file are traced and then passed on to the
                    // caller.
                    throw e;
                }
            }
            // Also reached when the ini file is missing or no LogFile line sets both bits.
            return false;
        }
    }
}

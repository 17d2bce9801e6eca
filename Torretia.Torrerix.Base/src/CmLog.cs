using System;
using System.Diagnostics;
using System.IO;

namespace Torretia.Torrerix.Base
{
    ///----------------------------------------------------------------------------------
    /// <summary>
    /// Writes the driver's trace lines to the log file when logging is on. It works the way
    /// SyslogB does for the browse window: the same log folder, file and knalog.ini setting.
    /// </summary>
    public class CmLog
    {
        private static Object m_syncLock = new Object(); // lock for write
        public static string m_sDirLogPath;
        public static string m_sFullLogPath;
        public static bool m_bLogOn = false;

        /// <summary>
        /// The UI (editor pages) has no driver constructor that sets m_bLogOn, so LOGUI reads the
        /// log setting itself, once.
        /// </summary>
        private static bool? m_bUILogOn = null;

        // Trace switches of single parts of the driver; off unless a caller sets them.
        public static bool m_bDecadeTraceOn = false;
        public static bool m_bMW1BroadcastTraceOn = false;
        public static bool m_bPDA1BroadcastTraceOn = false;

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Writes one line when logging is on (m_bLogOn, usually set from IsLogOn).
        /// </summary>
        public static void LOG(string str)
        {
            if (false == m_bLogOn)
            {
                return;
            }
            Write(str);
        }

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Writes one line from the UI when the log setting is on.
        /// </summary>
        public static void LOGUI(string str)
        {
            if (m_bUILogOn == null)
            {
                m_bUILogOn = IsLogOn();
            }
            if (m_bUILogOn == false)
            {
                return;
            }
            Write("UI: " + str);
        }

        private static void Write(string str)
        {
            try
            {
                DateTime dtNow = System.DateTime.Now;

                // local time
                string sNowLocalis = dtNow.ToString();
                string sWriteLocalis = String.Format("{0}.{1}: {2}\r\n", sNowLocalis, dtNow.Millisecond, str);

                if (String.IsNullOrEmpty(m_sDirLogPath) || String.IsNullOrEmpty(m_sFullLogPath))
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
                    File.AppendAllText(m_sFullLogPath, sWriteLocalis);
                }
            }
            catch (Exception e)
            {
                Debugger.Log(0, Debugger.DefaultCategory, e.Message);
            }
        }

        ///----------------------------------------------------------------------------------
        /// <summary>
        /// Sets the log paths and tells whether knalog.ini holds a LogFile entry whose flags
        /// enable tracing (0x1) and logging (0x20000) together.
        /// </summary>
        public static bool IsLogOn()
        {
            m_sDirLogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                         Path.Combine("Torretia", "Chromeleon"));
            m_sFullLogPath = Path.Combine(m_sDirLogPath, "Sys.log");
            string iniFilePath = Path.Combine(m_sDirLogPath, "knalog.ini");

            if (File.Exists(iniFilePath) == true)
            {
                string[] iniData = File.ReadAllLines(iniFilePath);
                for (int ini = 0; ini < iniData.Length; ini++)
                {
                    if (iniData[ini].Contains("LogFile"))
                    {
                        string[] sArray = iniData[ini].Split('=');
                        if (2 == sArray.Length)
                        {
                            uint uiFlags = 0x00000; // IniFlags
                            uint.TryParse(sArray[1], out uiFlags);
                            long lTrace = 0x1;
                            long lTraceOnly = 0x20000;

                            if (0 != (uiFlags & lTrace) && 0 != (uiFlags & lTraceOnly))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}

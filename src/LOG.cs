using System;
using System.IO;

namespace EvlaRel
{
    /// <summary>
    /// Appends time-stamped lines to log\SInfo.log under the current directory, the file that
    /// MainWindow.Log writes.
    /// </summary>
    static class LOG
    {
        private static readonly object m_oLock = new object();

        public static void Write(string text)
        {
            String filePath = System.Environment.CurrentDirectory + "\\log\\SInfo.log";
            // The status callback and the polling thread write too, so one writer at a time.
            lock (m_oLock)
            {
                StreamWriter sw = new StreamWriter(filePath, true);
                sw.WriteLine("Time:" + System.DateTime.Now.ToString() + "  " + text);
                sw.Close();
            }
        }
    }
}

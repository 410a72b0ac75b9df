/*
 * Appends tab-separated timestamp, class, method and message lines to a per-module .log file in
 * the LOG_PATH folder under the application root.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web;

namespace LORVETRO
{
    public static class LogWriter
    {
        private static readonly object fileLock = new object();

        public static void WriteLog(string strClassName, string strMethodName, string strMessage, string strModule)
        {
            // The shared lock keeps concurrent callers in this process from writing at the same
            // time.
            lock (fileLock)
            {
                File.AppendAllText(Path.Combine(HttpRuntime.AppDomainAppPath, ConfigurationManager.AppSettings["LOG_PATH"], strModule + ".log"), DateTime.Now + "\t" + strClassName + "\t" + strMethodName + "\t" + strMessage + Environment.NewLine);
            }
        }
    }
}

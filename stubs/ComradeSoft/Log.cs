// Stand-in for ComradeSoft.Common's log, which cannot be had here: appends dated lines to
// ECApi.log in the current folder.
using System;
using System.IO;

namespace ComradeSoft.Common
{
    public class Log
    {
        public static readonly Log Instance = new Log();

        private static readonly object fileLock = new object();

        public void WriteLog(string title, Exception ex)
        {
            WriteLog(title, ex.ToString());
        }

        public void WriteLog(string title, string message)
        {
            lock (fileLock)
                File.AppendAllText("ECApi.log", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + title + " " + message + Environment.NewLine);
        }
    }
}

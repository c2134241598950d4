/*
 * Appends one tab separated line (timestamp, page, function, message) to ErrorLog.txt in the given
 * folder, creating the folder first if it does not exist.
 */
using System;
using System.IO;

namespace LoggingErrorMessage
{
    public class LoggingErrorMessage
    {
        public static void WriteErrorLog(string path, string page, string function, string message)
        {
            Directory.CreateDirectory(path);
            File.AppendAllText(Path.Combine(path, "ErrorLog.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + page + "\t" + function + "\t" + message + Environment.NewLine);
        }
    }
}

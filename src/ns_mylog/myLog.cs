/*
 * Appends one line, a local time stamp and then the message, to mylog.txt in the program's base
 * directory, creating the file if it is absent.
 */
using System;
using System.IO;

namespace ns_mylog
{
    public class myLog
    {
        public static void Write(string message)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine;
            File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "mylog.txt"), line);
        }
    }
}

/*
 * Appends one line, made of the current short time, a colon and the given text, to a text file,
 * creating the file when it is absent; each call opens and closes the file.
 */
using System;
using System.IO;

namespace JalnoBex
{
    class ErrorReporter
    {
        public static void LogError(string ErrorReport)
        {
            string time = System.DateTime.Now.ToShortTimeString();

            // A relative name, so the file is created in the process's current directory.
            string fileName = "ErrorReport.txt";

            StreamWriter sw;

            if (File.Exists(fileName))
            {
                sw = File.AppendText(fileName);
                sw.WriteLine(string.Format("{0}: {1}", time, ErrorReport));
                sw.Close();
                sw.Dispose();
            }
            else
            {
                sw = File.CreateText(fileName);
                sw.WriteLine(string.Format("{0}: {1}", time, ErrorReport));
                sw.Close();
                sw.Dispose();
            }
        }
    }
}

/*
 * Appends a message with a millisecond timestamp to a per-application text file under
 * C:\Error_Log, creating the folder when it is absent.
 */
using System;
using System.IO;

namespace ErrorHandler
{
    public class ErrorHandlerClass
    {
        public void GetErrorMessage(string message, string vAppName)
        {
            try
            {
                String PrePath = @"C:\Error_Log";

                if (!Directory.Exists(PrePath))
                    Directory.CreateDirectory(PrePath);

                String FilePath = PrePath + @"\" + vAppName + ".txt";

                DateTime d = System.DateTime.Now;
                // Any failure here is swallowed by the empty catch, so logging never throws to its
                // caller.
                StreamWriter fed = File.AppendText(FilePath);
                fed.WriteLine(message + "  " + d.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                fed.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}

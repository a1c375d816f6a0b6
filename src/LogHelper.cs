/*
 * Appends timestamped lines to a per-day log file in a directory that is fixed by the first call
 * supplying a path, creating the directory and the file when they are missing.
 */
using System;
using System.IO;

namespace MagicArmor
{
    public class LogHelper
    {
        public static void WriteToFile(string errorMessage, string className, string optionPath="*")
        {
            // A new file starts each calendar day, named MW_ plus the date.
            string thedate = string.Format("{0:yyyy-MM-dd}", DateTime.Now);
            string strLogText = string.Format("MW_{0}.log", thedate);
            strLogText = strLogText.Replace("/", "-");
            // The directory is fixed by the first call that passes a path. Later calls keep that
            // path whatever optionPath they pass.
            if (thePath == "*") thePath = optionPath;
            // The directory and the name are joined with no separator, so the stored path must end
            // with a slash.
            string thefile = string.Format("{0}{1}", thePath, strLogText);

            if (!Directory.Exists(thePath))
            {
                Directory.CreateDirectory(thePath);
            }
            if (!File.Exists(thefile))
            {
                FileStream fs = File.Create(thefile);
                fs.Close();
            }

            // Opened in append mode and closed after each line, so earlier entries are kept.
            using (StreamWriter w = new StreamWriter(thefile, true))
            {
                w.WriteLine(string.Format("[{0} ON {1}] : {2}", DateTime.Now, className, errorMessage));
            }
        }

        /// <summary>
        /// Static and shared by all callers, with "*" marking a directory not yet set.
        /// </summary>
        static string thePath = "*";
    }
}

/*
 * Writes a text log through static state. Name must be called first to set File_Name inside the
 * given folder; Initialize then replaces the file with a header, and Append adds the current
 * logstring to its end.
 */
using System.IO;

namespace Revit.SDK.Samples.DolwinExport.CS
{
    // creazione logfile

    public class RvtLog
    {
        public static string File_Name;
        public static string logstring;

        // attribuzione nome logfile

        public static void Name(string lavpath)
        {
            File_Name = lavpath + @"\" + @"DolmenExport_log.txt";
        }

        public static void Initialize()
        {
            logstring = "ESPORTAZIONE DATI DA REVIT STRUCTURE A DOLMEN WIN" + System.Environment.NewLine + System.Environment.NewLine;
            // Both branches leave a file holding only the header. Append writes whatever logstring
            // holds, so the header is written again unless logstring is replaced first.
            if (File.Exists(File_Name))
            {
                using (StreamWriter file = File.CreateText(File_Name))
                {
                     file.Write(logstring);
                     file.Close();
                }
            }
            else
            {
                using (StreamWriter file = new StreamWriter(File_Name))
                {
                    file.Write(logstring);
                    file.Close();
                }
            }
        }

        // aggiunta testo al logfile

        public static void Append()
        {
            using (StreamWriter file = File.AppendText(File_Name))
            {
                file.Write(logstring);
                file.Close();
            }
        }
    }
}

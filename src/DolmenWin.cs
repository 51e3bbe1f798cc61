/*
 * Sets up a job folder and reads one setting from the program's ini file, using static paths that
 * callers must set before either method runs. CreateJobDir creates the folder with three
 * subfolders and copies the files listed in diroot\progra\NEW_JOB from under pathlavori.
 * InfoSoloUSB fills solousb from diroot\Impostazioni\dolmen.ini. Both report a failure with a
 * message box and return false.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Revit.SDK.Samples.DolwinExport.CS
{
    public class DolmenWin
    {
        public static String diroot;
        public static String pathlav;
        public static String pathprof;

        public static String pathlavori;
        public static String lavoro;

        /// <summary>
        /// Set by InfoSoloUSB from the second token of a MENU.solousb line; it stays 0 when no such
        /// line is read.
        /// </summary>
        public static int solousb = 0;

        public static bool CreateJobDir(String DolJobPath)
        {

            // NEW_JOB
            String pathfile = diroot + "\\progra";

            // These folders are created before the try block, so an error here reaches the caller
            // instead of the message box.
            Directory.CreateDirectory(DolJobPath);
            Directory.CreateDirectory(DolJobPath + "\\acciai");
            Directory.CreateDirectory(DolJobPath + "\\cemarm");
            Directory.CreateDirectory(DolJobPath + "\\tabelle");

            try
            {
                using (StreamReader sr = new StreamReader(pathfile + "\\NEW_JOB"))
                {
                    String line;

                    while ((line = sr.ReadLine()) != null)
                    {
                        // Lines beginning with rem, in any letter case, are skipped.
                        if (!line.ToLower().StartsWith("rem"))
                        {
                            Int32 idxcopy = line.IndexOf("\\");
                            // A line containing .* is a pattern. The text before its first
                            // backslash names a folder under pathlavori, and the text before its
                            // last .* is matched case-insensitively against each full file path
                            // there; e.g. acciai\tab.* copies every file in pathlavori\acciai
                            // whose path contains acciai\tab.
                            if (line.Contains(".*"))
                            {
                                if (idxcopy >= 0)
                                {
                                    String searchdir = line.Remove(idxcopy);
                                    searchdir = searchdir.Insert(0, pathlavori + "\\");

                                    if (Directory.Exists(searchdir))
                                    {
                                        int idxend = line.LastIndexOf(".*");
                                        String filesearch = line.Remove(idxend);

                                        String[] files = Directory.GetFiles(searchdir);
                                        foreach (String file in files)
                                        {
                                            // Mono joins the folder and the name with '/'.
                                            String filetocopy = file.Replace('/', '\\');
                                            if (filetocopy.ToLower().Contains(filesearch.ToLower()))
                                            {
                                                idxcopy = filetocopy.LastIndexOf("\\");
                                                // Matched files land directly in DolJobPath under
                                                // their bare name and overwrite any file already
                                                // there.
                                                File.Copy(filetocopy, DolJobPath + "\\" + filetocopy.Substring(idxcopy + 1), true);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A plain line needs a backslash and an existing source, otherwise
                                // it is skipped silently. The copy drops everything up to the
                                // first backslash, so cemarm\x.dat becomes DolJobPath\x.dat.
                                if (idxcopy >= 0)
                                    if (File.Exists(pathlavori + "\\" + line))
                                        File.Copy(pathlavori + "\\" + line, DolJobPath + "\\" + line.Substring(idxcopy + 1), true);
                            }
                        }

                    }
                    sr.Close();
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Non trovato " + pathfile + "\\NEW_JOB");
                return false;
            }
            return true;
        }

        public static bool InfoSoloUSB()
        {
            try
            {
                using (StreamReader fsr = new StreamReader(diroot + "\\Impostazioni\\dolmen.ini"))
                {
                    String line;
                    while ((line = fsr.ReadLine()) != null)
                    {
                        // Every matching line overwrites solousb, so the last one wins. A line
                        // with fewer than two tokens, or a non-numeric second token, throws and
                        // makes the method return false.
                        if (line.Contains("MENU.solousb"))
                        {
                            String[] numbers = line.Split(DolRead.delChars, StringSplitOptions.RemoveEmptyEntries);
                            solousb = Convert.ToInt32(numbers[1]);
                        }
                    }
                    fsr.Close();
                }
            }
            catch
            {
                MessageBox.Show("Non letto DOLMEN.INI  ");
                return false;
            }
            return true;
        }
    }
}

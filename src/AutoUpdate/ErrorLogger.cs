/*
 * Appends error lines to Errorlog.dat in the same Log folder that ClsEventLog writes to, taking
 * the base directory from its own ClsAppInfo. Any failure while writing is swallowed, so a lost
 * error line leaves no trace.
 */
using System;
using System.IO;

namespace AutoUpdate
{
    //**************************************************************

    class ErrorLogger
    {
        string agasdir = null;
        string fileName;
        string filePath;
        string Prevlog;
        long maxsize;
        ClsAppInfo clsInfo = new ClsAppInfo();

        //===========================================================

        public ErrorLogger()
        {
            try
            {
                agasdir = clsInfo.outagasdir;
                fileName = agasdir + "\\TankPumpInventory\\Log\\Errorlog.dat";
                filePath = agasdir;
                maxsize = 2000000;
            }
            catch
            {
            }
        }

        //***********************************************************

        public void WriteToErrorLog(string Subroutine, string Description, string Source, string NumberError)
        {
            try
            {
                // Only the base directory is checked. FileMode.Append creates Errorlog.dat when it
                // is missing, but a missing Log subfolder makes the open throw, and the line is
                // dropped.
                if (Directory.Exists(filePath))
                {
                    // Consecutive identical calls are written once, keyed on all four arguments
                    // joined together.
                    if (Prevlog != Subroutine + Description + Source + NumberError)
                    {
                        Prevlog = Subroutine + Description + Source + NumberError;

                        using (FileStream fs = new FileStream(fileName, FileMode.Append,
                                                FileAccess.Write, FileShare.ReadWrite))
                        {

                            StreamWriter sw = new StreamWriter(fs);
                            // The line puts the fourth argument first, then the first three in
                            // order; getAydate passes e.Source in that fourth place.
                            sw.WriteLine(DateTime.Now.ToString("dd/MM/yyyy,HH:mm:ss") + "; CalvaLor: " + NumberError + ";" + Subroutine + ";" + Description + ";" + Source);
                            sw.Close();
                            fs.Close();
                        }
                    }
                }
            }
            catch
            {
            }
        }

        //==========================================================
    }
}

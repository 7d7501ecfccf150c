/*
 * Appends event lines to Eventlog.dat under the TankPumpInventory\Log folder of the directory
 * given by ClsAppInfo, and on request also inserts the event into the EventLog table of the log
 * database. WriteToEventlog is the entry point: it filters repeats, writes the file line and only
 * then calls SqlInsert, which stamps the row with a value from getAydate. Failures are swallowed
 * throughout, and only getAydate reports its own to ErrorLogger.
 */
using System;
using System.IO;
using System.Data.SqlClient;

namespace AutoUpdate
{
    //**************************************************************

    class ClsEventLog
    {
        string agasdir = null;
        string fileName;
        string filePath;
        string strUid;
        string strPwd;
        string strSqlServer;
        string strDatabaselog;
        string prevlog;
        /// <summary>
        /// ErrorLogger builds a ClsAppInfo of its own, so the config files are read twice for each
        /// ClsEventLog.
        /// </summary>
        ClsAppInfo clsInfo = new ClsAppInfo();
        ErrorLogger Errorlog = new ErrorLogger();

        // ==========================================================

        public ClsEventLog()
        {
            try
            {
                agasdir = clsInfo.outagasdir;
                fileName = agasdir + "\\TankPumpInventory\\Log\\Eventlog.dat";
                filePath = agasdir;
                strUid = clsInfo.outuid;
                strPwd = clsInfo.outpwd;
                strSqlServer = clsInfo.outSrvname;
                strDatabaselog = clsInfo.outstrDatbaseLog;
            }
            catch
            {
            }
        }

        //*********************************************************

        public void WriteToEventlog(string Description, string Comment, string flag, bool sqlinsert = false)
        {
            try
            {
                // Nothing is logged unless Eventlog.dat already exists, because the file is never
                // created here; without it, no SQL insert happens either.
                if (File.Exists(fileName))
                {
                    // Only an immediate repeat of the same Description plus Comment is skipped,
                    // per instance. prevlog is updated before the write, so a repeat right after a
                    // failed write is skipped too.
                    if (prevlog != Description + Comment)
                    {
                        prevlog = Description + Comment;

                        using (FileStream fs = new FileStream(fileName, FileMode.Append,
                                  FileAccess.Write, FileShare.ReadWrite))
                        {

                            StreamWriter sw = new StreamWriter(fs);
                            // The date here is day-first, while getAydate parses a year-first
                            // string of its own.
                            sw.WriteLine(DateTime.Now.ToString("dd/MM/yyyy,HH:mm:ss") + "; CalvaLor: " + Description + ";" + Comment);
                            sw.Close();
                            fs.Close();
                        }

                        if (sqlinsert)
                        {
                            SqlInsert(Description, Comment, flag);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        //*********************************************************

        private void SqlInsert(string Description, string Comment, string flag)
        {
            SqlConnection myConnection = null;
            try
            {
                myConnection = new SqlConnection("user id = " + strUid +
                                                    ";" + "password = " + strPwd + ";" +
                                                    "server=" + strSqlServer + ";" +
                                                    "Trusted_Connection=yes;" +
                                                    "database=" + strDatabaselog + ";" +
                                                    "connection timeout=30");
                myConnection.Open();
                int aydate = getAydate(DateTime.Now);
                // Id is always '3' and Status always 1. Time comes from the SQL server's clock
                // through getdate(), while AYDate comes from the local clock, so the two can
                // differ. The text values go in as parameters.
                string sql = "INSERT INTO EventLog(Id,Time,Description,Flag,AYDate,Status)" +
                             "VALUES ('3',getdate(),@Description,@Flag,@AYDate," + 1 + " )";

                SqlCommand myCommand = new SqlCommand(sql, myConnection);
                myCommand.Parameters.AddWithValue("@Description", Description + ";" + Comment);
                myCommand.Parameters.AddWithValue("@Flag", flag ?? "");
                myCommand.Parameters.AddWithValue("@AYDate", aydate.ToString());
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
            catch
            {
                // Any failure, including a failed Open, only closes the connection; the event is
                // not retried, and its file line is already written.
                if (myConnection != null) myConnection.Close();
            }
        }

        // ***********************************************************

        private int getAydate(System.DateTime calDate)
        {
            // Packs local time into one integer, allowing 416 days per year and 32 per month so
            // each part has fixed room. For a time 48 years after 1976, in month 3, day 15, at
            // 10:20:30, this gives 48*416*86400 + 3*32*86400 + 15*86400 + 10*3600 + 20*60 + 30 =
            // 1,734,862,830.
            int lresult = 0;
            string strCalDate = calDate.ToString("yyyy/MM/dd HH:mm:ss");

            try
            {
                // The Substring offsets follow the yyyy/MM/dd HH:mm:ss layout above. The int
                // arithmetic is unchecked, so once the year is about 59 years past 1976 the sum
                // wraps past int.MaxValue instead of reaching the catch.
                lresult = (Convert.ToInt32(strCalDate.Substring(0, 4)) - 1976) * 416 * 24 * 3600 +
                            Convert.ToInt32(strCalDate.Substring(5, 2)) * 32 * 24 * 3600 +
                            Convert.ToInt32(strCalDate.Substring(8, 2)) * 24 * 3600 +
                            Convert.ToInt32(strCalDate.Substring(11, 2)) * 3600 +
                            Convert.ToInt32(strCalDate.Substring(14, 2)) * 60 +
                            Convert.ToInt32(strCalDate.Substring(17, 2));
            }
            catch (Exception e)
            {
                // -999 marks a time string that did not parse, and it is then stored like any
                // other AYDate.
                lresult = -999;
                Errorlog.WriteToErrorLog("getAydate", e.Message, e.StackTrace, e.Source);
            }

            return lresult;
        }
        //==========================================================
    }
}

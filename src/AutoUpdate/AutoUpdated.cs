/*
 * Keeps several installed programs in step with a package that arrives either by FTP download or
 * through a TCP server, then copies changed files into place and restarts them. The constructor
 * reads all paths and credentials from ClsAppInfo, registers the executable in the Windows Run
 * key, picks FTP or TCP mode from urlinit and starts a one-second timer. tmrscan_Tick schedules
 * checks through DownloadUpdatedtxt, and once a package is unzipped it steps separate update flows
 * for Agas (warmupdateprogress), AutoSendMail, AgasApiCloud and S3M (S3MUpdatedProgress). Progress
 * is shared through a two-character UpdatedProgress value in the Flag table and its mirror file
 * updatedprogress.txt: the first character belongs to Agas and the second to S3M, and the code
 * writes 1 when asking, reads 3 as permission, and writes 7 while copying, 6 after failure and 9
 * after S3M success. The Agas install runs on a background thread, so that path changes the label
 * through SetText.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Net;

using System.Data.SqlClient;
using Ionic.Zip;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Collections;
namespace AutoUpdate
{
    public partial class AutoUpdated : Form
    {
        /// <summary>
        /// Every path, process name and SQL setting below is copied out of clsinfo in the
        /// constructor; the two loggers receive each routine message and each caught exception, and
        /// uflag is passed as the code for routine event entries.
        /// </summary>
        ClsAppInfo clsinfo = new ClsAppInfo();
        ClsEventLog Eventlog = new ClsEventLog();
        ErrorLogger Errorlog = new ErrorLogger();
        /// <summary>
        /// Fields of the downloaded index file split on '|': index 0 is the base URL and index 1
        /// the package file name passed to downloadfile, and indexes 2 to 9 are timestamp and size
        /// pairs read by CheckCalvaLor and CheckEmailUpdated. Completed clears and replaces it.
        /// </summary>
        public static List<string> info = new List<string>();
        /// <summary>
        /// Filled by ReadFtpInfo from init.txt and handed to WebClient as NetworkCredential for
        /// every download.
        /// </summary>
        string strFtpuser;
        string strFtppass;

        /// <summary>
        /// urlinit doubles as the mode switch: the exact value "tcp" selects TCP mode, otherwise it
        /// is the FTP base URL. In TCP mode fileinit is parsed as the listening port; in FTP mode
        /// it is the index file name appended to urlinit.
        /// </summary>
        string urlinit;
        string fileinit;
        string agasdir;

        string agaslogdir;
        string resourceDownloadFolder;
        string resourceDownloadHandle;
        string resourceDownloadFolderUnzip;
        string AutoSendMaildir;
        string strFileUpdated;
        string strFileDownload;
        string filenamedownload;

        /// <summary>
        /// ReadTxt keeps its result in this field, so when the file is missing the call returns
        /// whatever the previous ReadTxt call left here.
        /// </summary>
        string resultReadtxt;

        /// <summary>
        /// These flags hold the last result of the helper with the matching name; being fields,
        /// their values persist between calls and are shared by every caller, including the
        /// background thread started by bColdUpdate.
        /// </summary>
        bool bresult;
        bool bResultIsProcessOpen = false;
        bool bresultCopyAgasLog;
        bool bcheckagas;
        bool startupdated;
        bool UnzipResult;
        bool startApp;
        bool bResultColdUpdate;
        bool bresultkillprocess;
        bool bresultCopyAgasFile;
        bool bResultCopyFolder;
        bool bReadFtpInfo;
        bool bresultCopyAgasTools;
        bool bcheckemail;
        bool startEmailUpdated;
        bool bcheckProcessAgasEnd;
        /// <summary>
        /// Counts timer ticks, so at the 1000 ms interval it counts seconds since start or since
        /// the last scheduled check; it is reset at 1800 and whenever TCP data is reported.
        /// </summary>
        long indextimer;
        string Srvname;
        string uid;
        string pwd;
        string strdatabaseconfig;
        string strdatabaselog;
        string TypeofUpdate;

        string strProcessName;
        string strEmailProcess;
        /// <summary>
        /// Code passed as the third argument of routine event log entries; entries about Agas
        /// permission and results use the separate codes 4002 to 4005.
        /// </summary>
        const string uflag = "500";
        const string WarmUpdate = "WarmUpdate";
        /// <summary>
        /// When true, the Agas flow skips the permission handshake: stage 1 jumps straight to stage
        /// 3 and stage 3 installs without waiting for the file flag. Set by BtbColdUpdated_Click
        /// and by the constructor when Agas is not running on restart.
        /// </summary>
        bool b_ChopheptatAgas;
        /// <summary>
        /// Mirror file of the UpdatedProgress flag; the constructor seeds it and stages 2 and 3
        /// plus the install paths rewrite it.
        /// </summary>
        string updateprogresstxtpath;
        /// <summary>
        /// đường dẫn file cho phép cập nhật WarmUpdate
        /// </summary>
        string warmupdateprogress;
        /// <summary>
        /// Scratch holder for the last flag read; every block that uses it sets it back to ""
        /// afterwards so the next tick reads a fresh value.
        /// </summary>
        string strFlagUpdated;
        /// <summary>
        /// 1: Ftp; 2: Tcp
        /// </summary>
        int UpdateMode;
        string S3M;
        string S3Mdir;
        string strS3MProcess;
        /// <summary>
        /// Flag for S3M updated
        /// </summary>
        string S3MUpdatedProgress;
        /// <summary>
        /// Armed together with S3MUpdatedProgress = "1" after a package is unzipped; tmrscan_Tick
        /// clears it when the S3M flow reaches stage 5.
        /// </summary>
        bool startS3MUpdated;
        /// <summary>
        /// Set true only for the duration of the bColdAgasApiUpdate call in tmrscan_Tick, so the
        /// AgasApiCloud block is not entered again while one run is still in progress.
        /// </summary>
        bool bFlagProcessAgasApiCloudUpdated = false;
        /// <summary>
        /// Set when the second flag character reads 3; S3M stage 3 does nothing until this is true,
        /// and it is reset after each install attempt.
        /// </summary>
        bool b_ChopheptatS3M;

        /// <summary>
        /// AgasApiCloud
        /// </summary>
        string AgasApiCloud;
        string AgasApiClouddir;
        string strAgasApiCloudProcess;
        /// <summary>
        /// Fixed to "AgasApiCloud" in the constructor and used both as the service-name substring
        /// and as the exact process name in bColdAgasApiUpdate.
        /// </summary>
        string strAgasApiCloudServiceName;
        bool startAgasApiCloudUpdated;

        public AutoUpdated()
        {
            InitializeComponent();
            // The designer makes the tray icon visible; it is hidden here at startup.
            notifyAutoUpdate.Visible = false;
            try
            {
                resourceDownloadFolder = clsinfo.outresourceDownloadFolder;
                resourceDownloadHandle = clsinfo.outresourceDownloadHandle;
                resourceDownloadFolderUnzip = clsinfo.outresourceDownloadFolderUnzip;
                uid = clsinfo.outuid;
                pwd = clsinfo.outpwd;
                Srvname = clsinfo.outSrvname;
                strdatabaseconfig = clsinfo.outstrDatabaseConfig;
                strdatabaselog = clsinfo.outstrDatbaseLog;
                urlinit = clsinfo.outurlinit;
                fileinit = clsinfo.outfileinit;
                agasdir = clsinfo.outagasdir;
                agaslogdir = clsinfo.outagaslogdir;
                // Location of the flag mirror file, built by plain concatenation onto agasdir.
                updateprogresstxtpath = agasdir + @"\TankPumpInventory\Files\updatedprogress.txt";
                strProcessName = clsinfo.outstrProcessname;
                strFileUpdated = clsinfo.outstrFileUpdated;
                strFileDownload = clsinfo.outstrFileDownload;
                AutoSendMaildir = clsinfo.outAutoSendMaildir;
                strEmailProcess = clsinfo.outstrEmailProcess;

                S3Mdir = clsinfo.outS3Mdir;
                strS3MProcess = clsinfo.outstrS3MProcess;

                AgasApiClouddir = clsinfo.outGaldevioApiClouddir;
                strAgasApiCloudProcess = clsinfo.outstrGaldevioApiCloudProcess;
                strAgasApiCloudServiceName = "AgasApiCloud";
                // Hands resourceDownloadFolder to ServerMulTcp through its static path before any
                // server instance is created below.
                ServerMulTcp.path = resourceDownloadFolder;
                // A 1000 ms interval makes indextimer a seconds counter, so the 10 and 1800
                // thresholds in tmrscan_Tick are seconds.
                tmrscan.Interval = 1000;
                tmrscan.Enabled = true;
                // Writetxt only overwrites a file that already exists, so creating the file here
                // with "99" is what lets later flag writes land; it also gives the first ReadTxt
                // two characters.
                if (!File.Exists(updateprogresstxtpath))//tao file cho phep AGAS cp.
                {
                    using (StreamWriter writer = File.CreateText(updateprogresstxtpath))
                    {
                        writer.WriteLine("99");
                    }
                }
                // startApp makes tmrscan_Tick run one check at indextimer 10, about ten seconds
                // after start; TypeofUpdate is always WarmUpdate, the only case the tick handles.
                startApp = true;
                TypeofUpdate = WarmUpdate;
                Eventlog.WriteToEventlog("Khoi dong chuong trinh AgasUpdate", "", uflag);
                lblinfo.Text = @"Khoi dong chuong trinh CalvaLor";
                try
                {
                    // Deletes the Run value for this product name and writes it again with the
                    // current executable path, so the entry points at wherever the program now
                    // runs from. The empty try blocks add nothing.
                    if (RemoveFromStartup(Application.ProductName, null))
                    {
                        try
                        {
                        }
                        catch (Exception ex)
                        {
                            Errorlog.WriteToErrorLog("Properties", ex.Message, ex.StackTrace, ex.Source);
                        }
                    }
                    if (RunOnStartup(Application.ProductName, Application.ExecutablePath))
                    {
                        try
                        {
                        }
                        catch (Exception ex)
                        {
                            Errorlog.WriteToErrorLog("Properties", ex.Message, ex.StackTrace, ex.Source);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Errorlog.WriteToErrorLog("Properties", ex.Message, ex.StackTrace, ex.Source);
                }
                // TCP mode: the port comes from fileinit and falls back to 2015 when parsing
                // fails. The ServerMulTcp constructor runs on a background thread, which keeps it
                // off the UI thread and does not keep the process alive at exit.
                if (urlinit == "tcp")
                {
                    Thread startpage = new Thread(new ThreadStart(() =>
                    {
                        int nport = 2015;
                        try
                        {
                            nport = int.Parse(clsinfo.outfileinit);
                        }
                        catch(Exception ex)
                        {
                            Errorlog.WriteToErrorLog("port tcp config",ex.Message, ex.StackTrace, ex.Source);
                        }
                        ServerMulTcp server = new ServerMulTcp(nport);
                    }));
                    startpage.IsBackground = true;// close cac Thread chay ngam
                    startpage.Start();
                    UpdateMode = 2;
                    lblinfo.Text = @"Khoi dong CalvaLor-EgasSync";
                    Eventlog.WriteToEventlog("CalvaLor with tcp", "", uflag);
                }
                else
                {
                    UpdateMode = 1;
                    Eventlog.WriteToEventlog("CalvaLor with ftp", "", uflag);
                    lblinfo.Text = @"Khoi dong CalvaLor-Ftp";
                }
                // Only FTP mode needs credentials; if init.txt cannot be read startup still
                // continues, with messages logged and shown in the label.
                if (UpdateMode == 1)
                {
                    if (ReadFtpInfo(Application.StartupPath + @"\init.txt") != true)
                    {
                        Eventlog.WriteToEventlog("Khong doc duoc thong tin Server download", "", uflag);
                        lblinfo.Text = @"Kiem tra lai tai khoan file init.txt";
                        Eventlog.WriteToEventlog("kiem tra file init.txt ", "", uflag);
                    }
                }
                // Resumes an Agas update after a restart. A first character of 3 or 5 puts the
                // flow straight into stage 3; for 5 both branches do the same except that
                // b_ChopheptatAgas is set only when no process named strProcessName is running,
                // which lets stage 3 install at once.
                strFlagUpdated = ReadTxt(updateprogresstxtpath);//doc file khong can tiep tuc xu ly file Web
                if (strFlagUpdated != "")
                {
                    // Indexing [0] is covered by the non-empty check above; the mirror file was
                    // seeded with two characters.
                    if (strFlagUpdated[0].ToString() == "3")
                    {
                        startupdated = true;
                        TypeofUpdate = WarmUpdate;
                        warmupdateprogress = "3";
                        if (IsProcessOpen(strProcessName) != true)
                        {
                            b_ChopheptatAgas = true;
                        }
                    }
                    if (strFlagUpdated[0].ToString() == "5")
                    {
                        startupdated = true;
                        if (IsProcessOpen(strProcessName))
                        {
                            TypeofUpdate = WarmUpdate;
                            warmupdateprogress = "3";
                        }
                        else
                        {
                            TypeofUpdate = WarmUpdate;
                            warmupdateprogress = "3";
                            b_ChopheptatAgas = true;
                        }

                    }
                }
                strFlagUpdated = "";
            }
            catch (Exception ex)
            {
                Errorlog.WriteToErrorLog("Public AutoUpdated", ex.Message, ex.StackTrace, ex.Source);
            }
        }

        private void AutoUpdated_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancelling every close keeps the form alive; Application.Exit also raises
            // FormClosing, which is why the exit handlers follow it with Environment.Exit.
            e.Cancel = true;
        }
        /// <summary>
        /// Runs once per second on the UI thread. It first decides whether to start a check, then
        /// advances the Agas, AutoSendMail, AgasApiCloud and S3M flows in that order. Any exception
        /// is logged and the next tick starts afresh.
        /// </summary>
        private void tmrscan_Tick(object sender, EventArgs e)
        {
            try
            {
                indextimer++;
                // Scheduled check: after 1800 ticks, 30 minutes at one per second, the counter
                // goes back to 0 and DownloadUpdatedtxt runs.
                if (indextimer >= 1800)//tổng thời gian là 1800s cập nhật một lần theo thời gian cho phép
                {
                    indextimer = 0;
                    DownloadUpdatedtxt(UpdateMode);
                }
                // One-time startup check: fires when the counter reaches 10 and then clears
                // startApp; the manual buttons also clear startApp, so after a manual check this
                // one is skipped.
                if (startApp)
                {

                    if (indextimer == 10)
                    {
                        startApp = false;
                        DownloadUpdatedtxt(UpdateMode);
                    }
                }
                // ServerMulTcp.receiveFromEgas is a static flag set outside this form; it is
                // cleared here first, then the 30-minute counter restarts and a check runs right
                // away.
                if (ServerMulTcp.receiveFromEgas)
                {
                    ServerMulTcp.receiveFromEgas = false;
                    indextimer = 0;
                    DownloadUpdatedtxt(UpdateMode);
                }
                if (startupdated)// kiểm tra tới thời điểm cập nhật hay chua.
                {
                    switch (TypeofUpdate)//kiểu cập nhật
                    {
                        case WarmUpdate:
                            #region
                            switch (warmupdateprogress)//tiến trình cập nhật
                            {
                                // Stage 1: only a newer unzipped Agas.exe continues. With the
                                // permission flag already set it jumps to stage 3; otherwise it
                                // asks for permission by writing 1 as the first flag character,
                                // keeping the second, and moves to stage 2. Example: a stored "59"
                                // becomes "19". A blank database read leaves the stage at 1 so the
                                // next tick retries.
                                case "1":
                                    if (CompareTwoFileIsDifferrent(resourceDownloadFolderUnzip + @"\Agas\Agas.exe", agasdir + @"\Agas.exe"))
                                    {
                                        if (b_ChopheptatAgas)//bat khi cap nhat warm
                                        {
                                            warmupdateprogress = "3";
                                        }
                                        else
                                        {
                                            Eventlog.WriteToEventlog("Co file cap nhat Agas moi", "", "4002", true);
                                            lblinfo.Text = @"Thong bao cap nhat den nguoi dung";
                                            strFlagUpdated = ReadFlagUpdatedProgress();//cap nhat khi egas cho phep
                                            if (strFlagUpdated != "")
                                            {
                                                // ReadFlagUpdatedProgress pads a one-character value
                                                // with "9", so any non-empty result has the index 1
                                                // used below.
                                                if (strFlagUpdated[0].ToString() != "1")
                                                {
                                                    if (SetFlagUpdatedProgress("1" + strFlagUpdated[1].ToString()))//cho phep cap nhat
                                                    {
                                                        warmupdateprogress = "2";
                                                    }
                                                }
                                                else
                                                {
                                                    warmupdateprogress = "2";
                                                }
                                            }
                                            strFlagUpdated = "";
                                        }
                                    }
                                    else
                                    {
                                        Eventlog.WriteToEventlog("Khong co ban cap nhat Agas moi", "", uflag);
                                        lblinfo.Text = @" Khong co ban cap nhat Agas moi";
                                        if (bColdUpdate())
                                        {
                                            startupdated = false;
                                            warmupdateprogress = "5";
                                        }
                                    }
                                    break;
                                // Stage 2 polls the database only when indextimer % 3 is 1, ticks
                                // 1, 4, 7 and so on; the S3M poll uses remainder 2, so the two
                                // polls fall on different ticks.
                                case "2":
                                    if (indextimer % 3 == 1)
                                    {
                                        strFlagUpdated = ReadFlagUpdatedProgress();//doc tien trinh cho phep cap nhat Agas
                                        if (strFlagUpdated != "")
                                        {
                                            // A first character of 3 is taken as permission: it is
                                            // copied into the mirror file, keeping the S3M
                                            // character, and the flow moves to stage 3.
                                            if (strFlagUpdated[0].ToString() == "3")
                                            {
                                                Eventlog.WriteToEventlog("Egas cho phep cap nhat", "", "4003", true);
                                                Writetxt(updateprogresstxtpath, "3" + strFlagUpdated[1].ToString());
                                                warmupdateprogress = "3";
                                            }
                                        }
                                        strFlagUpdated = "";
                                    }
                                    break;
                                // Stage 3 installs in one of two ways: the mirror file's first
                                // character reads 5, or the flow is still at stage 3 and either
                                // permission was preset or no process named exactly "Agas" is
                                // running. bColdUpdate returns as soon as its thread starts, so
                                // stage 5 is set before the install finishes.
                                case "3":
                                    strFlagUpdated = ReadTxt(updateprogresstxtpath);
                                    if (strFlagUpdated != "")
                                    {
                                        if (strFlagUpdated[0].ToString() == "5")
                                        {
                                            Eventlog.WriteToEventlog("Tien hanh cap nhat", "-All Pump is idle", uflag);
                                            lblinfo.Text = @"All pumps are idle";
                                            if (bColdUpdate())
                                            {
                                                startupdated = false;
                                                warmupdateprogress = "5";
                                                b_ChopheptatAgas = false;
                                            }
                                        }
                                    }
                                    strFlagUpdated = "";
                                    if (warmupdateprogress == "3" && (b_ChopheptatAgas || IsProcessOpen("Agas") != true))
                                    {
                                        Eventlog.WriteToEventlog("Tien hanh cap nhat", "-Cho phep tat Agas -Agas was power off", uflag);
                                        lblinfo.Text = @"Cho phep tat Agas";
                                        if (bColdUpdate())
                                        {
                                            startupdated = false;
                                            warmupdateprogress = "5";
                                            b_ChopheptatAgas = false;
                                        }

                                    }
                                    break;
                                default:
                                    break;
                            }
                            #endregion
                            break;
                        default:
                            break;
                    }
                }
                // bColdEmailUpdate returns true unless an exception escapes, so this normally
                // makes a single attempt per package.
                if (startEmailUpdated)// kiểm tra tới thời điểm cập nhật hay chua.
                {
                    if (bColdEmailUpdate())
                    {
                        startEmailUpdated = false;
                    }
                }//end startEmailUpdated
                // startAgasApiCloudUpdated is set only by Completed_for_Tcp, so this block runs
                // after TCP packages.
                if (startAgasApiCloudUpdated &&(!bFlagProcessAgasApiCloudUpdated))// kiểm tra tới thời điểm cập nhật hay chua.
                {
                    bFlagProcessAgasApiCloudUpdated = true;
                    if (bColdAgasApiUpdate())
                    {
                        startAgasApiCloudUpdated = false;
                    }
                    bFlagProcessAgasApiCloudUpdated = false;
                }
                // S3M stage 1: CompareFileUpdated lists changed KTMS files; when any exist,
                // permission is requested on the second flag character, keeping the first.
                // Example: "39" becomes "31". An empty list ends the flow at stage 5.
                if (startS3MUpdated)// kiểm tra tới thời điểm cập nhật hay chua.
                {
                    switch (S3MUpdatedProgress)//tiến trình cập nhật
                    {
                        case "1":
                            if (CompareFileUpdated(S3Mdir, resourceDownloadFolderUnzip + @"\KTMS\") != "")
                            {
                                if (b_ChopheptatS3M)//bat khi cap nhat Mis
                                {
                                    S3MUpdatedProgress = "3";
                                }
                                else
                                {
                                    Eventlog.WriteToEventlog("Co file cap nhat S3M moi", "", "4002");
                                    strFlagUpdated = ReadFlagUpdatedProgress();//cap nhat khi egas cho phep
                                    if (strFlagUpdated != "")
                                    {
                                        if (strFlagUpdated[1].ToString() != "1")
                                        {
                                            if (SetFlagUpdatedProgress(strFlagUpdated[0].ToString() + "1"))//cho phep cap nhat
                                            {
                                                S3MUpdatedProgress = "2";
                                            }
                                        }
                                        else
                                        {
                                            S3MUpdatedProgress = "2";
                                        }
                                    }
                                    strFlagUpdated = "";
                                }
                            }
                            else
                            {
                                startS3MUpdated = false;
                                S3MUpdatedProgress = "5";
                                Eventlog.WriteToEventlog("Khong co ban cap nhat S3M moi", "", uflag);
                            }
                            break;
                        // Polls on ticks where indextimer % 3 is 2; a second character of 3 is
                        // mirrored to the file, sets b_ChopheptatS3M and moves to stage 3.
                        case "2":
                            if (indextimer % 3 == 2)
                            {
                                strFlagUpdated = ReadFlagUpdatedProgress();//doc tien trinh cho phep cap nhat S3M
                                if (strFlagUpdated != "")
                                {
                                    if (strFlagUpdated[1].ToString() == "3")
                                    {
                                        Eventlog.WriteToEventlog("Egas cho phep cap nhat S3M", "", "4003");
                                        Writetxt(updateprogresstxtpath, strFlagUpdated[0].ToString() + "3");
                                        S3MUpdatedProgress = "3";
                                        b_ChopheptatS3M = true;
                                    }
                                }
                                strFlagUpdated = "";
                            }
                            break;
                        // Stage 3 installs synchronously on the UI thread. On success the flow
                        // ends at 5; on failure it returns to stage 1, which asks for permission
                        // again, so a failing install repeats the handshake instead of retrying at
                        // once.
                        case "3":
                            if (b_ChopheptatS3M)//bat khi cap nhat Mis
                            {
                                Eventlog.WriteToEventlog("Tien hanh cap nhat", "-Cho phep tat S3M", uflag);
                                lblinfo.Text = @"Cho phep tat S3M";
                                if (bColdS3MUpdate())
                                {
                                    startS3MUpdated = false;
                                    S3MUpdatedProgress = "5";
                                    b_ChopheptatS3M = false;
                                    lblinfo.Text = @"Cap nhat KTMS Thanh Cong";
                                }
                                else
                                {
                                    S3MUpdatedProgress = "1";
                                    b_ChopheptatS3M = false;
                                    lblinfo.Text = @"Cap nhat KTMS Lai";
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }//end startS3MUpdated
            }
            catch (Exception ex)
            {
                Errorlog.WriteToErrorLog("TmrScan", ex.Message, ex.StackTrace, ex.Source);
            }
        }
        #region Kill & IsProcessOpen
        /// <summary>
        /// xoá chương trình trong bộ nhớ tạm
        /// </summary>
        private bool killprocess(string processname)//"firefox"
        {
            // Kills every process whose name matches exactly, without the .exe extension, waiting
            // for each to exit. No match returns true; an exception stops the loop, leaving later
            // matches running, and returns false.
            bool bresultkillprocess = true;
            try
            {
                Process[] p = Process.GetProcessesByName(processname);
                foreach (Process pr in p)
                {
                    pr.Kill();
                    pr.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                bresultkillprocess = false;
                Errorlog.WriteToErrorLog("KillProcess", ex.Message, ex.StackTrace, ex.Source);
            }
            return bresultkillprocess;
        }
        /// <summary>
        /// kiểm tra tên chương trình có mở hay ko
        /// </summary>
        private bool IsProcessOpen(string name)
        {
            // Exact, case-sensitive match on ProcessName across all processes; the loop does not
            // stop at the first hit. A failure while listing processes reports false.
            bool bResultIsProcessOpen = false;
            try
            {
                foreach (Process clsProcess in Process.GetProcesses())
                {
                    if (clsProcess.ProcessName == name)
                    {
                        bResultIsProcessOpen = true;
                    }
                }
            }
            catch (Exception ex)
            {
                bResultIsProcessOpen = false;
                Errorlog.WriteToErrorLog("IsProcessOpen", ex.Message, ex.StackTrace, ex.Source);
            }
            return bResultIsProcessOpen;
        }
        private bool killprocess1(string processname)//"firefox"
        {
            // Substring version of killprocess that spares processes named CalvaLor and
            // AgasTemperature; the result goes into the shared bresultkillprocess field.
            bresultkillprocess = true;
            try
            {
                foreach (Process pr in Process.GetProcesses())
                {
                    if (pr.ProcessName.Contains(processname) && pr.ProcessName != "CalvaLor" && pr.ProcessName != "AgasTemperature")
                    {
                        pr.Kill();
                        pr.WaitForExit();
                    }
                }
            }
            catch (Exception ex)
            {
                bresultkillprocess = false;
                Errorlog.WriteToErrorLog("KillProcess", ex.Message, ex.StackTrace, ex.Source);
            }
            return bresultkillprocess;
        }
        private bool IsProcessOpen1(string name)
        {
            // Substring version of IsProcessOpen with the same two exclusions, writing the shared
            // bResultIsProcessOpen field.
            bResultIsProcessOpen = false;
            try
            {
                foreach (Process clsProcess in Process.GetProcesses())
                {
                    if (clsProcess.ProcessName.Contains(name) && clsProcess.ProcessName != "CalvaLor" && clsProcess.ProcessName != "AgasTemperature")
                    {
                       bResultIsProcessOpen = true;
                    }
                }
            }
            catch (Exception ex)
            {
                bResultIsProcessOpen = false;
                Errorlog.WriteToErrorLog("IsProcessOpen", ex.Message, ex.StackTrace, ex.Source);
            }
            return bResultIsProcessOpen;
        }
        #endregion
        #region checkupdated
        /// <summary>
        /// đọc file autoupdated.txt
        /// </summary>
        private List<string> ReadUpdatedtxt(string path)
        {
            // The local list hides the static info field. The whole file is split on '|' and empty
            // pieces are kept, so positions stay fixed; a missing file gives an empty list.
            List<string> info = new List<string>();
            try
            {
                if (File.Exists(path))
                {
                    string readText = File.ReadAllText(path);
                    string[] value = readText.Split('|');
                    foreach (var item in value)
                    {
                        info.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Errorlog.WriteToErrorLog("ReadUpdatedtxt", ex.Message, ex.StackTrace, ex.Source);
            }
            return info;
        }
        private bool Writetxt(string paths, string value)
        {
            // Replaces the whole content only when the file already exists; a missing file is left
            // missing and the method still returns true.
            bool result;
            try
            {
                result = true;
                if (File.Exists(paths))
                {
                    File.WriteAllText(paths, value);
                }
            }
            catch (Exception ex)
            {
                result = false;
                Errorlog.WriteToErrorLog("SetUpdatedProgress", ex.Message, ex.StackTrace, ex.Source);
            }
            return result;
        }
        private string ReadTxt(string paths)
        {
            try
            {
                // All lines are joined with no separator, so a file holding "3" and "9" on two
                // lines reads as "39".
                if (File.Exists(paths))
                {
                    resultReadtxt = "";
                    string[] value = File.ReadAllLines(paths);
                    for (int i = 0; i < value.Length; i++)
                    {
                        resultReadtxt += value[i];
                    }
                }
            }
            catch (Exception ex)
            {
                resultReadtxt = "";
                Errorlog.WriteToErrorLog("ReadTxt", ex.Message, ex.StackTrace, ex.Source);
            }
            return resultReadtxt;
        }
        /// <summary>
        /// Signature SetText uses to marshal itself onto the control's UI thread.
        /// </summary>
        delegate void SetTextCallback(Control ctrl, string text);
        /// <summary>
        /// xử lý downloadfile
        /// </summary>
        /// <param name="furl"> đường dẫn nguồn ftp</param>
        /// <param name="dfile">file</param>
        /// <param name="destination">folder tại máy nhận</param>
        /// <returns></returns>
        private string downloadfile(string furl, string dfile, string destination)
        {
            // Both the URL and the local path are plain concatenations, so furl must end with '/'
            // and destination with a backslash. The whole file is downloaded into memory before
            // being written.
            string sourcefile = destination + dfile;
            string ftpurl = furl + dfile;
            try
            {
                using (WebClient request = new WebClient())
                {
                    request.Credentials = new NetworkCredential(strFtpuser, strFtppass);
                    byte[] fileData = request.DownloadData(ftpurl);

                    using (FileStream file = File.Create(sourcefile))
                    {
                        file.Write(fileData, 0, fileData.Length);
                        file.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed download returns null and skips Completed; the callers store that null
                // in filenamedownload.
                dfile = null;
                Errorlog.WriteToErrorLog("DownloadFile", ex.Message, ex.StackTrace, ex.Source);
            }
            // Completed runs synchronously before this returns, so downloading the index file can
            // lead, inside Completed, to downloading the package and unzipping it within the same
            // call chain.
            if (dfile != null)
            {
                Completed(dfile);
            }
            return dfile;
        }

        /// <summary>
        /// thu tuc kiem tra co phai ban cập nhật hay ko
        /// </summary>
        private bool CheckCalvaLor(List<string> data)
        {
            try
            {
                // Pairs in data: [2]/[3] are the stamp and size for Agas.exe, [4]/[5] for
                // Tools.exe, [6]/[7] for Agas.aspx. A file counts as updated when its local copy
                // is missing, or when the remote stamp exceeds the local getAydate stamp by more
                // than 3600 and the sizes differ. Checking stops at the first hit. Example: remote
                // 1000000 against local 995000 with sizes 2050 and 2048 gives true.
                bcheckagas = false;
                // check AGAS
                if (File.Exists(agasdir + @"\Agas.exe"))// kiểm tra sự tồn tại của file Agas
                {
                    DateTime dt = File.GetLastWriteTime(agasdir + @"\Agas.exe");// ngày sửa gần nhất của file Agas
                    long fileSize = new FileInfo(agasdir + @"\Agas.exe").Length;// kích thước file Agas
                    //Compare 2 files
                    if (Convert.ToInt32(data[2]) - getAydate(dt) > 3600)
                    {
                        if (!(fileSize == Convert.ToInt64(data[3])))
                        {
                            bcheckagas = true;
                            Eventlog.WriteToEventlog("Co file Agas moi", "", uflag);
                            lblinfo.Text = "Co file Calvalor";
                        }
                        else
                        {
                            Eventlog.WriteToEventlog("No have updated. Size is equal", "", uflag);
                            lblinfo.Text = "No have updated. Size is equal";
                        }
                    }
                    else
                    {
                        lblinfo.Text = "Khong co file cap nhat moi hoac da cap nhat roi";
                    }
                }
                else
                {
                    bcheckagas = true;
                }
                //check Tools
                if (!bcheckagas)
                {
                    if (File.Exists(agasdir + @"\Tools.exe"))// kiểm tra sự tồn tại của file Tools
                    {
                        DateTime dt = File.GetLastWriteTime(agasdir + @"\Tools.exe");// ngày sửa gần nhất của file Tools
                        long fileSize = new FileInfo(agasdir + @"\Tools.exe").Length;// kích thước file Tools
                        //Compare 2 files
                        if (Convert.ToInt32(data[4]) - getAydate(dt) > 3600)
                        {
                            if (!(fileSize == Convert.ToInt64(data[5])))
                            {
                                bcheckagas = true;
                                Eventlog.WriteToEventlog("Co file AgasTools updated", "", uflag);
                                lblinfo.Text = "Co file AgasTools updated";
                            }
                        }
                    }
                    else
                    {
                        bcheckagas = true;
                    }
                }
                //check file Agas.aspx
                if (!bcheckagas)
                {
                    if (File.Exists(agaslogdir + @"\Agas.aspx"))// kiểm tra sự tồn tại của file agaslogdir
                    {
                        DateTime dt = File.GetLastWriteTime(agaslogdir + @"\Agas.aspx");// ngày sửa gần nhất của file agaslogdir
                        long fileSize = new FileInfo(agaslogdir + @"\Agas.aspx").Length;// kích thước file agaslogdir
                        //Compare 2 files
                        if (Convert.ToInt32(data[6]) - getAydate(dt) > 3600)
                        {
                            if (!(fileSize == Convert.ToInt64(data[7])))
                            {
                                bcheckagas = true;
                                Eventlog.WriteToEventlog("Co file AgasAspx updated", "", uflag);
                                lblinfo.Text = "Co file Agas aspx updated";
                            }
                        }
                    }
                    else
                    {
                        bcheckagas = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // A short list or a non-numeric field throws here, and the check reports no
                // update.
                bcheckagas = false;
                Errorlog.WriteToErrorLog("CheckCalvaLor", ex.Message, ex.StackTrace, ex.Source);
            }
            return bcheckagas;
        }
        private bool CheckEmailUpdated(List<string> data)
        {
            try
            {
                // Uses data[8] and data[9] for AutoSendMail.exe under the same rule as
                // CheckCalvaLor. Completed only guarantees more than three entries, so a shorter
                // list throws and reports false.
                bcheckemail = false;

                if (!bcheckemail)
                {
                    if (File.Exists(AutoSendMaildir + @"\AutoSendMail.exe"))
                    {
                        DateTime dt = File.GetLastWriteTime(AutoSendMaildir + @"\AutoSendMail.exe");
                        long fileSize = new FileInfo(AutoSendMaildir + @"\AutoSendMail.exe").Length;
                        if (Convert.ToInt32(data[8]) - getAydate(dt) > 3600)
                        {
                            if (!(fileSize == Convert.ToInt64(data[9])))
                            {
                                bcheckemail = true;
                                Eventlog.WriteToEventlog("Co file AutoSendMail updated", "", uflag);
                            }
                        }
                    }
                    else
                    {
                        bcheckemail = true;
                    }
                }

            }
            catch (Exception ex)
            {
                bcheckemail = false;
                Errorlog.WriteToErrorLog("CheckAutoSendMailUpdated", ex.Message, ex.StackTrace, ex.Source);
            }
            return bcheckemail;
        }
        #endregion
        /// <summary>
        /// gán Text cho control, gọi qua Invoke khi ở thread khác
        /// </summary>
        private void SetText(Control ctrl, string text)
        {
            // InvokeRequired required compares the thread ID of the
            // calling thread to the thread ID of the creating thread.
            // If these threads are different, it returns true.
            if (ctrl.InvokeRequired)
            {
                // Invoke blocks the calling background thread until the UI thread has set the
                // text.
                SetTextCallback d = new SetTextCallback(SetText);
                ctrl.Invoke(d, new object[] { ctrl, text });
            }
            else
            {
                ctrl.Text = text;
            }
        }
        /// <summary>
        /// giải nén file nhận qua tcp
        /// </summary>
        private void Completed_for_Tcp(string filenamedownload)//download egate
        {
            try
            {
                // Clears the unzip folder first so files from an earlier package cannot take part
                // in the comparisons.
                if (Directory.Exists(resourceDownloadFolderUnzip))
                {
                    delefileinfolder(resourceDownloadFolderUnzip);
                }
                // Expects the received package, named strFileUpdated, in resourceDownloadHandle;
                // without it nothing is armed. The package is unzipped on every call, and the
                // flows themselves decide whether anything changed.
                if (File.Exists(resourceDownloadHandle + "\\" + filenamedownload))// kiểm tra sự tồn tại của file tải.
                {
                    if (!Directory.Exists(resourceDownloadFolderUnzip)) Directory.CreateDirectory(resourceDownloadFolderUnzip);

                    if (unZip(resourceDownloadHandle + "\\" + filenamedownload, resourceDownloadFolderUnzip))
                    {
                        // Arms all four flows. Unlike the FTP path in Completed, this one also
                        // starts the AgasApiCloud update.
                        startupdated = true;
                        warmupdateprogress = "1";
                        Eventlog.WriteToEventlog("Check Calvalor daily","", uflag);
                        startEmailUpdated = true;
                        startS3MUpdated = true;
                        S3MUpdatedProgress = "1";
                        lblinfo.Text = @"Unzip done. Check Calvalor";
                        startAgasApiCloudUpdated = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Errorlog.WriteToErrorLog("Completed_tcp", ex.Message, ex.StackTrace, ex.Source);
            }
        }
        /// <summary>
        /// thu tuc tai file autoupdated.txt
        /// </summary>
        private void DownloadUpdatedtxt(int UpdateMode)
        {
            try
            {
                // The parameter hides the field of the same name; each caller passes the field.
                switch (UpdateMode)
                {
                    case 1:// ftp
                        if (File.Exists(Application.StartupPath + "\\" + fileinit))// kiểm tra sự tồn tại của file autoupdated.txt trong máy trạm
                        {
                            // The old local index file is deleted before the new download.
                            File.Delete(Application.StartupPath + "\\" + fileinit);//xoa file autoupdated.txt trong máy trạm
                        }

                        Eventlog.WriteToEventlog("Downloading file ", urlinit + fileinit, uflag);
                        lblinfo.Text = @"Downloading file " + urlinit + fileinit;
                        filenamedownload = downloadfile(urlinit, fileinit, Application.StartupPath + "\\"); // tải file auotupdated.txt
                        break;
                    case 2://tcp
                        // TCP mode has no index step: the package received by the server is
                        // unpacked directly.
                        Completed_for_Tcp(strFileUpdated);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Errorlog.WriteToErrorLog("DownloadUpdatedtxt", ex.Message, ex.StackTrace, ex.Source);
            }
        }
        //////////////////////////////////////////////////////////////////////////////////////////////
        //start update email
        /// <summary>
        ///  cap nhat chuong trinh AutoSendEmail
        /// </summary>
        private bool bColdEmailUpdate()
        {
            bool result = true;
            try
            {
                // Only runs when the unzipped AutoSendMail.exe is newer by the
                // CompareTwoFileIsDifferrent rule. The results of killing, copying and relaunching
                // are ignored, so the method reports true unless an exception escapes.
                if (CompareTwoFileIsDifferrent(resourceDownloadFolderUnzip + @"\AutoSendMail\AutoSendMail.exe", AutoSendMaildir + @"\AutoSendMail.exe"))
                {
                    if (killprocess(strEmailProcess)) { }
                    if (bCopyAutoSendMail()) { }
                    if (File.Exists(AutoSendMaildir + @"\AutoSendMail.exe"))
                    {
                        if (RemoveFromStartup("AutoSendMail", null))
                        {
                            Eventlog.WriteToEventlog("AutoSendMail Remove From Startup-auto", "", uflag);
                            try
                            {
                            }
                            catch (Exception)
                            {
                            }
                        }
                        // The Run entry is rewritten only when the executable exists after the
                        // copy; its path is AutoSendMaildir joined directly to strEmailProcess.
                        if (RunOnStartup("AutoSendMail", AutoSendMaildir + strEmailProcess))
                        {
                            try
                            {
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else
                    {
                        Eventlog.WriteToEventlog("khong co file AutoSendMail", "", uflag);
                    }

                    if (bRunexe(AutoSendMaildir + @"\AutoSendMail.exe"))
                    {
                        Eventlog.WriteToEventlog("Da xong cap nhat AutoSendMail ", "", uflag);
                    }

                }
            }
            catch (Exception ex)
            {
                result = false;
                Errorlog.WriteToErrorLog("ColdEmailUpdate", ex.Message, ex.StackTrace, ex.Source);
            }
            return result;
        }
        /// <summary>
        /// Cap nhat AutoUpdated
        /// </summary>
        private bool bColdUpdate()
        {
            // Returns true as soon as the worker thread has started; the install runs later, so a
            // true result does not mean the update succeeded.
            bool result;
            try
            {
                Thread CalvaLorThread = new Thread(bColdUpdate1);
                CalvaLorThread.IsBackground = true;
                CalvaLorThread.Start();
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Background install of Agas: mark the flag 7, copy and run Tools.exe, wait for its log,
        /// then stop Agas, copy the package and restart it. Tools.exe and Agas.aspx are then
        /// checked again on their own. Label updates go through SetText because this runs off the
        /// UI thread.
        /// </summary>
        public void bColdUpdate1()
        {

            bResultColdUpdate = true;// co man hinh
            string strFlagUpdated = "";
            try
            {
                if (CompareTwoFileIsDifferrent(resourceDownloadFolderUnzip + @"\Agas\Agas.exe", agasdir + @"\Agas.exe"))
                {
                    strFlagUpdated = ReadFlagUpdatedProgress();
                    // Keeps the S3M character when the flag has two characters; otherwise writes
                    // "7" alone. The database and the mirror file get the same value.
                    if (strFlagUpdated.Length > 1)
                    {
                        if (SetFlagUpdatedProgress("7" + strFlagUpdated[1].ToString())) { }//dang cap nhat
                        if (Writetxt(updateprogresstxtpath, "7" + strFlagUpdated[1].ToString())) { }//dang cap nhat
                    }
                    else
                    {
                        if (SetFlagUpdatedProgress("7")) { }//dang cap nhat
                        if (Writetxt(updateprogresstxtpath, "7")) { }//dang cap nhat
                    }
                    if (bCopyAgasTools())
                    {
                        Eventlog.WriteToEventlog("Copy Agas Tools file done", "", uflag);
                        SetText(lblinfo, "Copy Tools file done");
                    }
                    // run Tools
                    long ayDateStart = getAydate(DateTime.Now);
                    bool bFlag = false;
                    if (bRunexe(agasdir + @"\Tools.exe"))
                    {
                        Eventlog.WriteToEventlog("Run Agas Tools ", "", uflag);
                        SetText(lblinfo, "Run Agas Tools. Vui lòng đợi ...");
                    }
                    string strInfor = "";
                    string[] innfors;
                    bool bResultRunTools = false;
                    // The loop has no pause, so it re-reads the log continuously until a fresh log
                    // appears, more than 90 units pass (90 seconds within the same day) or an
                    // exception occurs.
                    while (!bFlag)
                    {
                        try
                        {
                            // The log path is agasdir joined directly to "LogTools.txt", the same
                            // way bCopyAgasTools builds the Tools.exe path.
                            if (bCheckFileComplete(agasdir + "LogTools.txt", ayDateStart, ref strInfor))
                            {
                                Eventlog.WriteToEventlog("Run Agas Tools.Result: "+strInfor, "", uflag);
                                innfors = strInfor.Split('|');
                                if (innfors.Length > 0)
                                {
                                    // An empty first '|' field means success. Example: "|3 rows"
                                    // passes, while "Invalid object|..." fails and its first field
                                    // is logged.
                                    if (innfors[0] == "")
                                    {
                                        bResultRunTools = true;
                                    }
                                    else
                                    {
                                        Eventlog.WriteToEventlog("Run Agas Tools Fail. Script Exception. " + innfors[0], "", uflag);
                                    }
                                }
                                bFlag = true;
                                break;
                            }
                            else
                            {
                                if (getAydate(DateTime.Now) - ayDateStart > 90)
                                {
                                    Eventlog.WriteToEventlog("Run Agas Tools Fail. Too long > 90s!", "", uflag);
                                    bFlag = true;
                                    break;
                                }
                            }
                        }
                        catch (Exception ex )
                        {
                            bFlag = true;
                            Eventlog.WriteToEventlog("Run Agas Tools Fail!"+ex.Message, "", uflag);
                            break;
                        }
                    }

                    if (bResultRunTools)
                    {
                        // Two one-second sleeps before stopping Agas.
                        for (int i = 0; i < 2; i++)
                        {
                            Thread.Sleep(1000);//đợi cập nhập xong
                        }
                        Eventlog.WriteToEventlog("Run Agas Tools Success!", "", uflag);
                        // Both "agas" and strProcessName are killed, and the check after it tests
                        // both casings because IsProcessOpen compares names exactly.
                        if (killprocess("agas")) { }//kill all Agas.exe in Processes
                        if (killprocess(strProcessName)) { }
                        if (IsProcessOpen("agas") || IsProcessOpen("Agas"))
                        {
                            Eventlog.WriteToEventlog("Loi cap nhat Agas", "", "4005", true);
                            bcheckProcessAgasEnd = false;
                        }
                        else
                        {
                            bcheckProcessAgasEnd = true;
                        }
                        // The package folder is copied only once no Agas process remains;
                        // otherwise nothing is copied and Agas is not restarted.
                        if (bcheckProcessAgasEnd)
                        {
                            if (bCopyAgasFile())
                            {
                                Eventlog.WriteToEventlog("Copy Agas file done", "", uflag);
                                SetText(lblinfo, "Copy Agas file done");
                            }
                            bcheckProcessAgasEnd = false;
                            if (bRunexe(agasdir + @"\Agas.exe"))
                            {
                                Eventlog.WriteToEventlog("Da xong cap nhat", "", "4004", true);
                                SetText(lblinfo, "Da xong cap nhat");
                            }
                        }//end bcheck
                    }
                    else///update khong thanh cong
                    {
                        // Tools failure: the first flag character becomes 6 in both places,
                        // keeping the S3M character when present.
                        SetText(lblinfo, "Run Agas Tools Fail ! Kiem tra EventLog");
                        strFlagUpdated = ReadFlagUpdatedProgress();
                        if (strFlagUpdated.Length > 1)
                        {
                            if (SetFlagUpdatedProgress("6" + strFlagUpdated[1].ToString())) { }//cap nhat loi
                            if (Writetxt(updateprogresstxtpath, "6" + strFlagUpdated[1].ToString())) { }//cap nhat loi
                        }
                        else
                        {
                            if (SetFlagUpdatedProgress("6")) { }//cap nhat loi
                            if (Writetxt(updateprogresstxtpath, "6")) { }//cap nhat loi
                        }
                    }
                }

                // Runs whether or not Agas.exe changed, so a package with only a new Tools.exe
                // still gets it copied and started.
                if (CompareTwoFileIsDifferrent(resourceDownloadFolderUnzip + @"\Agas\Tools.exe", agasdir + @"\Tools.exe"))
                {
                    if (bCopyAgasTools()) { }//copy file Tools
                    if (bRunexe(agasdir + @"\Tools.exe"))
                    {
                        Eventlog.WriteToEventlog("Run Agas Tools  ", "", uflag);
                    }
                }
                // Agas.aspx is compared between the unzipped Agaslog folder and agaslogdir, and
                // the whole folder is copied when it is newer.
                if (CompareTwoFileIsDifferrent(resourceDownloadFolderUnzip + @"\Agaslog\Agas.aspx", agaslogdir + @"\Agas.aspx"))
                {
                    if (bCopyAgasLog())// copy file
                    {
                        Eventlog.WriteToEventlog("Da cap nhat Agaslog", "", uflag);
                    }
                }
            }
            catch (Exception ex)
            {
                bResultColdUpdate = false;
                Errorlog.WriteToErrorLog("ColdUpdate", ex.Message, ex.StackTrace, ex.Source);
                Eventlog.WriteToEventlog("Loi cap nhat Agas", "", "4005", true);
            }
        }
        /// <summary>
        /// copy file AgasFile va kiem tra chien trinh Agas hoan thanh
        /// </summary>
        private bool bCopyAgasFile()
        {
            bresultCopyAgasFile = true;
            try
            {
                // Copies the whole unzipped Agas tree over agasdir, overwriting existing files.
                if (CopyAllFileinFolder(resourceDownloadFolderUnzip + @"\Agas\", agasdir))
                {
                    bresultCopyAgasFile = true;
                }
                else
                {
                    bresultCopyAgasFile = false;
                }
            }
            catch (Exception ex)
            {
                bresultCopyAgasFile = false;
                Errorlog.WriteToErrorLog("CopyAgasFile", ex.Message, ex.StackTrace, ex.Source);
            }
            return bresultCopyAgasFile;
        }
        /// <summary>
        /// copy file Agaslog
        /// </summary>
        private bool bCopyAgasLog()
        {
            bresultCopyAgasLog = true;
            try
            {
                // The copy result is ignored, so this reports true unless something throws here.
                if (CopyAllFileinFolder(resourceDownloadFolderUnzip + @"\Agaslog\", agaslogdir))
                { }
            }
            catch (Exception ex)
            {
                bresultCopyAgasLog = false;
                Errorlog.WriteToErrorLog("CopyAgasLog", ex.Message, ex.StackTrace, ex.Source);
            }
            return bresultCopyAgasLog;
        }
        /// <summary>
        /// copy file Agas tools;
        /// </summary>
        private bool bCopyAgasTools()
        {
            bresultCopyAgasTools = true;
            try
            {
                // Each source is copied only if present; a missing Tools.exe or SQL script is
                // skipped and still counts as success. The destinations join agasdir directly to
                // the file name.
                if (File.Exists(resourceDownloadFolderUnzip + @"\Agas\Tools.exe"))
                {
                    File.Copy(resourceDownloadFolderUnzip + @"\Agas\Tools.exe", agasdir + "Tools.exe", true);
                }
                if (File.Exists(resourceDownloadFolderUnzip + @"\Agas\Updated_AgasDb.sql"))
                {
                    File.Copy(resourceDownloadFolderUnzip + @"\Agas\Updated_AgasDb.sql", agasdir + "Updated_AgasDb.sql", true);
                }
            }
            catch (Exception ex)
            {
                bresultCopyAgasTools = false;
                Errorlog.WriteToErrorLog("CopyAgasTools", ex.Message, ex.StackTrace, ex.Source);
            }

            return bresultCopyAgasTools;
        }
        /// <summary>
        /// copy AutoSendMail
        /// </summary>
        private bool bCopyAutoSendMail()
        {
            bool bresult = true;
            try
            {
                // As with bCopyAgasLog, the copy result is not used for the return value.
                if (CopyAllFileinFolder(resourceDownloadFolderUnzip + @"\AutoSendMail\", AutoSendMaildir))
                { }
            }
            catch (Exception ex)
            {
                bresult = false;
                Errorlog.WriteToErrorLog("CopyAutoSendMail", ex.Message, ex.StackTrace, ex.Source);
            }
            return bresult;
        }
        //end of AutoSendMail
        #region Sub Procedure bColdS3M
        /// <summary>
        /// Cap nhat S3M
        /// </summary>
        private bool bColdS3MUpdate()
        {
            // Installs changed KTMS files into S3Mdir: mark the second flag character 7, stop the
            // process, stop if the service is still up, copy with backups, start the service, then
            // record 9 on success or roll back and record 6. Returns false only when the service
            // could not be stopped or an exception escapes.
            bool result = true;
            bool isFlag = false;
            string strFlagUpdated = "";
            try
            {
                string strNameUpdated = CompareFileUpdated(S3Mdir, resourceDownloadFolderUnzip + @"\KTMS\");
                string updatedBaks = "";
                if (strNameUpdated != "")
                {
                    strFlagUpdated = ReadFlagUpdatedProgress();
                    // When the flag read fails, strFlagUpdated is set to "9" so later writes have
                    // a first character to keep; "97" is written in that case.
                    if (strFlagUpdated.Length > 0)
                    {
                        if (SetFlagUpdatedProgress(strFlagUpdated[0].ToString() + "7")) { }//dang cap nhat
                        if (Writetxt(updateprogresstxtpath, strFlagUpdated[0].ToString() + "7")) { }//dang cap nhat
                    }
                    else
                    {
                        strFlagUpdated = "9";
                        if (SetFlagUpdatedProgress("97")) { }//dang cap nhat
                        if (Writetxt(updateprogresstxtpath, "97")) { }//dang cap nhat
                    }
                    
                    // killprocess targets the process named strS3MProcess; a second attempt
                    // follows if a service whose name contains that text is still not Stopped.
                    if (IsProcessOpen(strS3MProcess))
                    {
                        if (!killprocess(strS3MProcess))
                        {
                            Eventlog.WriteToEventlog("KillProcess Ktms fail", "1st", uflag);
                        }
                    }
                    if (IsServiceOpen(strS3MProcess))
                    {
                        if (!killprocess(strS3MProcess))
                        {
                            Eventlog.WriteToEventlog("KillProcess Ktms fail", "2st", uflag);
                        }
                    }
                    // A service still running after both attempts aborts the install with false,
                    // and tmrscan_Tick sends the flow back to stage 1.
                    if (IsServiceOpen(strS3MProcess))
                    {
                        Eventlog.WriteToEventlog("Don't Stop Service KTMS", "", uflag);
                        result = false;
                    }
                    if (result)//kiem tra con tien trinh S3M hay khong
                    {
                        // The first copy renames each existing file to name_bak and collects those
                        // names in updatedBaks for RollBack.
                        if (bCopyS3M(strNameUpdated, ref updatedBaks ))
                        {
                            Eventlog.WriteToEventlog("Copy file KTMS", "1st", uflag);
                        }
                        else
                        {
                            DateTime startime = DateTime.UtcNow;
                            isFlag = true;
                            // Retry without backups, looping with no pause until one copy pass
                            // succeeds or 3 seconds pass. Either way the method goes on to start
                            // the service.
                            while (isFlag)
                            {
                                if (bCopyS3M(strNameUpdated))
                                {
                                    Eventlog.WriteToEventlog("ReCopy file KTMS", "", uflag);
                                    isFlag = false;
                                }
                                if (DateTime.UtcNow.Subtract(startime).TotalMilliseconds > 3 * 1000)
                                {
                                    isFlag = false;
                                    Eventlog.WriteToEventlog("Loi khi cap nhat KTMS", "3s", uflag);
                                }
                            }
                        }
                        
                        // IsServiceExits matches by substring, but StartService needs the exact
                        // service name strS3MProcess.
                        if (IsServiceExits(strS3MProcess))
                        {
                            if (StartService(strS3MProcess, 5000))
                            { }
                        }
                        if (IsServiceOpen(strS3MProcess))
                        {
                            Eventlog.WriteToEventlog("Da xong cap nhat KTMS ", "", uflag);
                            // strFlagUpdated has at least one character here, either from the
                            // database or the "9" set above.
                            if (SetFlagUpdatedProgress(strFlagUpdated[0].ToString() + "9")) { }//ok
                            if (Writetxt(updateprogresstxtpath, strFlagUpdated[0].ToString() + "9")) { }//ok
                        }
                        else
                        {
                            // RollBack renames each name_bak back over the new file before the
                            // service is started again; 6 is recorded only if the service then
                            // runs.
                            if (RollBack(updatedBaks, S3Mdir))
                            {
                                if (IsServiceExits(strS3MProcess))
                                {
                                    StartService(strS3MProcess, 5000);
                                }
                            }
                            Eventlog.WriteToEventlog("Lỗi khi cập nhật KTMS", "Rolback", uflag);
                            if (IsServiceOpen(strS3MProcess))
                            {
                                Eventlog.WriteToEventlog("Da xong cap nhat KTMS", "Rolback", uflag);
                                //Rollback
                                if (SetFlagUpdatedProgress(strFlagUpdated[0].ToString() + "6")) { }//ok
                                if (Writetxt(updateprogresstxtpath, strFlagUpdated[0].ToString() + "6")) { }//ok
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                Errorlog.WriteToErrorLog("ColdS3MUpdate", ex.Message, ex.StackTrace, ex.Source);
            }
            return result;
        }
        /// <summary>
        /// copy toàn bộ file S3M
        /// </summary>
        private bool bCopyS3M()
        {
            bool bresult = true;
            try
            {
                // Copies from the unzipped S3M folder, while the overloads below read the KTMS
                // folder.
                if (CopyAllFileinFolder(resourceDownloadFolderUnzip + @"\S3M\", S3Mdir))
                { }
            }
            catch (Exception ex)
            {
                bresult = false;
                Errorlog.WriteToErrorLog("CopyS3M", ex.Message, ex.StackTrace, ex.Source);
            }
            return bresult;
        }
        /// <summary>
        /// copy lại các file KTMS đã thay đổi
        /// </summary>
        private bool bCopyS3M(string strNameUpdated)
        {
            // Copies only the names in the '|' list, overwriting without backups; S3Mdir is joined
            // directly to each name, so it must end with a separator.
            bool bresult = true;
            string[] updatedfiles = strNameUpdated.Split('|');
            try
            {
                foreach (string updatedfile in updatedfiles)
                {
                    if (updatedfile != "")
                    {
                        if (!Directory.Exists(S3Mdir))
                            Directory.CreateDirectory(S3Mdir);
                        
                        if (Directory.Exists(resourceDownloadFolderUnzip + @"\KTMS\"))
                        {
                            File.Copy(resourceDownloadFolderUnzip + @"\KTMS\" + updatedfile, S3Mdir + updatedfile, true);
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
                bresult = false;
                Errorlog.WriteToErrorLog("ReCopyS3M", ex.Message, ex.StackTrace, ex.Source);
            }
            return bresult;
        }
        private bool bCopyS3M(string strNameUpdated, ref string strNamUpdatedBak)
        {
            // Before overwriting, each existing file is renamed to name_bak and recorded. Example:
            // "a.dll|b.exe|" with both present gives "a.dll_bak|b.exe_bak|". An exception midway
            // leaves earlier files replaced and the list holding only those.
            bool bresult = true;
            string[] updatedfiles = strNameUpdated.Split('|');
            try
            {
                foreach (string updatedfile in updatedfiles)
                {
                    if (updatedfile != "")
                    {
                        if (!Directory.Exists(S3Mdir))
                            Directory.CreateDirectory(S3Mdir);

                        if (Directory.Exists(resourceDownloadFolderUnzip + @"\KTMS\"))
                        {
                            if (File.Exists(S3Mdir + updatedfile))
                            {
                                Rename(S3Mdir + updatedfile, S3Mdir + updatedfile + "_bak");
                                strNamUpdatedBak = strNamUpdatedBak + updatedfile + "_bak" + "|";//luu bk
                            }
                            File.Copy(resourceDownloadFolderUnzip + @"\KTMS\" + updatedfile, S3Mdir + updatedfile, true);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                bresult = false;
                Errorlog.WriteToErrorLog("CopyS3M", ex.Message, ex.StackTrace, ex.Source);
            }
            return bresult;
        }
        private string CompareFileUpdated(string folderPath, string downloadPath)
        {
            // Returns a '|'-terminated list of top-level files in downloadPath that are missing
            // from folderPath or differ in size or stamp in either direction. Example: download
            // {a.dll "100|5000", c.txt "7|10"} against folder {a.dll "100|4000"} gives
            // "a.dll|c.txt|". A missing target folder gives "", so nothing is installed; errors
            // are swallowed and the list built so far is returned.
            string strNameUpdated = "";
            try
            {
                if (Directory.Exists(folderPath))
                {
                    Hashtable folderTable = FileInFolderInformation(folderPath);
                    Hashtable downloadTable = FileInFolderInformation(downloadPath);
                    foreach (DictionaryEntry entry in downloadTable)
                    {
                        if (folderTable.ContainsKey(entry.Key))
                        {
                            string[] itemInfor = entry.Value.ToString().Split('|');
                            string[] folderInfor = folderTable[entry.Key].ToString().Split('|');

                            if ((itemInfor[0] != folderInfor[0]) || (itemInfor[1] != folderInfor[1]))
                            {
                                strNameUpdated += entry.Key + @"|";
                            }
                        }
                        else
                        {
                            strNameUpdated += entry.Key + @"|";
                        }
                    }
                }
            }
            catch { }
            return strNameUpdated;
        }
        private Hashtable FileInFolderInformation(string paths)
        {
            // Maps each top-level file name to "length|stamp" with the stamp from getAydate; a
            // missing folder leaves the table empty.
            Hashtable file = new Hashtable();
            try
            {
                DirectoryInfo dinfo = new DirectoryInfo(paths);
                foreach (FileInfo f in dinfo.GetFiles())
                {
                    string infor = f.Length.ToString() + "|" + getAydate(f.LastWriteTime).ToString();
                    file.Add(f.Name, infor);
                }
            }
            catch { }
            return file;
        }
        /// <summary>
        /// Start service and wait for it
        /// </summary>
        /// <param name="serviceName"></param>
        /// <param name="timeoutMilliseconds"></param>
        private bool StartService(string serviceName, int timeoutMilliseconds)//Time:Miniseconds
        {
            // Start throws when the service is already running and WaitForStatus throws when the
            // timeout passes; both cases return false. The service name must match exactly.
            bool bresult;
            ServiceController service = new ServiceController(serviceName);
            try
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
                bresult = true;
            }
            catch (Exception ex)
            {
                bresult = false;
                Errorlog.WriteToErrorLog("StartService", ex.Message, ex.StackTrace, ex.Source);
            }
            return bresult;
        }
        private bool StopService(string serviceName, int timeoutMilliseconds)//Time:Miniseconds
        {
            // Mirror of StartService: stops the service and waits up to the timeout for Stopped.
            bool bresult;
            ServiceController service = new ServiceController(serviceName);
            try
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                bresult = true;
            }
            catch (Exception ex)
            {
                bresult = false;
                Errorlog.WriteToErrorLog("StopService", ex.Message, ex.StackTrace, ex.Source);
            }
            return bresult;
        }
        private static void RestartService(string serviceName, int timeoutMilliseconds)
        {
            ServiceController service = new ServiceController(serviceName);
            try
            {
                // The start gets whatever time the stop left over. Example: a 5000 ms budget with
                // a stop taking 1200 ms leaves 3800 ms for the start. All errors are swallowed.
                int millisec1 = Environment.TickCount;
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

                // count the rest of the timeout
                int millisec2 = Environment.TickCount;
                timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds - (millisec2 - millisec1));

                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            catch
            {
            }
        }
        /// <summary>
        /// kiểm tra tên ws có mở hay ko
        /// </summary>
        private bool IsServiceOpen(string name)
        {
            // True if any service whose name contains the text is in a state other than Stopped,
            // so StartPending and Paused also count as open.
            bool bresult = false;
            try
            {
                ServiceController[] sc = ServiceController.GetServices();
                foreach (ServiceController w in sc)
                {
                    if ((w.ServiceName.Contains(name)) && (w.Status.ToString() !="Stopped"))
                    {
                        bresult = true;
                    }
                }
            }
            catch (Exception ex)
            {
                bresult = false;
                Errorlog.WriteToErrorLog("IsServiceOpen", ex.Message, ex.StackTrace, ex.Source);
            }
            return bresult;
        }

        private bool IsServiceExits(string name)
        {
            // Substring match on service name, regardless of state.
            bool bresult = false;
            try
            {
                ServiceController[] sc = ServiceController.GetServices();
                foreach (ServiceController w in sc)
                {
                    if ((w.ServiceName.Contains(name)))
                    {
                        bresult = true;
                    }
                }
            }
            catch (Exception ex)
            {
                bresult = false;
                Errorlog.WriteToErrorLog("IsServiceOpen", ex.Message, ex.StackTrace, ex.Source);
            }
            return bresult;
        }

        private bool RollBack(string strName, string folder)
        {
            bool bresult;
            try
            {
                // Each entry ends in "_bak", four characters, so Remove(Length - 4) restores the
                // name: "a.dll_bak" becomes "a.dll". Rename deletes the new copy first. Rename
                // catches its own errors, so this returns true even when a rename fails.
                string[] updatedBaks = strName.Split('|');
                foreach (string updatedBak in updatedBaks)
                {
                    if (updatedBak != "")
                    {
                        if (File.Exists(folder + updatedBak))
                        {
                            Rename(folder + updatedBak, folder + updatedBak.Remove(updatedBak.Length - 4));
                        }
                        
                    }
                }
                bresult = true;
            }
            catch(Exception ex)
            {
                bresult = false;
                Errorlog.WriteToErrorLog("RollBack", ex.Message, ex.StackTrace, ex.Source);
            }
            
            return bresult;
        }
        #endregion
        private bool bColdAgasApiUpdate()
        {
            // Same pattern as bColdS3MUpdate for AgasApiClouddir, but it writes no flags, does not
            // retry the copy and checks the service before the process. A false result leaves
            // startAgasApiCloudUpdated set, so the next tick tries again.
            bool result = true;
            bool isFlag = false;
            string strFlagUpdated = "";
            try
            {
                string strNameUpdated = CompareFileUpdated(AgasApiClouddir, resourceDownloadFolderUnzip + @"\AgasApiCloud\");
                string updatedBaks = "";
                if (strNameUpdated != "")
                {
                    Eventlog.WriteToEventlog("Co ban cap nhat "+ strAgasApiCloudServiceName + " ", "", uflag);

                    if (IsServiceOpen(strAgasApiCloudServiceName))
                    {
                        if (!killprocess(strAgasApiCloudServiceName))
                        {
                            Eventlog.WriteToEventlog("stop " + strAgasApiCloudServiceName + " fail", "1st", uflag);
                        }
                    }
                    if (IsProcessOpen(strAgasApiCloudServiceName))
                    {
                        if (!killprocess(strAgasApiCloudServiceName))
                        {
                            Eventlog.WriteToEventlog("KillProcess AgasApiCloud fail", "2st", uflag);
                        }
                    }
                    if (IsServiceOpen(strAgasApiCloudServiceName))
                    {
                        Eventlog.WriteToEventlog("Don't Stop Service AgasApiCloud", "", uflag);
                        result = false;
                    }
                    if (result)//kiem tra con tien trinh AgasApiCloud hay khong
                    {
                        if (bCopyAgasApiCloud(strNameUpdated, ref updatedBaks))
                        {
                            Eventlog.WriteToEventlog("Copy file AgasApiCloud", "1st", uflag);
                        }

                        if (IsServiceExits(strAgasApiCloudServiceName))
                        {
                            if (StartService(strAgasApiCloudServiceName, 5000))
                            { }
                        }
                        if (IsServiceOpen(strAgasApiCloudServiceName))
                        {
                            Eventlog.WriteToEventlog("Da xong cap nhat AgasApiCloud ", "", uflag);
                        }
                        else
                        {
                            if (RollBack(updatedBaks, AgasApiClouddir))
                            {
                                if (IsServiceExits(strAgasApiCloudServiceName))
                                {
                                    StartService(strAgasApiCloudServiceName, 5000);
                                }
                            }
                            Eventlog.WriteToEventlog("Lỗi khi cập nhật AgasApiCloud", "Rolback", uflag);
                            if (IsServiceOpen(strAgasApiCloudServiceName))
                            {
                                Eventlog.WriteToEventlog("Da xong cap nhat AgasApiCloud", "Rolback", uflag);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                Errorlog.WriteToErrorLog("ColdAgasApiUpdate", ex.Message, ex.StackTrace, ex.Source);
            }
            return result;
        }
        private bool bCopyAgasApiCloud(string strNameUpdated, ref string strNamUpdatedBak)
        {
            // Backs up and overwrites the listed files the same way as the backing-up bCopyS3M
            // overload, joining AgasApiClouddir directly to each name.
            bool bresult = true;
            string[] updatedfiles = strNameUpdated.Split('|');
            try
            {
                foreach (string updatedfile in updatedfiles)
                {
                    if (updatedfile != "")
                    {
                        if (!Directory.Exists(AgasApiClouddir))
                            Directory.CreateDirectory(AgasApiClouddir);

                        if (Directory.Exists(resourceDownloadFolderUnzip + @"\AgasApiCloud\"))
                        {
                            if (File.Exists(AgasApiClouddir + updatedfile))
                            {
                                Rename(AgasApiClouddir + updatedfile, AgasApiClouddir + updatedfile + "_bak");
                                strNamUpdatedBak = strNamUpdatedBak + updatedfile + "_bak" + "|";//luu bk
                            }
                            File.Copy(resourceDownloadFolderUnzip + @"\AgasApiCloud\" + updatedfile, AgasApiClouddir + updatedfile, true);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                bresult = false;
                Errorlog.WriteToErrorLog("bCopyAgasApiCloud", ex.Message, ex.StackTrace, ex.Source);
            }
            return bresult;
        }
        private bool bRunexe(string spaths)
        {
            bool bResultRunexe = true;
            try
            {
                // Starts the program and returns without waiting for it; a missing file returns
                // false without logging.
                if (File.Exists(spaths))
                {
                    Process p = new Process();  //khai bao thu tuc xu ly
                    p.StartInfo.FileName = spaths;
                    p.Start();
                }
                else
                {
                    bResultRunexe = false;
                }
            }
            catch (Exception ex)
            {
                bResultRunexe = false;
                Errorlog.WriteToErrorLog("bResultRunexe", ex.Message, ex.StackTrace, ex.Source);
            }
            return bResultRunexe;
        }
        /// <summary>
        /// Read Ftp user và pass at path của file init;
        /// </summary>
        private bool ReadFtpInfo(string path)
        {
            try
            {
                bReadFtpInfo = true;
                string readText;
                // init.txt is split on '|' and fields 9 and 10 are passed through FromHexString_2.
                // Fewer than 11 fields throw and return false; a missing file also returns false.
                if (File.Exists(path))
                {
                    readText = File.ReadAllText(path);
                    if (readText != null)
                    {
                        string[] value = readText.Split('|');
                        strFtpuser = FromHexString_2(value[9]);// ftp user
                        strFtppass =  FromHexString_2(value[10]);// ftp pass
                    }
                }
                else
                {
                    bReadFtpInfo = false;
                }
            }
            catch (Exception ex)
            {
                bReadFtpInfo = false;
                Errorlog.WriteToErrorLog("ReadFtpInfo", ex.Message, ex.StackTrace, ex.Source);
            }
            return bReadFtpInfo;
        }
        /// <summary>
        /// add colum to table
        /// </summary>
        private bool AddColumTableSql(string tableName, string colum)//"nozzle", "GasCalo")
        {
            try
            {
                // With Trusted_Connection=yes SqlClient uses Windows authentication, so the user
                // id and password in this string are not what logs in. The same string is rebuilt
                // in the two methods below.
                SqlConnection myConnection = new SqlConnection("user id = " + uid +
                                                       ";password = " + pwd + ";server=" + Srvname +
                                                        ";Trusted_Connection=yes;database=" + strdatabaseconfig + ";connection timeout=30");
                myConnection.Open();

                // The check uses the given table and column names, but the ALTER always adds
                // UpdatedProgress nvarchar(10) to table Flag. The result goes into the shared
                // bresult field.
                string myScalarQuery = "if not exists (select column_name from INFORMATION_SCHEMA.columns where table_name = @tableName and column_name = @colum)alter table Flag add UpdatedProgress nvarchar(10)";
                SqlCommand myCommand = new SqlCommand(myScalarQuery, myConnection);
                myCommand.Parameters.AddWithValue("@tableName", (object)tableName ?? DBNull.Value);
                myCommand.Parameters.AddWithValue("@colum", (object)colum ?? DBNull.Value);
                myCommand.ExecuteNonQuery();
                myConnection.Close();
                bresult = true;
            }
            catch (Exception ex)
            {
                bresult = false;
                Errorlog.WriteToErrorLog("AddColumTableSql", ex.Message, ex.StackTrace, ex.Source);
            }
            return bresult;
        }
        private bool SetFlagUpdatedProgress(string value)
        {
            bool bresult;
            SqlConnection myConnection = new SqlConnection("user id = " + uid +
                                                      ";password = " + pwd + ";server=" + Srvname +
                                                       ";Trusted_Connection=yes;database=" + strdatabaseconfig + ";connection timeout=30");
            try
            {
                myConnection.Open();

                // No WHERE clause, so every row of Flag gets the value.
                string myScalarQuery = "UPDATE Flag SET UpdatedProgress = @value";
                SqlCommand myCommand = new SqlCommand(myScalarQuery, myConnection);
                myCommand.Parameters.AddWithValue("@value", (object)value ?? DBNull.Value);
                myCommand.ExecuteNonQuery();
                myConnection.Close();
                bresult = true;
            }
            catch (Exception ex)
            {
                bresult = false;
                Errorlog.WriteToErrorLog("SetFlagUpdatedProgress", ex.Message, ex.StackTrace, ex.Source);
                myConnection.Close();
            }
            return bresult;
        }
        private string ReadFlagUpdatedProgress()
        {
            string strReadFlagUpdatedProgress = "";
            SqlConnection myConnection = new SqlConnection("user id = " + uid +
                                                      ";password = " + pwd + ";server=" + Srvname +
                                                       ";Trusted_Connection=yes;database=" + strdatabaseconfig + ";connection timeout=30");
            try
            {
                myConnection.Open();
                SqlDataReader dr = null;

                // TOP 1 with no ORDER BY reads whichever row the server returns first; NULL reads
                // as "".
                SqlCommand myCommand = new SqlCommand("select Top 1 UpdatedProgress from flag", myConnection);
                dr = myCommand.ExecuteReader();
                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        strReadFlagUpdatedProgress = dr[0].ToString();
                    }
                }
                dr.Dispose(); myCommand.Dispose();
                myConnection.Close();
                // A one-character value is padded with "9", so "3" becomes "39" and callers can
                // always index [1] on a non-empty result. Failure returns "", which callers treat
                // as no answer.
                if (strReadFlagUpdatedProgress.Length == 1)
                {
                    strReadFlagUpdatedProgress = strReadFlagUpdatedProgress + "9";
                }
            }
            catch (Exception ex)
            {
                myConnection.Close();
                strReadFlagUpdatedProgress = "";
                Errorlog.WriteToErrorLog("ReadFlagUpdatedProgress", ex.Message, ex.StackTrace, ex.Source);
            }
            return strReadFlagUpdatedProgress;
        }
        /// <summary>
        /// tạo dữ liệu so sánh ngày
        /// </summary>
        private int getAydate(DateTime calDate)
        {
            int lresult = 0;
            // The format's '/' and ':' become the current culture's separators; the fixed
            // substring positions assume single-character ones, and a parse failure returns -999.
            string strCalDate = calDate.ToString("yyyy/MM/dd HH:mm:ss");

            try
            {
                // Seconds-like stamp counting a year as 35942400 (416 days) and a month as 2764800
                // (32 days). It rises with time, but only same-day differences are true seconds:
                // 10:00:00 and 11:30:00 on one day differ by 5400, while the 30th at 23:00 and the
                // next month's 1st at 00:00 differ by 176400.
                lresult = ((Convert.ToInt32(strCalDate.Substring(0, 4)) - 1976) * 35942400) + (Convert.ToInt32(strCalDate.Substring(5, 2)) * 2764800) + (Convert.ToInt32(strCalDate.Substring(8, 2)) * 86400) + (Convert.ToInt32(strCalDate.Substring(11, 2)) * 3600) + (Convert.ToInt32(strCalDate.Substring(14, 2)) * 60) + (Convert.ToInt32(strCalDate.Substring(17, 2)));
            }
            catch (Exception ex)
            {
                lresult = -999;
                Errorlog.WriteToErrorLog("getAydate", ex.Message, ex.StackTrace, ex.Source);
            }
            return lresult;
        }
        /// <summary>
        /// So sánh thời gian và dung lượng của 2 file nếu khác file moi hơn file cũ thì update
        /// </summary>
        private bool CompareTwoFileIsDifferrent(string filemoi, string filecu)
        {
            bool bresult = false;
            try
            {
                // True when the new file exists and the old does not, or when the new stamp is
                // more than 3600 above the old and the sizes differ. Equal sizes give false
                // however new the file is; a missing new file gives false.
                if (File.Exists(filemoi) && File.Exists(filecu))
                {
                    DateTime dt = File.GetLastWriteTime(filemoi);//  ngày sủa file mới
                    long fileSize = new FileInfo(filemoi).Length;//kích thước file mơi
                    DateTime dtcu = File.GetLastWriteTime(filecu);//  ngày sủa file cũ
                    long fileSize1 = new FileInfo(filecu).Length;//kích thước file cũ
                    //Compare 2 files
                    if (getAydate(dt) - getAydate(dtcu) > 3600)
                    {
                        if (!(fileSize == fileSize1))
                        {
                            bresult = true;
                        }
                    }
                }
                else
                {
                    if ((File.Exists(filemoi) == true) && (File.Exists(filecu) == false))
                    {
                        bresult = true;
                    }
                }
            }
            catch (Exception ex)
            {
                bresult = false;
                Errorlog.WriteToErrorLog("CompareTwoFileisDifferrent", ex.Message, ex.StackTrace, ex.Source);
            }
            return bresult;
        }
        /// <summary>
        /// Hàm đổi tên file
        /// </summary>
        private bool Rename(string oldName, string newName)
        {
            bool result = true;
            try
            {
                // The target is deleted first so Move cannot collide with it. If that delete
                // fails, the move is skipped and the result stays true.
                if (deletefile(newName))
                {
                    File.Move(oldName, newName);
                }
            }
            catch (Exception ex)
            {
                result = false;
                Errorlog.WriteToErrorLog("Rename-Tcp", ex.Message, ex.StackTrace, ex.Source);
            }
            return result;
        }
        /// <summary>
        /// tải xong 1 tệp autoupdated.txt
        /// </summary>
        private void Completed(string filenamedownload)//từ ftp
        {
            try
            {
                // First branch, the index file: read it, and if it has more than three fields and
                // CheckCalvaLor or CheckEmailUpdated finds an update, empty the download folder
                // and fetch the package named in info[1]. That download calls back into this
                // method.
                if (filenamedownload == fileinit)//file Autoupdate.txt
                {
                    Eventlog.WriteToEventlog("Downloaded file " + fileinit + " done", "Check info updated", uflag);
                    lblinfo.Text = @"Downloaded file " + fileinit + " done Check info updated";
                    //doc file
                    info.Clear();
                    info = ReadUpdatedtxt(Application.StartupPath + "\\" + fileinit);
                    if (info.Count > 3)
                    {
                        if (CheckCalvaLor(info) || CheckEmailUpdated(info))///kiem tra co ban update hay khong
                        {

                            Eventlog.WriteToEventlog("Have updated file", "", uflag);
                            lblinfo.Text = "Have updated file";
                            if (!Directory.Exists(resourceDownloadFolder)) Directory.CreateDirectory(resourceDownloadFolder);
                            // Removes earlier downloads so only the package being fetched is in
                            // the folder.
                            if (delefileinfolder(resourceDownloadFolder)) { }//delete old file in AutoUpdate_resource
                            Eventlog.WriteToEventlog("Downloading file " + info[0] + info[1], "", uflag);
                            lblinfo.Text = @"Downloading file " + info[0] + info[1];
                            filenamedownload = downloadfile(info[0], info[1], resourceDownloadFolder);// download new file update in Autoupdate.txt
                        }
                    }

                }
                else if(info.Count>3)
                {
                    // Second branch, the package: reached through the nested call from
                    // downloadfile. A successful unzip arms the Agas, AutoSendMail and S3M flows,
                    // but not AgasApiCloud.
                    if (filenamedownload == info[1])// info[1] la ten file AgasAutoUpdated.zip
                    {
                        Eventlog.WriteToEventlog("Downloaded file " + info[1], " done ", uflag);
                        lblinfo.Text = "Downloaded file " + info[1] + " done ";
                        if (File.Exists(resourceDownloadFolder + "\\" + info[1]))
                        {
                            if (!Directory.Exists(resourceDownloadFolderUnzip)) Directory.CreateDirectory(resourceDownloadFolderUnzip);

                            if (unZip(resourceDownloadFolder + "\\" + info[1], resourceDownloadFolderUnzip))
                            {
                                startupdated = true;
                                warmupdateprogress = "1";
                                startEmailUpdated = true;

                                startS3MUpdated = true;
                                S3MUpdatedProgress = "1";
                                Eventlog.WriteToEventlog("Unzip done, Start updated","", uflag);
                                lblinfo.Text = @"Unzip done. Start updated";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Errorlog.WriteToErrorLog("Completed", ex.Message, ex.StackTrace, ex.Source);
            }
        }//end Autoupdated
        /// <summary>
        /// giải nén file nhận  được 
        /// </summary>
        private bool unZip(string file, string unZipTo)
        {
            UnzipResult = true;
            try
            {
                // ZipFile.Read from DotNetZip opens the archive and ExtractAll writes every entry
                // under unZipTo; any failure reports false.
                using (ZipFile zip = ZipFile.Read(file))
                {
                    zip.ExtractAll(unZipTo);
                }
            }
            catch (Exception ex)
            {
                UnzipResult = false;
                Errorlog.WriteToErrorLog("Unzip", ex.Message, ex.StackTrace, ex.Source);
            }
            return UnzipResult;
        }
        /// <summary>
        /// delete a file at path
        /// </summary>
        private bool deletefile(string pathfile)
        {
            bool bresult = true;
            try
            {
                // A file that is already missing counts as deleted.
                if (File.Exists(pathfile))
                {
                    File.Delete(pathfile);
                }
            }
            catch (Exception ex)
            {
                bresult = false;
                Errorlog.WriteToErrorLog("DeleteFile", ex.Message, ex.StackTrace, ex.Source);
            }
            return bresult;
        }
        private bool delefileinfolder(string paths)
        {
            bool bresult = true;
            try
            {
                // Empties the folder but keeps it; a missing folder throws and returns false.
                DirectoryInfo directory = new DirectoryInfo(paths);
                foreach (FileInfo file in directory.GetFiles()) file.Delete();
                foreach (DirectoryInfo subDirectory in directory.GetDirectories()) subDirectory.Delete(true);
            }
            catch (Exception ex)
            {
                bresult = false;
                Errorlog.WriteToErrorLog("DeleteInFolder", ex.Message, ex.StackTrace, ex.Source);
            }
            return bresult;
        }
        /// <summary>
        /// Xóa file in folder Destination
        /// </summary>
        private bool deleteTest(string Destination)
        {
            bool result = true;
            try
            {
                // Removes three named control files from Destination, joined directly onto it.
                if (File.Exists(Destination + @"MFC40VC.ocx"))
                {
                    File.Delete(Destination + @"MFC40VC.ocx");
                }
                if (File.Exists(Destination + @"MFC42VC.OCX"))
                {
                    File.Delete(Destination + @"MFC42VC.OCX");
                }
                if (File.Exists(Destination + @"MFC44VC.OCX"))
                {
                    File.Delete(Destination + @"MFC44VC.OCX");
                }
            }
            catch (Exception ex)
            {
                result = false;
                Errorlog.WriteToErrorLog("delete file", ex.Message, ex.StackTrace, ex.Source);
            }
            return result;
        }
        /// <summary>
        /// Copy file in folder Source The Destination folder
        /// </summary>
        private bool CopyAllFileinFolder1(string Source, string Destination)
        {
            // Like CopyAllFileinFolder, but copies only when Destination already exists and
            // deleteTest succeeds; a missing Source or Destination returns true without copying.
            bResultCopyFolder = true;
            try
            {
                if (Directory.Exists(Source))
                {
                    if (Directory.Exists(Destination))
                    {
                        if (deleteTest(Destination))
                        {
                            foreach (string dirPath in Directory.GetDirectories(Source, "*", SearchOption.AllDirectories))
                                Directory.CreateDirectory(dirPath.Replace(Source, Destination));
                            foreach (string newPath in Directory.GetFiles(Source, "*.*", SearchOption.AllDirectories))
                                File.Copy(newPath, newPath.Replace(Source, Destination), true);
                            bResultCopyFolder = true;
                        }
                        else
                        {
                            bResultCopyFolder = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bResultCopyFolder = false;
                Errorlog.WriteToErrorLog("CopyAllFileinFolder", ex.Message, ex.StackTrace, ex.Source);
            }
            return bResultCopyFolder;
        }
        /// <summary>
        /// Copy thu mục Chi Cập Nhật
        /// </summary>
        private bool CopyAllFileinFolder(string Source, string Destination)
        {
            bResultCopyFolder = true;
            try
            {
                // A missing Source copies nothing and returns true.
                if (Directory.Exists(Source))
                {
                    if (!Directory.Exists(Destination)) Directory.CreateDirectory(Destination);

                    foreach (string dirPath in Directory.GetDirectories(Source, "*", SearchOption.AllDirectories))
                        Directory.CreateDirectory(dirPath.Replace(Source, Destination));

                    foreach (string newPath in Directory.GetFiles(Source, "*.*", SearchOption.AllDirectories))
                        File.Copy(newPath, newPath.Replace(Source, Destination), true);
                }
            }
            catch (Exception ex)
            {
                bResultCopyFolder = false;
                Errorlog.WriteToErrorLog("CopyAllFileinFolder", ex.Message, ex.StackTrace, ex.Source);
            }
            return bResultCopyFolder;
        }
        /// <summary>
        /// Khởi động cùng window
        /// </summary>
        private bool RunOnStartup(string AppTitle, string AppPath)
        {
            RegistryKey rkApp;
            bool result;
            try
            {
                // Writes to the machine-wide Run key first; if that throws, for example without
                // admin rights or when OpenSubKey returns null, the same value goes into the
                // current user's Run key.
                rkApp = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                rkApp.SetValue(AppTitle, AppPath);
                rkApp.Close();
                result = true;
            }
            catch (Exception)
            {
                try
                {
                    rkApp = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                    rkApp.SetValue(AppTitle, AppPath);
                    rkApp.Close();
                    result = true;
                }
                catch (Exception)
                {
                    result = false;
                }
            }
            return result;
        }//RunOnStartup(AutoUpdate)

        /// <summary>
        /// Hủy khởi động cùng window
        /// </summary>
        private bool RemoveFromStartup(string AppTitle, string AppPath)
        {
            RegistryKey rkApp;
            bool ss;
            try
            {
                rkApp = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                // With AppPath null the value is deleted unconditionally. DeleteValue throws when
                // the value is absent, which moves on to the current-user hive, so the result is
                // true only if a hive had the entry or the path matched.
                if (AppPath == null)
                {
                    rkApp.DeleteValue(AppTitle);
                }
                else
                {
                    // With a path given, the entry is removed only if its stored path matches,
                    // ignoring case.
                    if (rkApp.GetValue(AppTitle).ToString().ToLower() == AppPath.ToLower())
                    {
                        rkApp.DeleteValue(AppTitle);
                    }
                }
                rkApp.Close();
                ss = true;
            }
            catch (Exception)
            {
                try
                {
                    rkApp = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                    if (AppPath == null)
                    {
                        rkApp.DeleteValue(AppTitle);
                    }
                    else
                    {
                        if (rkApp.GetValue(AppTitle).ToString().ToLower() == AppPath.ToLower())
                        {
                            rkApp.DeleteValue(AppTitle);
                        }
                    }
                    rkApp.Close();
                    ss = true;
                }
                catch (Exception)
                {
                    ss = false;
                }
            }
            return ss;
        }
        /// <summary>
        /// giải mã file autoupdated.txt
        /// </summary>
        public static string FromHexString_2(string hexString)
        {
            // Each two hex characters become one byte, 6 is subtracted, and the bytes are read as
            // ASCII. An odd trailing character is ignored; a byte below 6 makes Convert.ToByte
            // throw, and ReadFtpInfo catches that.
            var bytes = new byte[hexString.Length / 2];
            for (var i = 0; i < bytes.Length; i++)
            {

                bytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
                int a = Convert.ToInt32(bytes[i]) - 6;
                bytes[i] = Convert.ToByte(a);
            }

            return Encoding.ASCII.GetString(bytes);
        }
        //check file is complete
        private bool bCheckFileComplete(string path, long ayDate, ref string strInfor)
        {
            try
            {
                if (File.Exists(path))
                {
                    // Uses the getAydate stamp, so a log written in the same second as the start
                    // already counts; a locked or unreadable file returns false and the caller's
                    // loop retries.
                    if (getAydate(File.GetLastWriteTime(path))>=ayDate)
                    {
                        strInfor = File.ReadAllText(path);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
                
            }
            catch (Exception )
            {
                return false;
            }
        }
        //////////////////////////////////////////////////////////////////////////////
        #region Evenclick

        //button Warm Updated
        #region btnWarmUpdated
        private void btnWarmUpdated_Click(object sender, EventArgs e)
        {
            try
            {
                // The designer disables this button. Clearing startApp stops the tick-10 startup
                // check from repeating this check.
                startApp = false;
                TypeofUpdate = WarmUpdate;
                Eventlog.WriteToEventlog("Start Warm Updated", "", uflag, true);
                lblinfo.Text = @"Start Warm Updated";
                DownloadUpdatedtxt(UpdateMode);
            }
            catch (Exception ex)
            {
                Errorlog.WriteToErrorLog("btnWarmUpdated", ex.Message, ex.StackTrace, ex.Source);
            }
        }
        #endregion Warm Update
        //Button Cold Update
        #region btnColdUpdated
        private void BtbColdUpdated_Click(object sender, EventArgs e)
        {
            try
            {
                // OK is not the default button; confirming presets b_ChopheptatAgas so stage 1
                // skips the permission handshake.
                DialogResult dialogResult = MessageBox.Show("Tạm Dừng Bán Hàng Khi Cập Nhật", "Cập nhật Agas", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                if (dialogResult == DialogResult.OK)
                {
                    startApp = false;
                    TypeofUpdate = WarmUpdate;
                    Eventlog.WriteToEventlog("Su dung ColdUpdated", "", uflag);
                    b_ChopheptatAgas = true;
                    DownloadUpdatedtxt(UpdateMode);
                }
                
            }
            catch (Exception ex)
            {
                Errorlog.WriteToErrorLog("btnColdUpdated", ex.Message, ex.StackTrace, ex.Source);
            }
        }
        #endregion ColdUpdate
        //Mở CalvaLor ngoài khay hệ thống
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Brings the form back from the tray menu.
            notifyAutoUpdate.Visible = false;
            ShowInTaskbar = true;
            this.Show();
        }
        //Thay đổi tùy chọn khởi động cùng window
        private void Confirm_Click(object sender, EventArgs e)
        {
            try
            {
                // Each checkbox adds or removes its Run entry; the matching setting is saved only
                // when the registry call succeeded.
                DialogResult dialogResult = MessageBox.Show("Xác nhận thay đổi ", "Start Up with Windows", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                if (dialogResult == DialogResult.OK)
                {
                    #region change value of checkStart
                    if (checkStartCalvaLor.Checked)
                    {
                        if (RunOnStartup(Application.ProductName, Application.ExecutablePath))
                        {
                            Eventlog.WriteToEventlog("AutoUpdated Startup with windows", "", uflag);
                            try
                            {
                                CalvaLor.Properties.Settings.Default.checkAU = true;
                                CalvaLor.Properties.Settings.Default.Save();
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else
                    {
                        if (RemoveFromStartup(Application.ProductName, null))
                        {
                            Eventlog.WriteToEventlog("AutoUpdated Remove From Startup", "", uflag);
                            try
                            {
                                CalvaLor.Properties.Settings.Default.checkAU = false;
                                CalvaLor.Properties.Settings.Default.Save();
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    if (checkStartAutoSendMail.Checked)
                    {
                        if (File.Exists(AutoSendMaildir + @"\AutoSendMail.exe"))
                        {
                            if (RunOnStartup("AutoSendMail", AutoSendMaildir + strEmailProcess))
                            {
                                Eventlog.WriteToEventlog("AutoSendMail Startup with windows-manual", "", uflag);
                                try
                                {
                                    CalvaLor.Properties.Settings.Default.checkSM = true;
                                    CalvaLor.Properties.Settings.Default.Save();
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        else
                        {
                            Eventlog.WriteToEventlog("khong co file AutoSendMail-RunOnStartup", "", uflag);
                        }
                    }
                    else
                    {
                        if (RemoveFromStartup("AutoSendMail", null))
                        {
                            Eventlog.WriteToEventlog("AutoSendMail Remove From Startup-manual", "", uflag);
                            try
                            {
                                CalvaLor.Properties.Settings.Default.checkSM = false;
                                CalvaLor.Properties.Settings.Default.Save();
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    // checkStartS3M is hidden and not restored in AutoUpdated_Load, so it stays
                    // unchecked and each Confirm takes the branch that removes the S3M entry.
                    if (checkStartS3M.Checked)
                    {
                        if (File.Exists(S3Mdir + @"\S3M.exe"))
                        {
                            if (RunOnStartup("S3M", S3Mdir + strS3MProcess))
                            {
                                Eventlog.WriteToEventlog("S3M Startup with windows-manual", "", uflag);
                                try
                                {
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        else
                        {
                            Eventlog.WriteToEventlog("khong co file S3M-RunOnStartup", "", uflag);
                        }
                    }
                    else
                    {
                        if (RemoveFromStartup("S3M", null))
                        {
                            Eventlog.WriteToEventlog("S3M Remove From Startup-manual", "", uflag);
                            try
                            {
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    #endregion end of checkStart
                }
            }
            catch (Exception)
            {
            }
        }
        //Phím khoi dong
        private void txtExit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Enter in the password box acts as the Exit button.
                btnExit.PerformClick();
            }
        }
        //Nut Close from right click inTaskBar
        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult dialogResult = MessageBox.Show("Bạn chắc chắn muốn tắt chương trình", "CalvaLor", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
            if (dialogResult == DialogResult.OK)
            {
                Eventlog.WriteToEventlog("Auto CalvaLor Close", "", uflag);
                // Application.Exit is cancelled by AutoUpdated_FormClosing, so Environment.Exit is
                // what ends the process.
                Application.Exit();
                Environment.Exit(1);
            }
        }
        //Button Exit
        private void btnExit_Click(object sender, EventArgs e)
        {
            try
            {
                // The box is compared with a fixed literal; any other text does nothing.
                if (txtExit.Text == "admin123")
                {
                    DialogResult dialogResult = MessageBox.Show("Bạn chắc chắn muốn tắt chương trình", "CalvaLor", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                    if (dialogResult == DialogResult.OK)
                    {
                        Eventlog.WriteToEventlog("Auto CalvaLor Close", "", uflag);
                        Application.Exit();
                        Environment.Exit(1);
                    }
                }
            }
            catch (Exception ex)
            {
                Errorlog.WriteToErrorLog("error exit", ex.Message, ex.StackTrace, ex.Source);
            }
        }
        private void AutoUpdated_Load(object sender, EventArgs e)
        {
            try
            {
                // Restores the two visible startup checkboxes from saved settings; errors are
                // ignored.
                checkStartCalvaLor.Checked = CalvaLor.Properties.Settings.Default.checkAU;
                checkStartAutoSendMail.Checked = CalvaLor.Properties.Settings.Default.checkSM;
            }
            catch (Exception)
            {
            }
        }
        //Bam nut Advanced
        private void btnAdvanced_Click(object sender, EventArgs e)
        {
            try
            {
                // Switches the form between 235 and 135 pixels high by the button's caption,
                // showing or hiding the options group that starts at y 105.
                if (btnAdvanced.Text == "Advanced")
                {
                    Size = new Size(316, 235);
                    btnAdvanced.Text = "Minimize";
                }
                else
                {
                    btnAdvanced.Text = "Advanced";
                    Size = new Size(316, 135);
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion

    }
}

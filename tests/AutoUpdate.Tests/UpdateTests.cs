/*
 * Drives the update flows of AutoUpdated by hand rather than through its timer. Each test resets
 * the station, installs old files dated two days back, writes a received package and lets a fresh
 * window unzip it. It then either runs scan ticks one at a time, writing Flag between them in the
 * controller's place, or calls a cold-update method directly. Afterwards it checks the installed
 * files, Flag, updatedprogress.txt, the event log and the SQL stub's log rows. The order of Flag
 * writes and ticks in each test is the exchange being checked.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace AutoUpdate.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// These are the bytes Station.Package puts into every .exe entry, so an installed file
        /// equal to them proves it was replaced from the package.
        /// </summary>
        static readonly byte[] StandIn = File.ReadAllBytes(Station.PathOf("StationProgram.exe"));

        static string Text(string relative)
        {
            // Trimmed because package text entries end in \r\n, so "new Agaslog/Agas.aspx\r\n"
            // compares equal to "new Agaslog/Agas.aspx".
            return File.ReadAllText(Station.PathOf(relative)).Trim();
        }

        static string Progress()
        {
            return Text("Agas/TankPumpInventory/Files/updatedprogress.txt");
        }

        /// <summary>A window that has just unzipped a received package, as Completed_for_Tcp leaves it.</summary>
        static AutoUpdated Unzipped(params string[] entries)
        {
            Station.Received(entries);
            AutoUpdated window = Station.NewWindow();
            Station.Call(window, "DownloadUpdatedtxt", 2);
            return window;
        }

        static void Tick(AutoUpdated window, long indextimer)
        {
            // Stores one less than the given count, then runs the handler once with a null sender;
            // Tick(window, 301) stores 300. The field is overwritten on each call, so successive
            // ticks need not be consecutive (100, 301, 302).
            Station.Set(window, "indextimer", indextimer - 1);
            Station.Call(window, "tmrscan_Tick", null, EventArgs.Empty);
        }

        [Fact]
        public void WarmUpdateAsksTheControllerAndGoesOnOnceAllowed()
        {
            Station.Reset();
            // Starting Flag at 99 makes any value the window writes after a tick visible.
            Station.Flag = "99";
            Station.Install("Agas/Agas.exe", "old Agas");
            AutoUpdated window = Unzipped("Agas/Agas.exe", "Agas/Tools.exe", "Agas/Updated_AgasDb.sql");

            // The first scan writes 19 to Flag, and at 301 the warm update stays at step 2 while
            // Flag has not moved.
            Tick(window, 100);
            Assert.Equal("19", Station.Flag);
            Tick(window, 301);
            Assert.Equal("2", Station.Get<string>(window, "warmupdateprogress"));

            // Acting as controller: once 39 is written, the next scan copies it into
            // updatedprogress.txt and moves to step 3, and the scan after that moves to step 5.
            Station.Flag = "39";
            Tick(window, 301);
            Assert.Equal("39", Progress());
            Assert.Equal("3", Station.Get<string>(window, "warmupdateprogress"));

            Tick(window, 302);
            Assert.Equal("5", Station.Get<string>(window, "warmupdateprogress"));
            Station.WaitFor(() => Station.EventLogText().Contains("Da xong cap nhat"), 120);
            Assert.Equal(StandIn, File.ReadAllBytes(Station.PathOf("Agas/Agas.exe")));
        }

        [Fact]
        public void IdlePumpsStartOneColdUpdate()
        {
            Station.Reset();
            Station.Flag = "99";
            Station.Install("Agas/Agas.exe", "old Agas");
            AutoUpdated window = Unzipped("Agas/Agas.exe", "Agas/Tools.exe", "Agas/Updated_AgasDb.sql");
            // Presets step 3 and progress 59, then one scan at 100 is checked to log exactly one
            // "Tien hanh cap nhat" line by the time "Da xong cap nhat" appears.
            Station.Set(window, "warmupdateprogress", "3");
            File.WriteAllText(Station.PathOf("Agas/TankPumpInventory/Files/updatedprogress.txt"), "59");

            Tick(window, 100);

            Station.WaitFor(() => Station.EventLogText().Contains("Da xong cap nhat"), 120);
            Assert.Single(Station.EventLogText().Split('\n'), line => line.Contains("Tien hanh cap nhat"));
        }

        [Fact]
        public void ColdUpdateRunsToolsThenReplacesAndStartsAgas()
        {
            Station.Reset();
            Station.Flag = "99";
            // The SQL stub is created once for the whole run, so rows from earlier tests are
            // counted here and skipped when looking for Flag 4004.
            int rows = Station.Sql().EventLog.Count;
            Station.Install("Agas/Agas.exe", "old Agas");
            Station.Install("Agas/Tools.exe", "old Tools");
            AutoUpdated window = Unzipped("Agas/Agas.exe", "Agas/Tools.exe", "Agas/Updated_AgasDb.sql", "Agas/Report.dll");

            window.bColdUpdate1();

            // An empty first field of LogTools.txt, before the first '|', is the success case; in
            // the failing test below it holds the error text.
            Assert.Equal("", Text("Agas/LogTools.txt").Split('|')[0]);
            Assert.Equal(StandIn, File.ReadAllBytes(Station.PathOf("Agas/Agas.exe")));
            Assert.True(File.Exists(Station.PathOf("Agas/Report.dll")));
            Assert.Equal("79", Station.Flag);
            Assert.Equal("79", Progress());
            Assert.Contains("Da xong cap nhat;", Station.EventLogText());
            Assert.Contains(Station.Sql().EventLog.Skip(rows), row => (string)row["Flag"] == "4004");
        }

        [Fact]
        public void ColdUpdateWhoseToolsFailsMarksSixAndKeepsAgas()
        {
            Station.Reset();
            Station.Flag = "99";
            Station.Install("Agas/Agas.exe", "old Agas");
            // Leaving Updated_AgasDb.sql out of the package gives the Tools error below. Agas.exe
            // is then kept, Report.dll is not copied, and Flag and the progress file show 69
            // instead of 79.
            AutoUpdated window = Unzipped("Agas/Agas.exe", "Agas/Tools.exe", "Agas/Report.dll");

            window.bColdUpdate1();

            Assert.Equal("Updated_AgasDb.sql not found", Text("Agas/LogTools.txt").Split('|')[0]);
            Assert.Equal("old Agas", Text("Agas/Agas.exe"));
            Assert.False(File.Exists(Station.PathOf("Agas/Report.dll")));
            Assert.Equal("69", Station.Flag);
            Assert.Equal("69", Progress());
        }

        [Fact]
        public void ToolsAloneAndTheAgaslogPageAreUpdatedWithoutAgas()
        {
            Station.Reset();
            Station.Install("Agas/Tools.exe", "old Tools");
            Station.Install("Agaslog/Agas.aspx", "old page");
            // There is no Agas.exe in this package and Flag is left as Reset leaves it, yet
            // Tools.exe and the Agaslog page are still replaced.
            AutoUpdated window = Unzipped("Agas/Tools.exe", "Agaslog/Agas.aspx");

            window.bColdUpdate1();

            Assert.Equal(StandIn, File.ReadAllBytes(Station.PathOf("Agas/Tools.exe")));
            Assert.Equal("new Agaslog/Agas.aspx", Text("Agaslog/Agas.aspx"));
            // LogTools.txt may appear after bColdUpdate1 returns, so the test waits up to 60
            // seconds for it.
            Station.WaitFor(() => File.Exists(Station.PathOf("Agas/LogTools.txt")), 60);
            Assert.True(File.Exists(Station.PathOf("Agas/LogTools.txt")));
        }

        [Fact]
        public void AutoSendMailIsCopiedRegisteredAndStarted()
        {
            Station.Reset();
            Station.Install("AutoSendMail/AutoSendMail.exe", "old mail");
            AutoUpdated window = Unzipped("AutoSendMail/AutoSendMail.exe", "AutoSendMail/AutoSendMail.config");
            RegistryKey run = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
            // Removes any existing Run entry first (false means no error if it is absent), so the
            // value read later was written by bColdEmailUpdate.
            run.DeleteValue("AutoSendMail", false);

            Assert.Equal(true, Station.Call(window, "bColdEmailUpdate"));
            // Reopened after the update so the value is read as it now stands.
            run = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");

            Assert.Equal(StandIn, File.ReadAllBytes(Station.PathOf("AutoSendMail/AutoSendMail.exe")));
            Assert.True(File.Exists(Station.PathOf("AutoSendMail/AutoSendMail.config")));
            ClsAppInfo info = new ClsAppInfo();
            Assert.Equal(info.outAutoSendMaildir + info.outstrEmailProcess, run.GetValue("AutoSendMail"));
            Assert.Contains("Da xong cap nhat AutoSendMail", Station.EventLogText());
        }

        [Fact]
        public void KtmsUpdateWaitsForTheControllerAndRollsBackWithoutItsService()
        {
            Station.Reset();
            Station.Flag = "99";
            Station.Install("KTMS/S3M.exe", "old KTMS");
            AutoUpdated window = Unzipped("KTMS/S3M.exe", "KTMS/Report.dll");

            // KTMS uses the same exchange with other numbers: the scan at 100 writes 91, the
            // controller answers 93, and the scan at 302 copies that to the progress file.
            Tick(window, 100);
            Assert.Equal("91", Station.Flag);

            Station.Flag = "93";
            Tick(window, 302);
            Assert.Equal("93", Progress());

            // The scan at 400 ends with Flag 97, the old S3M.exe back in place, no _bak copy left
            // and startS3MUpdated false.
            Tick(window, 400);
            Assert.Equal("97", Station.Flag);
            Assert.Equal("old KTMS", Text("KTMS/S3M.exe"));
            Assert.False(File.Exists(Station.PathOf("KTMS/S3M.exe_bak")));
            Assert.False(Station.Get<bool>(window, "startS3MUpdated"));
        }

        [Fact]
        public void AgasApiCloudUpdateRollsBackWithoutItsService()
        {
            Station.Reset();
            Station.Install("AgasApiCloud/AgasApiCloud.exe", "old api");
            AutoUpdated window = Unzipped("AgasApiCloud/AgasApiCloud.exe");

            // Returns true even though the old AgasApiCloud.exe ends up restored and its _bak copy
            // removed.
            Assert.Equal(true, Station.Call(window, "bColdAgasApiUpdate"));

            Assert.Equal("old api", Text("AgasApiCloud/AgasApiCloud.exe"));
            Assert.False(File.Exists(Station.PathOf("AgasApiCloud/AgasApiCloud.exe_bak")));
        }
    }
}

/*
 * Checks start-up: a second running copy logs and exits, a window built from the sample settings
 * picks TCP mode and registers itself under the Run key, a saved update progress is resumed,
 * init.txt fields are read by position, and dates are packed into seconds. Start runs the program
 * as its own process through a mono link named AutoUpdate; the other tests build the window
 * in-process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace AutoUpdate.Tests
{
    public class StartTests
    {
        const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        // Windows names a process after its exe; under Mono the name comes from the binary that
        // runs it, so the program is started through a link to mono named after it. Its output is
        // kept off the test runner's own.
        static Process Start()
        {
            // ln -f replaces any earlier link; where linking fails, for example across file
            // systems, the binary is copied instead.
            Process.Start(new ProcessStartInfo("sh", "-c 'm=$(readlink -f \"$(command -v mono)\"); ln -f \"$m\" AutoUpdate || cp \"$m\" AutoUpdate'") { UseShellExecute = false, WorkingDirectory = Station.Dir }).WaitForExit();
            Process program = Process.Start(new ProcessStartInfo(Station.PathOf("AutoUpdate"), "AutoUpdate.exe") { UseShellExecute = false, WorkingDirectory = Station.Dir, RedirectStandardOutput = true });
            // Reading the redirected output asynchronously keeps the pipe drained, so the program
            // does not block once the pipe buffer fills.
            program.BeginOutputReadLine();
            return program;
        }

        [Fact]
        public void SecondStartLogsAndExitsWhileTheFirstKeepsRunning()
        {
            Station.Reset();
            Process first = Start();
            try
            {
                // The second copy is launched only after the first has logged its TCP start, so
                // the first is surely running when the second checks.
                Station.WaitFor(() => Station.EventLogText().Contains("CalvaLor with tcp"), 60);
                Process second = Start();
                Assert.True(second.WaitForExit(60000));
                Assert.Contains("Chuong trinh da chay roi", Station.EventLogText());
                Assert.False(first.HasExited);
            }
            finally
            {
                // The first copy does not exit by itself, so it is killed whatever the assertions
                // found.
                first.Kill();
                first.WaitForExit();
            }
        }

        [Fact]
        public void WindowFromSampleSettingsStartsInTcpModeAndRegistersItself()
        {
            Station.Reset();
            // Deleting the Run value first, without failing when it is absent, makes the later
            // check prove that the window wrote it.
            Registry.CurrentUser.OpenSubKey(RunKey, true).DeleteValue(Application.ProductName, false);

            AutoUpdated window = Station.NewWindow();

            Assert.Equal("Khoi dong CalvaLor-EgasSync", Station.Get<Label>(window, "lblinfo").Text);
            // Mode 2 is TCP, from the sample init.txt's first field, tcp.
            Assert.Equal(2, Station.Get<int>(window, "UpdateMode"));
            Assert.Equal("99", File.ReadAllText(Station.PathOf("Agas/TankPumpInventory/Files/updatedprogress.txt")).Trim());
            Assert.True(Directory.Exists(Station.PathOf("GaldevioDownloads/AutoHandle")));
            Assert.Equal(Application.ExecutablePath, Registry.CurrentUser.OpenSubKey(RunKey).GetValue(Application.ProductName));
        }

        [Theory]
        [InlineData("39", true)]
        [InlineData("59", true)]
        [InlineData("99", false)]
        public void PendingUpdateIsResumedAtStart(string progress, bool resumed)
        {
            Station.Reset();
            File.WriteAllText(Station.PathOf("Agas/TankPumpInventory/Files/updatedprogress.txt"), progress);

            AutoUpdated window = Station.NewWindow();

            // Progress 39 and 59 both resume the update with warmupdateprogress 3; 99 means
            // nothing is pending.
            Assert.Equal(resumed, Station.Get<bool>(window, "startupdated"));
            if (resumed)
            {
                Assert.Equal("3", Station.Get<string>(window, "warmupdateprogress"));
                Assert.True(Station.Get<bool>(window, "b_ChopheptatAgas"));
            }
        }

        [Fact]
        public void SettingsAreReadByPosition()
        {
            Station.Reset();
            ClsAppInfo sample = new ClsAppInfo();
            Assert.Equal("tcp", sample.outurlinit);
            Assert.Equal("2015", sample.outfileinit);
            Assert.Equal(@".\Agas\", sample.outagasdir);
            Assert.Equal("AgasLog", sample.outstrDatbaseLog);
            Assert.Equal("AgasConfig", sample.outstrDatabaseConfig);
            Assert.Equal("AgasAutoUpdated.zip", sample.outstrFileUpdated);
            Assert.Equal("CalvaLorUpdate.zip", sample.outstrFileDownload);
            Assert.Equal(@".\AgasApiCloud\", sample.outGaldevioApiClouddir);
            Assert.Equal("AgasApiCloud", sample.outstrGaldevioApiCloudProcess);
            Assert.Equal("127.0.0.1,1433", sample.outSrvname);
            Assert.Equal("", sample.outpwd);

            string file = Path.GetTempFileName();
            File.WriteAllText(file, "tcp|2015|a|b|c|d|e|f|g|h|i|j|k|l|m");
            // In fifteen fields the last, m, is the S3M process name; GaldevioApiClouddir, cleared
            // beforehand, stays null, so this read does not set it.
            ClsAppInfo fifteen = new ClsAppInfo();
            Station.Set(fifteen, "GaldevioApiClouddir", null);
            Station.Call(fifteen, "ReadUrlInfo", file);
            Assert.Equal("m", fifteen.outstrS3MProcess);
            Assert.Null(fifteen.outGaldevioApiClouddir);

            File.WriteAllText(file, "ftp://x/|autoupdated.txt|a");
            ClsAppInfo shortFile = new ClsAppInfo();
            // A three-field file sets the agas folder from field 2 and leaves agaslogdir, cleared
            // here, untouched.
            Station.Set(shortFile, "agaslogdir", null);
            Station.Call(shortFile, "ReadUrlInfo", file);
            Assert.Equal("a", shortFile.outagasdir);
            Assert.Null(shortFile.outagaslogdir);
        }

        [Fact]
        public void PackedDateCountsYearsOf416AndMonthsOf32Days()
        {
            Station.Reset();
            DateTime date = new DateTime(2026, 12, 13, 17, 5, 9);
            // For this date: 50 × 416 + 12 × 32 + 13 = 21197 days, or 1831420800 seconds, plus
            // 61509 for 17:05:09, giving 1831482309.
            int packed = (2026 - 1976) * 416 * 86400 + 12 * 32 * 86400 + 13 * 86400 + 17 * 3600 + 5 * 60 + 9;
            // 1976-01-01 counts as year 0, month 1 and day 1: (32 + 1) × 86400 = 2851200.
            Assert.Equal(2851200, Station.Call(new ClsEventLog(), "getAydate", new DateTime(1976, 1, 1)));
            Assert.Equal(packed, Station.Call(new ClsEventLog(), "getAydate", date));
            Assert.Equal(packed, Station.Call(Station.NewWindow(), "getAydate", date));
        }
    }
}

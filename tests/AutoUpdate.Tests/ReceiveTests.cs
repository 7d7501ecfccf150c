/*
 * Drives the package transfer from the station controller's side over TCP and, with a local
 * pyftpdlib server, the FTP download path, then checks what lands under GaldevioDownloads. Send
 * frames a name and payload, waits for the program's ACCEPT greeting and returns what it writes
 * before closing; Connect retries until the listener is up. WithFtpServer rewrites init.txt for
 * FTP mode and always resets the station afterwards, and Describe builds the description file that
 * FTP mode reads.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace AutoUpdate.Tests
{
    public class ReceiveTests
    {
        /// <summary>The station controller's side of the TCP transfer; returns the program's answer.</summary>
        static string Send(string name, byte[] data)
        {
            // BinaryWriter writes each Int32 as 4 little-endian bytes, so a name of 18 characters
            // goes out as 18, its 18 ASCII bytes, then the payload length and the payload.
            MemoryStream message = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(message);
            writer.Write(name.Length);
            writer.Write(Encoding.ASCII.GetBytes(name));
            writer.Write(data.Length);
            writer.Write(data);
            // The port is outfileinit, 2015 in the sample settings.
            using (TcpClient client = Connect(int.Parse(new ClsAppInfo().outfileinit)))
            {
                NetworkStream stream = client.GetStream();
                byte[] accept = new byte[6];
                Assert.Equal(6, stream.Read(accept, 0, 6));
                Assert.Equal("ACCEPT", Encoding.ASCII.GetString(accept));
                stream.Write(message.ToArray(), 0, (int)message.Length);
                // ReadToEnd returns only once the program closes the connection, so the answer is
                // its whole reply, such as RECEIVED or FAIL.
                return new StreamReader(stream, Encoding.ASCII).ReadToEnd();
            }
        }

        /// <summary>Connects once the listener is up (a refused connection sends nothing).</summary>
        static TcpClient Connect(int port)
        {
            // Failures at attempts 0 to 299 each wait 100 ms, giving the program about 30 seconds
            // to start listening; the failure at attempt 300 is rethrown.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return new TcpClient("127.0.0.1", port);
                }
                catch (SocketException)
                {
                    if (attempt == 300) throw;
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        [Fact]
        public void PackageFromTheStationControllerIsUnzippedAndStartsTheUpdates()
        {
            Station.Reset();
            AutoUpdated window = Station.NewWindow();
            ClsAppInfo info = new ClsAppInfo();

            Assert.Equal("RECEIVED", Send(info.outstrFileDownload, Station.Package("Agas/Agas.exe", "KTMS/S3M.exe")));
            // The package is stored under outstrFileUpdated, not the name it was sent with.
            Assert.True(File.Exists(Station.PathOf("GaldevioDownloads/AutoHandle/" + info.outstrFileUpdated)));

            // Unpacking happens on the scan timer's tick, not on receipt, so the tick is called
            // directly.
            Station.Call(window, "tmrscan_Tick", null, EventArgs.Empty);

            Assert.True(File.Exists(Station.PathOf("GaldevioDownloads/AutoHandle/Unzip/Agas/Agas.exe")));
            Assert.True(File.Exists(Station.PathOf("GaldevioDownloads/AutoHandle/Unzip/KTMS/S3M.exe")));
            Assert.True(Station.Get<bool>(window, "startupdated"));
        }

        [Fact]
        public void PackageThatCannotBeStagedIsAnsweredFail()
        {
            Station.Reset();
            Station.NewWindow();
            ClsAppInfo info = new ClsAppInfo();
            // A folder holding the staged file's name makes the write fail, so the transfer is
            // answered FAIL and receiveFromEgas stays false.
            Directory.CreateDirectory(Station.PathOf("GaldevioDownloads/AutoHandle/" + info.outstrFileUpdated));

            Assert.Equal("FAIL", Send(info.outstrFileDownload, Station.Package("Agas/Agas.exe")));
            Assert.False(ServerMulTcp.receiveFromEgas);
        }

        [Theory]
        [InlineData(@"..\escaped.zip")]
        [InlineData("a/escaped.zip")]
        public void NameHoldingAPathIsRefused(string name)
        {
            Station.Reset();
            Station.NewWindow();

            Assert.Equal("FAIL", Send(name, new byte[] { 1, 2, 3 }));
            Assert.False(File.Exists(Station.PathOf("escaped.zip")));
            // No file may be left in GaldevioDownloads either, under the given name or a cleaned
            // one.
            Assert.Empty(Directory.GetFiles(Station.PathOf("GaldevioDownloads")));
        }

        const int FtpPort = 2121;

        /// <summary>
        /// FTP mode against Debian's pyftpdlib, serving a folder that holds the package; the
        /// window is started with the sample settings pointed at it.
        /// </summary>
        static void WithFtpServer(Action<string> test)
        {
            string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ftp-" + Guid.NewGuid())).FullName;
            Process server = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p " + FtpPort + " -d " + root + " -u station -P station") { UseShellExecute = false, RedirectStandardError = true });
            server.BeginErrorReadLine();
            try
            {
                // Connecting once waits until pyftpdlib listens; fields 0 and 1 of init.txt then
                // become the FTP address and the description file's name.
                Connect(FtpPort).Close();
                string[] fields = File.ReadAllText(Station.PathOf("init.txt")).Split('|');
                fields[0] = "ftp://127.0.0.1:" + FtpPort + "/";
                fields[1] = "autoupdated.txt";
                File.WriteAllText(Station.PathOf("init.txt"), string.Join("|", fields));
                test(root);
            }
            finally
            {
                server.Kill();
                server.WaitForExit();
                Station.Reset();
            }
        }

        /// <summary>autoupdated.txt: url|zip|then packed date and size of Agas, Tools, Agas.aspx, AutoSendMail.</summary>
        static string Describe(DateTime date, long size)
        {
            string file = "|" + Station.Call(new ClsEventLog(), "getAydate", date) + "|" + size;
            // The same |date|size pair repeated four times gives one entry for each of the four
            // files.
            return "ftp://127.0.0.1:" + FtpPort + "/|AgasAutoUpdated.zip" + file + file + file + file;
        }

        [Fact]
        public void FtpUpdateIsDownloadedWhenAgasIsNewerAndOfAnotherSize()
        {
            Station.Reset();
            Station.Install("Agas/Agas.exe", "old Agas");
            WithFtpServer(root =>
            {
                File.WriteAllBytes(Path.Combine(root, "AgasAutoUpdated.zip"), Station.Package("Agas/Agas.exe", "AutoSendMail/AutoSendMail.exe"));
                File.WriteAllText(Path.Combine(root, "autoupdated.txt"), Describe(DateTime.Now, 1000));
                AutoUpdated window = Station.NewWindow();
                // FTP settings give mode 1, where the sample TCP settings give 2.
                Assert.Equal(1, Station.Get<int>(window, "UpdateMode"));

                // The installed Agas.exe has 8 bytes against a described 1000 and the entry is
                // dated now, so the zip is fetched and unpacked and the update starts at progress
                // 1.
                Station.Call(window, "DownloadUpdatedtxt", 1);

                Assert.True(File.Exists(Station.PathOf("GaldevioDownloads/AutoHandle/Unzip/Agas/Agas.exe")));
                Assert.True(File.Exists(Station.PathOf("GaldevioDownloads/AutoHandle/Unzip/AutoSendMail/AutoSendMail.exe")));
                Assert.True(Station.Get<bool>(window, "startupdated"));
                Assert.Equal("1", Station.Get<string>(window, "warmupdateprogress"));
            });
        }

        [Fact]
        public void FtpUpdateOfTheSameSizeIsNotFetched()
        {
            Station.Reset();
            Station.Install("Agas/Agas.exe", "old Agas");
            Station.Install("Agas/Tools.exe", "old Tool");
            Station.Install("Agaslog/Agas.aspx", "old page");
            Station.Install("AutoSendMail/AutoSendMail.exe", "old mail");
            WithFtpServer(root =>
            {
                File.WriteAllBytes(Path.Combine(root, "AgasAutoUpdated.zip"), Station.Package("Agas/Agas.exe"));
                // Each installed text is 8 characters, the size written for every entry, so only
                // the description is fetched: no zip and no update.
                File.WriteAllText(Path.Combine(root, "autoupdated.txt"), Describe(DateTime.Now, "old Agas".Length));
                AutoUpdated window = Station.NewWindow();

                Station.Call(window, "DownloadUpdatedtxt", 1);

                Assert.True(File.Exists(Station.PathOf("autoupdated.txt")));
                Assert.False(File.Exists(Station.PathOf("GaldevioDownloads/AgasAutoUpdated.zip")));
                Assert.False(Station.Get<bool>(window, "startupdated"));
            });
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Text;
using Ionic.Zip;
using Xunit;

[assembly: CollectionBehavior(CollectionBehavior.CollectionPerAssembly)]

namespace AutoUpdate.Tests
{
    /// <summary>
    /// The station PC as the tests lay it out: the program's folder (the test exe's own, where the
    /// sample init.txt and C:/init.xml are copied), the install folders of the sample settings
    /// below it, the SQL Server stand-in and the station controller's side of the flag.
    /// </summary>
    static class Station
    {
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
        static readonly string SampleSettings = File.ReadAllText(Path.Combine(Dir, "init.txt"));
        static SqlServerStub.TdsServer sql;
        static readonly List<AutoUpdated> windows = new List<AutoUpdated>();

        public static string PathOf(string relative)
        {
            return Path.Combine(Dir, relative);
        }

        /// <summary>
        /// A fresh install: the sample settings, the Agas folder with its logs, nothing downloaded.
        /// The windows of earlier tests are closed, or their timers would tick (and start updates)
        /// whenever a message box pumps messages.
        /// </summary>
        public static void Reset()
        {
            foreach (AutoUpdated window in windows) window.Dispose();
            windows.Clear();
            Environment.CurrentDirectory = Dir;
            // Rewritten only when changed: the TCP listener's thread of an earlier window may be reading it.
            if (File.ReadAllText(PathOf("init.txt")) != SampleSettings) File.WriteAllText(PathOf("init.txt"), SampleSettings);
            foreach (string folder in new[] { "Agas", "Agaslog", "AutoSendMail", "KTMS", "AgasApiCloud", "GaldevioDownloads" })
                for (int attempt = 0; Directory.Exists(PathOf(folder)); attempt++)
                {
                    try
                    {
                        Directory.Delete(PathOf(folder), true);
                    }
                    catch (IOException) when (attempt < 50)
                    {
                        // the update thread of the test before may be writing its last log line
                        System.Threading.Thread.Sleep(100);
                    }
                }
            Directory.CreateDirectory(PathOf("Agas/TankPumpInventory/Log"));
            Directory.CreateDirectory(PathOf("Agas/TankPumpInventory/Files"));
            File.WriteAllText(PathOf("Agas/TankPumpInventory/Log/Eventlog.dat"), "");
            Sql();
        }

        public static SqlServerStub.TdsServer Sql()
        {
            if (sql == null)
            {
                ClsAppInfo info = new ClsAppInfo();
                sql = new SqlServerStub.TdsServer(int.Parse(info.outSrvname.Split(',')[1]), info.outstrDatabaseConfig, info.outstrDatbaseLog, TextWriter.Null);
                sql.Start();
            }
            return sql;
        }

        /// <summary>Flag.UpdatedProgress as the station controller reads and sets it.</summary>
        public static string Flag
        {
            get
            {
                using (SqlConnection connection = Controller())
                    return (string)new SqlCommand("select Top 1 UpdatedProgress from flag", connection).ExecuteScalar();
            }
            set
            {
                using (SqlConnection connection = Controller())
                {
                    SqlCommand command = new SqlCommand("UPDATE Flag SET UpdatedProgress = @value", connection);
                    command.Parameters.AddWithValue("@value", value);
                    command.ExecuteNonQuery();
                }
            }
        }

        static SqlConnection Controller()
        {
            ClsAppInfo info = new ClsAppInfo();
            SqlConnection connection = new SqlConnection("server=" + info.outSrvname + ";Trusted_Connection=yes;database=" + info.outstrDatabaseConfig);
            connection.Open();
            return connection;
        }

        public static string EventLogText()
        {
            return File.ReadAllText(PathOf("Agas/TankPumpInventory/Log/Eventlog.dat"));
        }

        public static AutoUpdated NewWindow()
        {
            AutoUpdated window = new AutoUpdated();
            Set(window, "startApp", false);
            windows.Add(window);
            return window;
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>A file of the station's current install, two days old.</summary>
        public static void Install(string relative, string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(relative)));
            File.WriteAllText(PathOf(relative), content);
            File.SetLastWriteTime(PathOf(relative), DateTime.Now.AddDays(-2));
        }

        /// <summary>
        /// An update package dated now: each .exe is the station program stand-in, each other file
        /// a line of text naming it.
        /// </summary>
        public static byte[] Package(params string[] entries)
        {
            byte[] program = File.ReadAllBytes(PathOf("StationProgram.exe"));
            using (ZipFile zip = new ZipFile())
            using (MemoryStream stream = new MemoryStream())
            {
                foreach (string entry in entries)
                {
                    byte[] content = entry.EndsWith(".exe") ? program : Encoding.ASCII.GetBytes("new " + entry + "\r\n");
                    zip.AddEntry(entry, content).LastModified = DateTime.Now;
                }
                zip.Save(stream);
                return stream.ToArray();
            }
        }

        /// <summary>A package as the TCP receiver leaves it: AutoHandle\&lt;field 11&gt;.</summary>
        public static void Received(params string[] entries)
        {
            ClsAppInfo info = new ClsAppInfo();
            File.WriteAllBytes(PathOf("GaldevioDownloads/AutoHandle/" + info.outstrFileUpdated), Package(entries));
        }

        public static void WaitFor(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end) System.Threading.Thread.Sleep(100);
        }
    }
}

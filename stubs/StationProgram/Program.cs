// Stand-in for the station programs that an update package delivers (Agas.exe, Tools.exe,
// AutoSendMail.exe), not the real programs: one small program, copied under each of those names.
// As Tools.exe it writes what AutoUpdate waits for: LogTools.txt beside itself, '|'-separated,
// whose first field is empty on success and names the fault otherwise (here: no
// Updated_AgasDb.sql beside it to apply). Under the other names it starts and ends; it prints
// nothing, since its output would go to whatever started AutoUpdate.
using System;
using System.IO;
using System.Reflection;

namespace StationProgram
{
    static class Program
    {
        static void Main()
        {
            // Under Mono, started through a path with backslashes, BaseDirectory can be wrong;
            // the assembly's own location is the folder it was copied into.
            string location = Assembly.GetExecutingAssembly().Location;
            string folder = Path.GetDirectoryName(location);
            string name = Path.GetFileNameWithoutExtension(location);
            if (string.Equals(name, "Tools", StringComparison.OrdinalIgnoreCase))
            {
                string error = File.Exists(Path.Combine(folder, "Updated_AgasDb.sql")) ? "" : "Updated_AgasDb.sql not found";
                // Written aside, then moved in whole: AutoUpdate reads the log as soon as it appears.
                string log = Path.Combine(folder, "LogTools.txt");
                File.WriteAllText(log + ".tmp", error + "|" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                File.Delete(log);
                File.Move(log + ".tmp", log);
            }
        }
    }
}

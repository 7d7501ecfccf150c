/*
 * Starts the AutoUpdated window only when no other process with the same name is running;
 * otherwise it writes one event-log entry and returns.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
namespace AutoUpdate
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            string procName = Process.GetCurrentProcess().ProcessName;
            Process[] localByName = Process.GetProcessesByName(procName);

            ClsEventLog logevent = new ClsEventLog();
            // The list includes this process, so more than one entry means another copy is
            // running; calling Exit before any Run only lets Main return.
            if (localByName.Length > 1)
            {
                string mess = "Chuong trinh da chay roi";
                logevent.WriteToEventlog(mess, "", "500", false);
                Application.Exit();
            }
            else
            {
                Application.Run(new AutoUpdated());
            }
        }
    }
}

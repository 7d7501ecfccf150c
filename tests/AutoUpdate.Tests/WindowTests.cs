/*
 * Exercises the form's buttons, text box and load and close handlers by invoking them through
 * reflection, and answers any message box they raise with a Windows Forms timer. Answer must be
 * armed before the handler runs, because the message box blocks that call until a button is
 * clicked, and the box's own message loop delivers the timer's ticks. Together the tests cover the
 * cold-update confirmation, the Advanced toggle, start-up choices saved to settings and the Run
 * key, and the exit password and close handling.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace AutoUpdate.Tests
{
    public class WindowTests
    {
        /// <summary>
        /// Answers the next message box, whichever form shows it, with the button of that text;
        /// returns a function that tells whether a message box was answered.
        /// </summary>
        static Func<bool> Answer(string button)
        {
            bool answered = false;
            // A Windows Forms timer ticks on the UI thread whenever messages are pumped, including
            // during the modal loop of a message box opened by a handler.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                // AutoUpdated forms are skipped so their own buttons are never clicked, and only
                // the first button with a matching text is pressed.
                foreach (Form form in Application.OpenForms)
                    foreach (Control control in form.Controls)
                        if (!(form is AutoUpdated) && control is Button && control.Text == button)
                        {
                            // Stopped before the click so that this timer does not answer a later
                            // box too.
                            timer.Stop();
                            answered = true;
                            ((Button)control).PerformClick();
                            return;
                        }
            };
            timer.Start();
            // Lets a test check whether any box was shown at all, as the exit test does with a
            // wrong password.
            return () => answered;
        }

        static void Click(AutoUpdated window, string handler)
        {
            Station.Call(window, handler, null, EventArgs.Empty);
        }

        [Fact]
        public void ColdUpdatedFetchesThePackageAndAllowsClosingAgasOnlyAfterOk()
        {
            Station.Reset();
            Station.Received("Agas/Agas.exe");
            AutoUpdated window = Station.NewWindow();

            // Cancel on the confirmation leaves closing Agas disallowed and nothing unzipped. OK
            // then allows it, unzips the received package under GaldevioDownloads/AutoHandle/Unzip
            // and sets startupdated.
            Answer("Cancel");
            Click(window, "BtbColdUpdated_Click");
            Assert.False(Station.Get<bool>(window, "b_ChopheptatAgas"));
            Assert.False(Directory.Exists(Station.PathOf("GaldevioDownloads/AutoHandle/Unzip")));

            Answer("OK");
            Click(window, "BtbColdUpdated_Click");
            Assert.True(Station.Get<bool>(window, "b_ChopheptatAgas"));
            Assert.True(File.Exists(Station.PathOf("GaldevioDownloads/AutoHandle/Unzip/Agas/Agas.exe")));
            Assert.True(Station.Get<bool>(window, "startupdated"));
        }

        [Fact]
        public void AdvancedShowsThenHidesTheOptions()
        {
            Station.Reset();
            AutoUpdated window = Station.NewWindow();
            Button advanced = Station.Get<Button>(window, "btnAdvanced");

            Click(window, "btnAdvanced_Click");
            // The first click grows the form to 235 and relabels the button Minimize; the second
            // shrinks it back to 135 and restores Advanced.
            Assert.Equal(235, window.Height);
            Assert.Equal("Minimize", advanced.Text);

            Click(window, "btnAdvanced_Click");
            Assert.Equal(135, window.Height);
            Assert.Equal("Advanced", advanced.Text);
        }

        [Fact]
        public void ConfirmedStartUpChoicesAreRegisteredAndShownAgain()
        {
            Station.Reset();
            Station.Install("AutoSendMail/AutoSendMail.exe", "mail");
            RegistryKey run = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
            // Removing the AutoSendMail Run entry first means that any entry found later was
            // written by Confirm_Click.
            run.DeleteValue("AutoSendMail", false);

            // Runs once with false and once with true, with the two boxes always opposite, so each
            // pass checks that one entry is registered and the other is absent.
            foreach (bool calvaLor in new[] { false, true })
            {
                AutoUpdated window = Station.NewWindow();
                Station.Get<CheckBox>(window, "checkStartCalvaLor").Checked = calvaLor;
                Station.Get<CheckBox>(window, "checkStartAutoSendMail").Checked = !calvaLor;
                Answer("OK");
                Click(window, "Confirm_Click");
                run = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");

                Assert.Equal(calvaLor, run.GetValue(Application.ProductName) != null);
                Assert.Equal(!calvaLor, run.GetValue("AutoSendMail") != null);

                // Reload rereads the saved settings, so the next window's Load shows what
                // Confirm_Click persisted.
                CalvaLor.Properties.Settings.Default.Reload();
                AutoUpdated next = Station.NewWindow();
                Station.Call(next, "AutoUpdated_Load", null, EventArgs.Empty);
                Assert.Equal(calvaLor, Station.Get<CheckBox>(next, "checkStartCalvaLor").Checked);
                Assert.Equal(!calvaLor, Station.Get<CheckBox>(next, "checkStartAutoSendMail").Checked);
            }
        }

        [Fact]
        public void ExitAsksOnlyWithThePasswordAndClosingDoesNothing()
        {
            Station.Reset();
            AutoUpdated window = Station.NewWindow();
            // Shown so that DoEvents and message boxes have a live window, and disposed in finally
            // so its timers stop even when an assertion fails.
            window.Show();
            try
            {
                TextBox password = Station.Get<TextBox>(window, "txtExit");
                Func<bool> asked = Answer("Cancel");
                password.Text = "wrong";
                Station.Call(window, "txtExit_KeyDown", password, new KeyEventArgs(Keys.Return));
                // Pumps messages once so an armed timer could tick; asked staying false shows that
                // a wrong password opens no box.
                Application.DoEvents();
                Assert.False(asked());

                password.Text = "admin123";
                // With the right password the handler shows a box, which the timer answers with
                // Cancel during this call.
                Station.Call(window, "txtExit_KeyDown", password, new KeyEventArgs(Keys.Return));
                Assert.True(asked());

                FormClosingEventArgs closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
                // A user close is cancelled and writes no "Auto CalvaLor Close" line to the event
                // log.
                Station.Call(window, "AutoUpdated_FormClosing", window, closing);
                Assert.True(closing.Cancel);
                Assert.DoesNotContain("Auto CalvaLor Close", Station.EventLogText());
            }
            finally
            {
                window.Dispose();
            }
        }
    }
}

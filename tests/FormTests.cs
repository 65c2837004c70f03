/*
 * Drives FormZenvotia through xunit facts: each builds the form on a cab path, shows it and pumps
 * messages until label1 reaches an expected text. Helpers make a fresh temporary folder, start
 * external programs there and pack a one-file cabinet with gcab. Two facts change state outside
 * the process, Settings.txt beside the assembly and a key under HKLM, and remove it in finally
 * blocks. The last fact runs the program as a child under mono beside a nextion process and checks
 * what both print.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace ZaltaLio.Tests
{
    public class FormTests
    {
        /// <summary>
        /// Folder of the assembly holding FormZenvotia; the first fact writes Settings.txt here to
        /// choose the form's language.
        /// </summary>
        static readonly string AppPath = Path.GetDirectoryName(typeof(FormZenvotia).Assembly.Location);

        // Pumps the form's messages until label1 passes the check or the time-out passes.
        static string WaitForLabel(Form form, Func<string, bool> check, int seconds)
        {
            Control label = form.Controls["label1"];
            Stopwatch clock = Stopwatch.StartNew();
            // Returns the current text whether or not the check passed, so a time-out shows up as
            // an Assert.Equal mismatch naming the last text.
            while (!check(label.Text) && clock.Elapsed.TotalSeconds < seconds)
            {
                // The test thread is the form's thread, so queued messages such as timers only run
                // here; the 20 ms sleep keeps the loop from spinning.
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return label.Text;
        }

        static string NewFolder()
        {
            // The "N" format gives 32 hex digits without hyphens, so each test gets a folder of
            // its own.
            string folder = Path.Combine(Path.GetTempPath(), "zaltalio-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        static Process Start(string file, string arguments, string folder)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, arguments);
            // Redirecting standard output requires UseShellExecute to be false.
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            // gcab finds payload.txt by its relative name and writes the cabinet here.
            info.WorkingDirectory = folder;
            return Process.Start(info);
        }

        // A cabinet of one small file, payload.txt, which is removed again once packed.
        static string MakeCab(string folder, string name)
        {
            File.WriteAllText(Path.Combine(folder, "payload.txt"), "payload");
            using (Process gcab = Start("gcab", "-c " + name + " payload.txt", folder))
            {
                gcab.WaitForExit();
            }
            // Removing the packed file means any later payload.txt can only come from the install
            // extracting it.
            File.Delete(Path.Combine(folder, "payload.txt"));
            return Path.Combine(folder, name);
        }

        [Fact]
        public void ShowsEnglishWithoutSettingsAndTheLanguageThatSettingsNames()
        {
            string settings = Path.Combine(AppPath, "Settings.txt");
            // Without Settings.txt the form should fall back to English.
            File.Delete(settings);
            using (FormZenvotia form = new FormZenvotia("/nowhere/UPGRADE.CAB"))
            {
                form.Show();
                // Waits for any text other than the first status message.
                Assert.Equal("Upgrading the device", WaitForLabel(form, text => text != "Looking for cab file", 5));
                ComboBox combo = (ComboBox)form.Controls["comboBoxLanguages"];
                // Exactly two languages, in this order.
                Assert.Equal(new object[] { "ENGLISH", "SPANISH" }, combo.Items.Cast<object>().ToArray());
                form.Close();
            }
            File.WriteAllText(settings, "LANGUAGE=SPANISH\n");
            try
            {
                using (FormZenvotia form = new FormZenvotia("/nowhere/UPGRADE.CAB"))
                {
                    form.Show();
                    Assert.Equal("Actualizando el equipo", WaitForLabel(form, text => text != "Looking for cab file", 5));
                    form.Close();
                }
            }
            finally
            {
                File.Delete(settings);
            }
        }

        [Fact]
        public void LoadingSetsTheInstallFlagToZero()
        {
            const string key = @"Software\Apps\Zenvotia QiCControl";
            using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(key))
            {
                // Set to 1 as a DWord so the test can see the form reset it.
                rk.SetValue("Instl", 1, RegistryValueKind.DWord);
            }
            try
            {
                using (FormZenvotia form = new FormZenvotia("/nowhere/UPGRADE.CAB"))
                {
                    form.Show();
                    form.Close();
                }
                using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(key))
                {
                    // A DWord comes back as a boxed int, so it compares equal to the int 0.
                    Assert.Equal(0, rk.GetValue("Instl"));
                }
            }
            finally
            {
                // Removes the whole key even when an assertion failed.
                Registry.LocalMachine.DeleteSubKeyTree(key);
            }
        }

        [Fact]
        public void WaitsForTheApplicationsWithACountdownThenEndsThem()
        {
            string folder = NewFolder();
            string watchDogFile = Path.Combine(folder, "ZenvotiaWatchDog.exe");
            // A copy of sleep gives a running process under the watchdog's name; 60 seconds
            // outlasts the test.
            File.Copy("/bin/sleep", watchDogFile);
            string notACab = Path.Combine(folder, "NOTACAB.CAB");
            File.WriteAllText(notACab, "no cabinet");
            using (Process watchDog = Start(watchDogFile, "60", folder))
            {
                try
                {
                    using (FormZenvotia form = new FormZenvotia(notACab))
                    {
                        form.Show();
                        // The countdown starts at 5.
                        Assert.Equal("Waiting for applications to close 5", WaitForLabel(form, text => text.StartsWith("Waiting"), 5));
                        // Once the count runs out the application is ended and the install runs; this file
                        // is no cabinet, so it fails with wceload's exit code.
                        Assert.Equal("Upgrade failed: 1", WaitForLabel(form, text => text.StartsWith("Upgrade failed"), 20));
                        // The form's run has ended the copied process well before its 60 seconds.
                        Assert.True(watchDog.HasExited);
                        form.Close();
                    }
                }
                finally
                {
                    // Cleans up when an assertion failed before the process was ended.
                    if (!watchDog.HasExited)
                    {
                        watchDog.Kill();
                    }
                }
            }
        }

        [Fact]
        public void InstallsAndKeepsACabOfAnotherNameAndReportsAMissingOne()
        {
            string folder = NewFolder();
            string cab = MakeCab(folder, "OTHER.CAB");
            using (FormZenvotia form = new FormZenvotia(cab))
            {
                form.Show();
                Assert.Equal("Upgrade completed", WaitForLabel(form, text => text.StartsWith("Upgrade"), 10));
                form.Close();
            }
            // A cab not named UPGRADE.CAB is kept after installing, and its file is extracted into
            // the folder.
            Assert.True(File.Exists(cab));
            Assert.True(File.Exists(Path.Combine(folder, "payload.txt")));

            // Never created, so the form reports this full path as missing.
            string missing = Path.Combine(folder, "UPGRADE.CAB");
            using (FormZenvotia form = new FormZenvotia(missing))
            {
                form.Show();
                Assert.Equal("CAB file not found: " + missing, WaitForLabel(form, text => text.StartsWith("CAB"), 10));
                form.Close();
            }
        }

        [Fact]
        public async Task StartedOnUpgradeCabInstallsItTellsTheDisplayAndResets()
        {
            string folder = NewFolder();
            string cab = MakeCab(folder, "UPGRADE.CAB");
            using (Process nextion = Start("nextion", "", folder))
            using (Process upgrader = Start("mono", "\"" + typeof(FormZenvotia).Assembly.Location + "\" \"" + cab + "\"", folder))
            {
                Task<string> reset = Task.Run(() =>
                {
                    string line;
                    // Stops at the first line starting with SetSystemPowerState, or at end of
                    // stream, which gives null.
                    while ((line = upgrader.StandardOutput.ReadLine()) != null && !line.StartsWith("SetSystemPowerState"))
                    {
                    }
                    return line;
                });
                // The program stays on its last message, so it is ended once the reset line came or time ran out.
                await Task.WhenAny(reset, Task.Delay(30000));
                // Killing the program closes its output, so the reading task ends with null if the
                // line never came.
                upgrader.Kill();
                nextion.Kill();
                Assert.Equal("SetSystemPowerState 0x00800000 0x00001000", await reset);
                // Everything nextion printed: the two display texts, each ending in a newline.
                Assert.Equal("textTitle.txt=\"Restarting\"\ntextDetail.txt=\"CAB Extracted\"\n", nextion.StandardOutput.ReadToEnd());
            }
            // Unlike OTHER.CAB, UPGRADE.CAB is removed after it is installed.
            Assert.False(File.Exists(cab));
            Assert.Equal("payload", File.ReadAllText(Path.Combine(folder, "payload.txt")));
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZaltaLio.Tests
{
    public class FormTests
    {
        static readonly string AppPath = Path.GetDirectoryName(typeof(FormZenvotia).Assembly.Location);

        // Shows the real form and pumps its messages until label1 passes the check or the time-out.
        static string WaitForLabel(Form form, Func<string, bool> check, int seconds)
        {
            Control label = form.Controls["label1"];
            Stopwatch clock = Stopwatch.StartNew();
            while (!check(label.Text) && clock.Elapsed.TotalSeconds < seconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return label.Text;
        }

        [Fact]
        public void ShowsEnglishWithoutSettingsAndTheLanguageThatSettingsNames()
        {
            string settings = Path.Combine(AppPath, "Settings.txt");
            File.Delete(settings);
            using (FormZenvotia form = new FormZenvotia("/nowhere/UPGRADE.CAB"))
            {
                form.Show();
                Assert.Equal("Upgrading the device", WaitForLabel(form, text => text != "Looking for cab file", 5));
                ComboBox combo = (ComboBox)form.Controls["comboBoxLanguages"];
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
    }
}

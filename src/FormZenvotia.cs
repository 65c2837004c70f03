/*
 * Runs a one-shot upgrade on a Windows CE device. On load it reads the display language from a
 * settings file and the matching status texts from an XML file. A two-second timer then waits for
 * five known processes to exit, or gives up waiting after a countdown. It then ends those
 * processes and installs the cab file with wceload. A reboot timer then sends two status messages
 * to a display on the serial port and force-resets the device.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Xml;
using System.Reflection;
using Microsoft.Win32;
using System.Runtime.InteropServices; // DllImport

namespace ZaltaLio
{
    public partial class FormZenvotia : Form
    {
        const int POWER_STATE_RESET = 0x00800000;  // Device restarts.
        const int POWER_FORCE = 0x00001000;  // Preform action without notifying applications. If power state already satisfies request, no action occurs.
        [DllImport("coredll.dll", SetLastError = true)]
        static extern int SetSystemPowerState(string psState, int StateFlags, int Options);
        /// <summary>
        /// Ends with a backslash so that file and folder names can be appended directly, as in
        /// "XML\" and "Settings.txt".
        /// </summary>
        private string AppPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\";
        private string XMLPath;
        private string ViewLanguage;
        private string CabFile;
        private string NextionMessage;
        /// <summary>
        /// Holds status texts indexed by the NAME value in Upgrade.xml; the shown code reads
        /// indices 0 to 5, and an index of 10 or more throws.
        /// </summary>
        string[] LanguageString = new string[10];
        /// <summary>
        /// Decremented before each check, so ticks 1 to 5 (counts 5 to 1) may wait and the sixth
        /// tick, at count 0, proceeds even if processes remain.
        /// </summary>
        int AppClosureCount = 6;
        public FormZenvotia(string path)
        {
            // Stored before InitializeComponent so the path is set before the enabled upgrade
            // timer can tick.
            CabFile = path;
            InitializeComponent();
        }
        private void FormZenvotia_Load(object sender, EventArgs e)
        {
            try
            {
                comboBoxLanguages.Items.Clear();
                XMLPath = AppPath + @"XML\";
                // LoadSettings must run before LoadXMLFile, because the XML parser picks text by
                // matching element names against ViewLanguage.
                LoadFileToCombo(comboBoxLanguages, XMLPath + "Languages.txt");
                LoadSettings(AppPath + "Settings.txt");
                LoadXMLFile(XMLPath + "Upgrade.xml");
                // If the XML gave no entry for index 0, this is null and the label shows no text.
                label1.Text = LanguageString[0];
                label1.Refresh();
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("Software\\Apps\\Zenvotia QiCControl", true);
                // Any failure in this block, such as a missing key making rk null, is swallowed
                // and the form still shows.
                rk.SetValue("Instl", 0, RegistryValueKind.DWord);
                rk.Flush();
            }
            catch
            {

            }
        }
        private void LoadXMLFile(string Filename)
        {
            string CurrentName = "";
            string CurrentValue = "";
            int CurrentIndex = 0;
            XmlTextReader XmlR = new XmlTextReader(Filename);
            try
            {
                // With no resolver, external references in the file are not fetched.
                XmlR.XmlResolver = null;
                while (XmlR.Read())
                {
                    switch (XmlR.NodeType)
                    {
                        case XmlNodeType.Element:
                            while (XmlR.MoveToNextAttribute()) ;
                            XmlR.MoveToElement();
                            CurrentName = XmlR.Name;
                            break;
                        case XmlNodeType.Text:
                            if (CurrentName == "NAME")
                            {
                                CurrentIndex = Convert.ToInt32(XmlR.Value);
                            }
                            else if (CurrentName == ViewLanguage)
                            {
                                // Text survives into the next OBJ, so an OBJ without the chosen
                                // language element stores the previous OBJ's text under its index.
                                CurrentValue = XmlR.Value;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            if (XmlR.Name == "OBJ")
                            {
                                // For example, NAME 3 and ENGL "Done" with ViewLanguage "ENGL"
                                // store "Done" at index 3 when the closing OBJ tag is read.
                                LanguageString[CurrentIndex] = CurrentValue;
                            }
                            break;
                        case XmlNodeType.Attribute:
                            break;
                    }
                }
            }
            catch
            {
                // A parse error or out-of-range index stops reading; entries stored before it are
                // kept.
                label1.Text = "Error: XML file :" + Filename;
            }
            finally
            {
                XmlR.Close();
            }
        }
        private void LoadSettings(string fileName)
        {
            if (File.Exists(fileName))
            {
                string sLine, sPar, sVal;
                int Posit = 0;
                try
                {
                    using (StreamReader sr = new StreamReader(fileName))
                    {
                        while ((sLine = sr.ReadLine()) != null)
                        {
                            // Splits on the first '=' only, so values may contain '='; a line with
                            // no '=' makes Substring throw, and reading stops.
                            Posit = sLine.IndexOf("=");
                            sPar = sLine.Substring(0, Posit);
                            sVal = sLine.Substring(Posit + 1, sLine.Length - Posit - 1);
                            switch (sPar)
                            {
                                case "LANGUAGE":
                                    // Keeps only the first four characters, for example "ENGLISH"
                                    // becomes "ENGL"; shorter values throw. If no LANGUAGE line
                                    // exists, ViewLanguage stays null and no XML text is selected.
                                    ViewLanguage = sVal.Substring(0, 4);
                                    break;
                            }
                        }
                    }
                }
                catch
                {
                    label1.Text = "Error: Settings file";
                }
            }
            else
            {
                ViewLanguage = "ENGL";
            }
        }
        private void LoadFileToCombo(ComboBox theCombo, string Filename)
        {
            StreamReader Lector = null;
            try
            {
                Lector = new StreamReader(Filename);
                while (!Lector.EndOfStream)
                {
                    // Lines are trimmed and blank ones skipped, so the combo holds only non-empty
                    // names.
                    String Line = Lector.ReadLine().Trim();
                    if (Line.Length > 0)
                    {
                        theCombo.Items.Add(Line);
                    }
                }
            }
            catch
            {
                label1.Text = "Error: Combo file :" + Filename;
            }
            finally
            {
                if (Lector != null)
                {
                    Lector.Close();
                }
            }
        }
        private void timerUpgrade_Tick(object sender, EventArgs e)
        {
            bool AppsRunning = false;
            AppClosureCount--;

            if (NativeAPI.FindProcessPID("ZenvotiaWatchDog.exe") != IntPtr.Zero)
            {
                AppsRunning = true;
            }
            if (NativeAPI.FindProcessPID("ZenvotiaWatchDogTX6.exe") != IntPtr.Zero)
            {
                AppsRunning = true;
            }
            if (NativeAPI.FindProcessPID("ZenvotiaWatchDogTX53.exe") != IntPtr.Zero)
            {
                AppsRunning = true;
            }
            if (NativeAPI.FindProcessPID("PrintEngine.exe") != IntPtr.Zero)
            {
                AppsRunning = true;
            }
            if (NativeAPI.FindProcessPID("ZenvotiaQicControl.exe") != IntPtr.Zero)
            {
                AppsRunning = true;
            }
            // While the countdown is positive and any listed process is alive, this tick only
            // updates the message; the timer fires again in two seconds.
            if (AppClosureCount > 0)
            {
                if (AppsRunning == true)
                {
                    label1.Text = LanguageString[5] + " " + AppClosureCount;
                    return;
                }
            }
            // Disabled before the long install work so no further tick can start a second upgrade.
            timerUpgrade.Enabled = false;

            if (File.Exists(CabFile))
            {
                label1.Text = LanguageString[1] + CabFile;
            }
            else
            {
                label1.Text = LanguageString[2] + CabFile;
                // With the timer already off, a missing cab leaves the form showing the message
                // and never reboots.
                return;
            }
            label1.Refresh();
            try
            {
                // Restarts from the first process whenever any kill returns false; it leaves only
                // when all five report true in one pass.
                do
                {
                    label1.Text = "Closing ZenvotiaWatchDog.exe";
                    label1.Refresh();
                    if (NativeAPI.FindAndKill("ZenvotiaWatchDog.exe") == true)
                    {
                        label1.Text = "Closing ZenvotiaWatchDogTX6.exe";
                        label1.Refresh();
                        if (NativeAPI.FindAndKill("ZenvotiaWatchDogTX6.exe") == true)
                        {
                            label1.Text = "Closing ZenvotiaWatchDogTX53.exe";
                            label1.Refresh();
                            if (NativeAPI.FindAndKill("ZenvotiaWatchDogTX53.exe") == true)
                            {
                                label1.Text = "Closing PrintEngine.exe";
                                label1.Refresh();
                                if (NativeAPI.FindAndKill("PrintEngine.exe") == true)
                                {
                                    label1.Text = "Closing ZenvotiaQicControl.exe";
                                    label1.Refresh();
                                    if (NativeAPI.FindAndKill("ZenvotiaQicControl.exe") == true)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                } while (true);
            }
            catch (Exception ex)
            {
                // An exception during the kills is shown, but the install below still runs.
                label1.Text = LanguageString[4] + "\r\n" + ex.Message;
            }
            string FinishAction = string.Empty;
            // The comparison is case-sensitive, so only a path ending in uppercase "UPGRADE.CAB"
            // passes 1 as the /delete argument.
            if (CabFile.EndsWith("UPGRADE.CAB"))
            {
                FinishAction = "1";
            }
            else
            {
                FinishAction = "0";
            }
            using (Process process = Process.Start("wceload.exe", "/noui /delete " + FinishAction + " \"" + CabFile + "\""))
            {
                // Blocks the UI thread until the installer exits.
                process.WaitForExit();

                if (process.ExitCode == 0)
                {
                    label1.Text = LanguageString[3];
                    NextionMessage = "textDetail.txt=\"CAB Extracted\"";
                }
                else
                {
                    label1.Text = LanguageString[4] + process.ExitCode;
                    NextionMessage = "textDetail.txt=\"CAB Failed\"";
                }
                // The reboot runs three seconds later, which leaves the result message visible on
                // screen.
                timerReboot.Enabled = true;
            }
        }
        public void WriteNextion(string theMessage)
        {
            // The port must already be open; the three 0xFF bytes after the text end the command.
            serialPort1.Write(theMessage);
            byte[] NextionCmd = new byte[3];
            NextionCmd[0] = 0xff;
            NextionCmd[1] = 0xff;
            NextionCmd[2] = 0xff;
            serialPort1.Write(NextionCmd, 0, 3);
        }
        private void timerReboot_Tick(object sender, EventArgs e)
        {
            try
            {
                // Disabled first so this handler runs only once.
                timerReboot.Enabled = false;
                serialPort1.Open();
                WriteNextion("textTitle.txt=\"Restarting\"");
                WriteNextion(NextionMessage);
                // Gives the queued bytes time to be sent before the reset.
                System.Threading.Thread.Sleep(1000);
            }
            catch
            {

            }
            finally
            {
                // Runs even if opening or writing the port failed, so the device is always reset;
                // with POWER_FORCE, running applications are not notified.
                SetSystemPowerState(null, POWER_STATE_RESET, POWER_FORCE);
            }

        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using JVDeviceManager;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The device manager on the stand-in device: its start, list, pages, Save/Reboot, file
    /// dialogs and knob.
    /// </summary>
    [Collection("UI")]
    public class DeviceManagerTests
    {
        /// <summary>
        /// Reads the brightness that the device currently holds, which lets a test see a slider
        /// take effect before anything is saved.
        /// </summary>
        [DllImport("JVSystem.dll")]
        static extern int GetBrightness();

        /// <summary>
        /// The Config folder with JVDeviceInfo.jvdcfg lies below this folder.
        /// </summary>
        static readonly string exeFolder = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);

        static string[] ListedPages(MainForm main)
        {
            // The texts of the main list's items, in list order.
            return UI.List(main).Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
        }

        /// <summary>
        /// Walks the whole control tree, taking each control's Text and also a ListBox's items, so
        /// that the file list on the Info page's Software tab can be found too.
        /// </summary>
        internal static List<string> Texts(Control root)
        {
            List<string> texts = new List<string>();
            foreach (Control control in root.Controls)
            {
                texts.Add(control.Text);
                // The items are cast to string; the info pages add only strings.
                if (control is ListBox)
                    texts.AddRange(((ListBox)control).Items.Cast<string>());
                texts.AddRange(Texts(control));
            }
            return texts;
        }

        internal static object RegistryValue(RegistryKey hive, string key, string name)
        {
            // The key must exist: OpenSubKey gives null for a missing key and the GetValue call
            // would then throw.
            using (RegistryKey registryKey = hive.OpenSubKey(key))
                return registryKey.GetValue(name);
        }

        /// <summary>
        /// Runs body as on a device of the given platform type (the stand-in coredll reads it).
        /// </summary>
        internal static void OnPlatform(string platform, Action body)
        {
            // m_bPlatformTypeRead is cleared before body and again in finally, so the platform set
            // here is taken up and does not outlast the call, even when body throws.
            FieldInfo read = typeof(Globals).GetField("m_bPlatformTypeRead", BindingFlags.NonPublic | BindingFlags.Static);
            Environment.SetEnvironmentVariable("DEVICE_PLATFORM", platform);
            read.SetValue(null, false);
            try
            {
                body();
            }
            finally
            {
                Environment.SetEnvironmentVariable("DEVICE_PLATFORM", null);
                read.SetValue(null, false);
            }
        }

        [Fact]
        public void StartListsTheVisiblePagesOfTheConfig()
        {
            UI.Run(() =>
            {
                MainForm main = new MainForm();

                // The constructor alone leaves the form visible; Application.Run is not needed to
                // fill the list.
                Assert.True(main.Visible);
                // The fourteen visible pages of the config, in config order.
                Assert.Equal(new[] { "Info", "Save/ Restore", "Display", "TCP/IP", "CAN", "Date/Time", "Password", "Startup",
                    "USB-Keyboard", "LEDs", "Keys", "Options", "Rotary Encoder", "SerialPort" }, ListedPages(main));
            });
        }

        [Fact]
        public void StartWithoutConfigSaysSoAndEnds()
        {
            // The config is moved aside and moved back in finally, even when an assertion fails.
            string config = Path.Combine(exeFolder, "Config", "JVDeviceInfo.jvdcfg");
            File.Move(config, config + ".away");
            try
            {
                UI.Run(() =>
                {
                    MainForm main = null;
                    // The one box is answered OK, after which the form has disposed itself, which
                    // is what Program.Main checks before Application.Run.
                    List<string> boxes = Dialogs.Answer(DialogResult.OK, () => main = new MainForm());

                    Assert.Single(boxes);
                    Assert.StartsWith("JVDeviceManager: Cannot open config file: ", boxes[0]);
                    Assert.True(main.IsDisposed);
                });
            }
            finally
            {
                File.Move(config + ".away", config);
            }
        }

        [Fact]
        public void PageKeepsEditsOnOKAndDropsThemOnCancel()
        {
            UI.Run(() =>
            {
                MainForm main = new MainForm();
                // The data object is taken before the page opens, and the same instance is checked
                // after each close.
                DialogDataTCPIP data = UI.Data<DialogDataTCPIP>(UI.Page<FormTCPIP>());

                UI.Open(main, "TCP/IP", DialogResult.OK, page =>
                {
                    // A fixed address enables the subnet field; OK then writes it into the data
                    // and marks it modified.
                    UI.Find<RadioButton>(page, "btnNoDHCP").Checked = true;
                    UI.Find<TextBox>(page, "edSubnetMask").Text = "255.255.0.0";
                    UI.Click(page, "buttonOK");
                });
                Assert.True(data.IsModified);
                Assert.Equal("255.255.0.0", data.m_subNet.ToString());

                // A second edit ended by Cancel leaves the data at the saved mask, and a third
                // opening shows that mask again, so the cancelled text is gone from the page as
                // well.
                UI.Open(main, "TCP/IP", DialogResult.OK, page =>
                {
                    UI.Find<TextBox>(page, "edSubnetMask").Text = "255.0.0.0";
                    UI.Click(page, "buttonCancel");
                });
                Assert.Equal("255.255.0.0", data.m_subNet.ToString());
                UI.Open(main, "TCP/IP", DialogResult.OK, page =>
                {
                    Assert.Equal("255.255.0.0", UI.Find<TextBox>(page, "edSubnetMask").Text);
                    UI.Click(page, "buttonCancel");
                });
            });
        }

        [Fact]
        public void InfoShowsTheConfigAndTheMemory()
        {
            UI.Run(() =>
            {
                MainForm main = new MainForm();
                List<string> texts = null;

                UI.Open(main, "Info", DialogResult.OK, page =>
                {
                    texts = Texts(page);
                    UI.Click(page, "buttonOK");
                });

                // Name, display, CPU, image version and a listed file come from the device info
                // config.
                Assert.Contains("JV Panel 5.7\"", texts);
                Assert.Contains("TFT colour LCD", texts);
                Assert.Contains("PXA270 520 MHz", texts);
                Assert.Contains("CE-IMAGE-0001", texts);
                Assert.Contains(@"\Windows\JVSystem.dll", texts);
                // The RAM figure is built the same way as TabPagesInfoMemory builds it.
                Assert.Contains(new Common.Memory().MemoryInfo.TotalSizeMB + " MB", texts);
            });
        }

        [Fact]
        public void ExportedConfigIsImportedBackThroughTheFileDialogs()
        {
            // Deleted first so that the first export asks no overwrite question.
            string file = Path.Combine(Path.GetTempPath(), "JVDevice_export.cfg");
            File.Delete(file);
            UI.Run(() =>
            {
                MainForm main = new MainForm();
                DialogDataDisplay display = UI.Data<DialogDataDisplay>(UI.Page<FormDisplay>());
                int brightness = display.m_brightness;

                // Opens Save/Restore, presses the given button, answers the file dialog that
                // follows with the temp file and OK, closes the page with OK, and returns the
                // boxes shown.
                Func<string, List<string>> saveRestore = button => UI.Open(main, "Save/ Restore", DialogResult.OK,
                    page =>
                    {
                        UI.Click(page, button);
                        UI.Click(page, "buttonOK");
                    },
                    dialog =>
                    {
                        ((JVOpenSaveFileDialog)dialog).FileName = file;
                        UI.Click(dialog, "buttonOK");
                    });

                saveRestore("btnExport");
                // The export holds the Display group with the current brightness.
                Assert.Contains("<Group Name=\"Display\"><Data><Brightness>" + brightness + "</Brightness>", File.ReadAllText(file));

                // The brightness is changed in memory only; the import puts back the exported
                // value, marks the data modified and makes a reboot necessary.
                display.m_brightness = brightness + 5;
                saveRestore("btnImport");

                Assert.Equal(brightness, display.m_brightness);
                Assert.True(display.IsModified);
                Assert.True(main.MustReboot);
                // the imported file is closed again, so it can be exported to once more
                Assert.Equal(new[] { "Save File...: File " + file + " already exist! Do you wan't to override existing File?" }, saveRestore("btnExport"));
            });
        }

        [Fact]
        public void ResetTakesTheShippedDefaults()
        {
            UI.Run(() =>
            {
                MainForm main = new MainForm();
                DialogDataDisplay display = UI.Data<DialogDataDisplay>(UI.Page<FormDisplay>());
                // Any value other than the default shows that the reset wrote it; the default here
                // is 60.
                display.m_brightness = 10;

                List<string> boxes = UI.Open(main, "Save/ Restore", DialogResult.OK, page =>
                {
                    UI.Click(page, "btnReset");
                    UI.Click(page, "buttonOK");
                });

                // The confirmation, answered OK, is the only box shown.
                Assert.Equal(new[] { "Reset to default: Do you really want to set all values to default?" }, boxes);
                Assert.Equal(60, display.m_brightness);
            });
        }

        [Fact]
        public void ImportOfAFileLackingAGroupTakesTheOthers()
        {
            string file = Path.Combine(Path.GetTempPath(), "JVDevice_partial.cfg");
            // Only the TCP/IP group is in the file.
            File.WriteAllText(file, "<JVDevice><Groups><Group Name=\"TCP/IP\"><Data><Subnet>255.255.255.128</Subnet></Data></Group></Groups></JVDevice>");
            UI.Run(() =>
            {
                MainForm main = new MainForm();

                // The import reports false for the groups it lacks, yet the TCP/IP value it found
                // is taken.
                Assert.False(main.ImportConfigFromXML(file, null));
                Assert.Equal("255.255.255.128", UI.Data<DialogDataTCPIP>(UI.Page<FormTCPIP>()).m_subNet.ToString());
            });
        }

        [Fact]
        public void SaveRestoreOffersPrepareAndSystemUpdateOnJV10xxOnly()
        {
            UI.Run(() =>
            {
                // On the default platform the system update button stays hidden.
                FormSaveRestore page = new FormSaveRestore();
                page.Show();
                Assert.False(UI.Find<Button>(page, "btnSystemUpdate").Visible);
                OnPlatform("UN31", () =>
                {
                    // A new page is built inside OnPlatform, so it is set up for UN31.
                    page = new FormSaveRestore();
                    page.Show();
                    Assert.True(UI.Find<Button>(page, "btnRestartImageMode").Visible);
                    Assert.True(UI.Find<Button>(page, "btnSystemUpdate").Visible);
                });
            });
        }

        [Fact]
        public void DisplaySlidersChangeTheDeviceLiveAndCancelRestoresThem()
        {
            UI.Run(() =>
            {
                MainForm main = new MainForm();
                // m_initialBrightness is the value before the page changes anything.
                int initial = UI.Data<DialogDataDisplay>(UI.Page<FormDisplay>()).m_initialBrightness;
                int live = -1;

                UI.Open(main, "Display", DialogResult.OK, page =>
                {
                    // Moving the slider sets the device brightness at once; Cancel then puts back
                    // the initial value.
                    UI.Find<TrackBar>(page, "tbBrightness").Value = 33;
                    live = GetBrightness();
                    UI.Click(page, "buttonCancel");
                });

                Assert.Equal(33, live);
                Assert.Equal(initial, GetBrightness());
            });
        }

        [Fact]
        public void PortraitModeOnJV10xxNeedsNoAngleNorCalibrationFlag()
        {
            // Angle and setupok are deleted so the load must work without them; finally writes
            // them back as 0 and 1.
            string drivers = @"System\GDI\Drivers", touch = @"HARDWARE\DEVICEMAP\TOUCH";
            Registry.LocalMachine.OpenSubKey(drivers, true).DeleteValue("Angle");
            Registry.LocalMachine.OpenSubKey(touch, true).DeleteValue("setupok");
            try
            {
                OnPlatform("UN31", () =>
                {
                    DialogDataDisplay data = new DialogDataDisplay();
                    Assert.True(data.LoadConfigFromDevice());
                    // Without Angle, portrait mode loads as off.
                    Assert.False(data.m_enablePortraitMode);

                    data.m_enablePortraitMode = true;
                    Assert.True(data.SaveConfigToDevice());
                    Assert.True(data.MustReboot);
                });
                // Saving portrait mode on UN31 writes Angle as 1, checked after the platform is
                // reset.
                Assert.Equal(1, RegistryValue(Registry.LocalMachine, drivers, "Angle"));
            }
            finally
            {
                Registry.LocalMachine.OpenSubKey(drivers, true).SetValue("Angle", 0);
                Registry.LocalMachine.OpenSubKey(touch, true).SetValue("setupok", 1);
            }
        }

        [Fact]
        public void FixedAddressIsSavedToTheAdapterBySaveReboot()
        {
            UI.Run(() =>
            {
                MainForm main = new MainForm();
                UI.Open(main, "TCP/IP", DialogResult.OK, page =>
                {
                    UI.Find<RadioButton>(page, "btnNoDHCP").Checked = true;
                    UI.Find<TextBox>(page, "edIPAddress").Text = "192.168.7.20";
                    UI.Click(page, "buttonOK");
                });

                // Save/Reboot asks once; the answer from UI.SaveReboot goes through, and the form
                // is closed after saving.
                Assert.Equal(new[] { "Device Manager: Do you really want to save your changes?" }, UI.SaveReboot(main));
                Assert.True(main.IsDisposed);
            });
            string key = @"Comm\LAN90001\Parms\TcpIP";
            Assert.Equal(0, RegistryValue(Registry.LocalMachine, key, "EnableDHCP"));
            // The adapter stores its address as a string array.
            Assert.Equal(new[] { "192.168.7.20" }, RegistryValue(Registry.LocalMachine, key, "IpAddress"));
        }

        [Fact]
        public void DHCPDisablesTheAddressFields()
        {
            UI.Run(() =>
            {
                MainForm main = new MainForm();
                UI.Open(main, "TCP/IP", DialogResult.OK, page =>
                {
                    // Choosing DHCP disables the address field and choosing a fixed address
                    // enables it again, without closing the page.
                    UI.Find<RadioButton>(page, "btnDHCP").Checked = true;
                    Assert.False(UI.Find<TextBox>(page, "edIPAddress").Enabled);
                    UI.Find<RadioButton>(page, "btnNoDHCP").Checked = true;
                    Assert.True(UI.Find<TextBox>(page, "edIPAddress").Enabled);
                    UI.Click(page, "buttonCancel");
                });
            });
        }

        [Fact]
        public void CancelAsksWhenModifiedAndStaysWhenDeclined()
        {
            UI.Run(() =>
            {
                MainForm main = new MainForm();
                // Any modified page makes Cancel ask before closing.
                UI.Page<FormDisplay>().IsModified = true;

                // Declining with Cancel keeps the application open.
                List<string> boxes = Dialogs.Answer(DialogResult.Cancel, () => UI.Click(main, "buttonCancel"));

                Assert.Equal(new[] { "Device Manager: Do you really want to close the application an loose all changes?" }, boxes);
                Assert.False(main.IsDisposed);
            });
        }

        [Fact]
        public void KnobPressTurnAndPressStepTheValue()
        {
            UI.Run(() =>
            {
                FormDisplay page = new FormDisplay();
                page.Show();
                NumericUpDown minutes = UI.Find<NumericUpDown>(page, "edScreenSaverMinutes");
                minutes.Value = 5;

                // A press puts the box into input mode, shown in salmon; up, up, down steps 5 to
                // 6, 7 and back to 6, and the second press leaves input mode and keeps 6.
                UI.Knob(minutes, 0x86);
                Assert.Equal(System.Drawing.Color.Salmon, minutes.BackColor);
                UI.Knob(minutes, 0x85);
                UI.Knob(minutes, 0x85);
                UI.Knob(minutes, 0x84);
                UI.Knob(minutes, 0x86);

                Assert.Equal(6, minutes.Value);
                Assert.NotEqual(System.Drawing.Color.Salmon, minutes.BackColor);

                // A text box added later takes the knob the same way: press, one step up to 1,
                // press.
                JVNumericTextBox box = new JVNumericTextBox();
                page.Controls.Add(box);
                UI.Knob(box, 0x86);
                UI.Knob(box, 0x85);
                UI.Knob(box, 0x86);
                Assert.Equal(1, box.Value);
                Assert.NotEqual(System.Drawing.Color.Salmon, box.BackColor);
            });
        }

        [Fact]
        public void KnobTurnsMoveTheListsOneSelection()
        {
            UI.Run(() =>
            {
                ListView list = UI.List(new MainForm());

                // The press and three turns leave the second item as the single selection.
                UI.Knob(list, 0x86);
                UI.Knob(list, 0x85);
                UI.Knob(list, 0x85);
                UI.Knob(list, 0x84);

                Assert.Equal(new[] { 1 }, list.SelectedIndices.Cast<int>().ToArray());
            });
        }

        [Fact]
        public void LEDMeterShowsAFreshLevelForAFullTimeout()
        {
            UI.Run(() =>
            {
                Form form = new Form();
                JVLEDMeter meter = new JVLEDMeter();
                form.Controls.Add(meter);
                // The meter's own timer is reached by reflection, so the test can count its ticks.
                Timer timer = (Timer)typeof(JVLEDMeter).GetField("m_timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(meter);
                Timer later = new Timer();
                later.Interval = 400;
                // DateTime.MinValue marks that no level has been set yet.
                DateTime set = DateTime.MinValue;
                double shown = 0;
                // 400 ms after the meter's timer ticks, a fresh level is set; the next tick clears it
                timer.Tick += delegate
                {
                    // The first tick starts the 400 ms wait; the tick after the level is set
                    // measures how long the level was shown and ends the dialog.
                    if (set == DateTime.MinValue)
                        later.Start();
                    else
                    {
                        shown = (DateTime.Now - set).TotalMilliseconds;
                        form.Close();
                    }
                };
                later.Tick += delegate
                {
                    later.Stop();
                    meter.SetMeterLevel(3);
                    set = DateTime.Now;
                };

                // ShowDialog runs the timers until the tick handler closes the form.
                form.ShowDialog();

                // More than 450 ms means the level was shown for longer than the 400 ms left of
                // the earlier wait would allow, so setting it started a new timeout.
                Assert.True(shown > 450);
            });
        }

        [Fact]
        public void KnobStepsStayInsideMinAndMax()
        {
            UI.Run(() =>
            {
                // A plain TextBox and no input control; only the clamping of CalculateNewValue is
                // checked.
                RotaryEncoderManager manager = new RotaryEncoderManager(new TextBox(), null);
                manager.MinValue = 1;
                manager.MaxValue = 10;

                // 8 + 5 = 13 is held at MaxValue 10, 3 - 5 = -2 at MinValue 1, and 4 + 3 = 7 needs
                // no clamping.
                Assert.Equal(10, manager.CalculateNewValue(true, 8, 5));
                Assert.Equal(1, manager.CalculateNewValue(false, 3, 5));
                Assert.Equal(7, manager.CalculateNewValue(true, 4, 3));
            });
        }

        [Fact]
        public void FileDialogListsFoldersThenFilteredFilesAndOpensFolders()
        {
            // A folder with a subfolder, a .cfg and a .txt file, and another .cfg file inside the
            // subfolder.
            string folder = Path.Combine(Path.GetTempPath(), "JVDialogTest");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "a.cfg"), "");
            File.WriteAllText(Path.Combine(folder, "b.txt"), "");
            File.WriteAllText(Path.Combine(folder, "sub", "c.cfg"), "");
            UI.Run(() =>
            {
                JVOpenFileDialog dialog = new JVOpenFileDialog();
                dialog.Filter = "Configuration files (*.cfg)|*.cfg|All Files (*.*)|*.*";
                dialog.InitialDirectory = folder;
                string[] first = null, inSub = null, all = null;

                DialogResult result = DialogResult.None;
                // The dialog is shown and the body runs on the open form; any box is answered OK.
                Dialogs.Run(() => result = dialog.ShowDialog(), DialogResult.OK, form =>
                {
                    ListView list = UI.Find<ListView>(form, "fileListView");
                    Func<string[]> items = () => list.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
                    first = items();
                    UI.Activate(list, "sub");
                    inSub = items();
                    UI.Activate(list, "..");
                    UI.Find<ComboBox>(form, "cbFilter").SelectedIndex = 1;
                    all = items();
                    UI.Activate(list, "a.cfg");
                });

                // ".." comes first even in the starting folder, then folders, then files that
                // match the *.cfg filter.
                Assert.Equal(new[] { "..", "sub", "a.cfg" }, first);
                Assert.Equal(new[] { "..", "c.cfg" }, inSub);
                // With the All Files filter b.txt is listed as well.
                Assert.Equal(new[] { "..", "sub", "a.cfg", "b.txt" }, all);
                Assert.Equal(DialogResult.OK, result);
                // Activating a file ends the dialog with OK and the file's full path.
                Assert.Equal(Path.Combine(folder, "a.cfg"), dialog.FileName);
            });
        }

        [Fact]
        public void SaveDialogAsksBeforeOverwriting()
        {
            // The file exists, so OK asks before overwriting.
            string file = Path.Combine(Path.GetTempPath(), "JVDevice_exists.cfg");
            File.WriteAllText(file, "");
            UI.Run(() =>
            {
                JVSaveFileDialog dialog = new JVSaveFileDialog();
                bool staysOpen = false;
                List<string> boxes = Dialogs.Run(() => dialog.ShowDialog(), DialogResult.Cancel, form =>
                {
                    dialog.FileName = file;
                    UI.Click(form, "buttonOK");
                    staysOpen = form.Visible;
                    UI.Click(form, "buttonCancel");
                });

                // The overwrite question is answered with Cancel, so the dialog stays open until
                // its own Cancel button closes it.
                Assert.True(staysOpen);
                Assert.Equal(new[] { "Save File...: File " + file + " already exist! Do you wan't to override existing File?" }, boxes);
            });
        }
    }
}

/*
 * Drives the device manager's configuration pages through their real forms and then checks what
 * reached the device: registry values, files, XML configuration files or the system clock. Most
 * tests use ChangeAndSave, which opens a page from a new MainForm, applies one change, presses OK
 * and runs Save/Reboot. Others work on a page's data object directly through its load, save,
 * import and export methods, which tests one rule without any window. Message boxes come back from
 * Dialogs and the UI helpers as "caption: text" strings, so tests check both what was shown and
 * what was written. Several tests delete or restore what they changed in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using JVDeviceManager;
using JVDeviceManager.Controls;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The pages that MainForm lists besides Info, Save/Restore, Display and TCP/IP:
    /// each opened from the list, changed, and saved to the device by Save/Reboot.
    /// </summary>
    [Collection("UI")]
    public class PagesTests
    {
        /// <summary>
        /// Sequential layout and field order must match the platform's SYSTEMTIME of eight 16-bit
        /// fields, because GetLocalTime fills it by position; reordering the fields would scramble
        /// the date read back.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct SYSTEMTIME
        {
            public ushort wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
        }

        /// <summary>
        /// Reads the device's local clock from the platform itself, so the Date/Time test checks
        /// the system clock rather than anything the form holds.
        /// </summary>
        [DllImport("coredll.dll")]
        static extern void GetLocalTime(out SYSTEMTIME st);

        /// <summary>
        /// Reads one value under HKEY_LOCAL_MACHINE, passing the key path and value name unchanged
        /// to DeviceManagerTests.RegistryValue.
        /// </summary>
        static object HKLM(string key, string name)
        {
            return DeviceManagerTests.RegistryValue(Registry.LocalMachine, key, name);
        }

        /// <summary>
        /// Starts the device manager, works on one page and saves it with Save/Reboot.
        /// </summary>
        static List<string> ChangeAndSave(string page, Action<Form> change)
        {
            // Assigned inside the UI.Run delegate, so it holds a list only once that delegate has
            // reached Save/Reboot.
            List<string> boxes = null;
            UI.Run(() =>
            {
                MainForm main = new MainForm();
                // The change runs before OK is pressed, so OK accepts it; Save/Reboot follows only
                // after UI.Open returns.
                UI.Open(main, page, DialogResult.OK, form =>
                {
                    change(form);
                    UI.Click(form, "buttonOK");
                });
                // Only the message boxes from Save/Reboot are returned; whatever UI.Open collected
                // while the page was open is dropped.
                boxes = UI.SaveReboot(main);
            });
            return boxes;
        }

        [Fact]
        public void CANPageHoldsNoSettings()
        {
            UI.Run(() =>
            {
                MainForm main = new MainForm();
                // OK is pressed without any change, and the assertion expects MainForm to stay
                // unmodified, so this page has nothing to save.
                UI.Open(main, "CAN", DialogResult.OK, page => UI.Click(page, "buttonOK"));

                Assert.False(main.IsModified);
            });
        }

        [Fact]
        public void DateTimeOKSetsTheDeviceClock()
        {
            UI.Run(() =>
            {
                MainForm main = new MainForm();
                UI.Open(main, "Date/Time", DialogResult.OK, page =>
                {
                    // The calendar supplies the date and the picker the time; the check below
                    // compares only down to the minute.
                    UI.Find<MonthCalendar>(page, "calDate").SetDate(new DateTime(2031, 5, 17));
                    UI.Find<DateTimePicker>(page, "dtpTime").Value = new DateTime(2031, 5, 17, 12, 34, 0);
                    UI.Click(page, "buttonOK");
                });
            });

            SYSTEMTIME st;
            GetLocalTime(out st);
            // Seconds are zeroed on both sides because the clock keeps running between OK and this
            // read.
            Assert.Equal(new DateTime(2031, 5, 17, 12, 34, 0), new DateTime(st.wYear, st.wMonth, st.wDay, st.wHour, st.wMinute, 0));
            File.Delete("/Windows/clock-offset");
        }

        [Fact]
        public void PasswordChangesOnlyWhenTheOldOneMatches()
        {
            try
            {
                UI.Run(() =>
                {
                    MainForm main = new MainForm();
                    // Each call opens a fresh Password page, enters the given old password and the
                    // new one twice, presses the change button and then OK, so the two calls below
                    // differ only in the old password.
                    Action<string> change = old => UI.Open(main, "Password", DialogResult.OK, page =>
                    {
                        UI.Find<TextBox>(page, "edOldPassword").Text = old;
                        UI.Find<TextBox>(page, "edNewPassword").Text = "secret";
                        UI.Find<TextBox>(page, "edRetypePassword").Text = "secret";
                        UI.Click(page, "btnChangePassword");
                        UI.Click(page, "buttonOK");
                    });

                    // Dialogs.Answer answers every message box shown during the call with OK and
                    // returns them; a wrong old password must produce exactly this one box.
                    Assert.Equal(new[] { "Password: Old Password not identical" }, Dialogs.Answer(DialogResult.OK, () => change("wrong")));
                    // The second try passes "admin", so the test expects it to be the current
                    // password, still unchanged after the refused first try.
                    Assert.Equal(new[] { "Password: New Password is set" }, Dialogs.Answer(DialogResult.OK, () => change("admin")));
                    // Save/Reboot saves the page that the button has set on the device already
                    Assert.True(UI.Page<FormPassword>().SaveConfigToDevice());
                });
                // Read after UI.Run returns; the new password must be in the file once surrounding
                // whitespace is trimmed.
                Assert.Equal("secret", File.ReadAllText("/Windows/ftp-password").Trim());
            }
            finally
            {
                // Deleted in finally so the password file is removed even when an assertion fails.
                File.Delete("/Windows/ftp-password");
            }
        }

        [Fact]
        public void StartupStartsTheApplicationChosenInTheFileDialog()
        {
            string application = "/Flash/MyApp.exe";
            // An empty file is enough, since the file dialog only has to list it by name.
            File.WriteAllText(application, "");
            // An empty external application, as a Save/Reboot with another start mode leaves it.
            File.WriteAllLines("/Flash/JVRStart.bat", new[] {
                "@echo off",
                "rem $1 (don't delete this line)",
                "rem SET USER_APPL_EXE=\"\\Flash\\Solnolia\\JetViewRuntime\\JetViewCERT.exe\"",
                "SET USER_APPL_EXE=\"\\Flash\\Solnolia\\JVER\\JVERCE.exe\"",
                "rem SET USER_APPL_EXE=\"\"" });
            UI.Run(() =>
            {
                MainForm main = new MainForm();
                // Two steps in order: the first gets the Startup page, and the second gets the
                // next modal window, the file dialog that btnApplication opens; the page's OK
                // click comes only after that modal dialog returns.
                UI.Open(main, "Startup", DialogResult.OK,
                    page =>
                    {
                        UI.Find<CheckBox>(page, "cbStartApplication").Checked = true;
                        UI.Find<RadioButton>(page, "btnExternalApplication").Checked = true;
                        UI.Click(page, "btnApplication");
                        UI.Click(page, "buttonOK");
                    },
                    dialog =>
                    {
                        // Activating the folder entry moves the dialog into it, and activating the
                        // file entry then picks the file.
                        UI.Activate(UI.Find<ListView>(dialog, "fileListView"), "Flash");
                        UI.Activate(UI.Find<ListView>(dialog, "fileListView"), "MyApp.exe");
                    });
                UI.SaveReboot(main);
            });

            string[] lines = File.ReadAllLines("/Flash/JVRStart.bat");
            // The marker line written above must survive the save, and the active SET line must
            // now name the chosen file; only the line's start and end are checked.
            Assert.Contains("rem $1 (don't delete this line)", lines);
            Assert.Contains(lines, line => line.StartsWith("SET USER_APPL_EXE=\"") && line.EndsWith("MyApp.exe\""));
        }

        [Fact]
        public void StartupFileWithoutTheMarkerLineIsUpgradedOnSave()
        {
            File.WriteAllLines("/Flash/JVRStart.bat", new[] {
                "@echo off",
                "rem  Add your application and needed files here",
                "rem SET USER_APPL_EXE=\"\\Flash\\Solnolia\\JetViewRuntime\\JetViewCERT.exe\"",
                "SET USER_APPL_EXE=\"\\Flash\\Solnolia\\JVER\\JVERCE.exe\"",
                "START %USER_APPL_EXE%" });
            // Expected content after a save: the marker line is inserted right after the first
            // comment line, an empty rem SET line follows the active SET line, and every other
            // line keeps its place.
            string[] upgraded = {
                "@echo off",
                "rem  Add your application and needed files here",
                "rem $1 (don't delete this line)",
                "rem SET USER_APPL_EXE=\"\\Flash\\Solnolia\\JetViewRuntime\\JetViewCERT.exe\"",
                "SET USER_APPL_EXE=\"\\Flash\\Solnolia\\JVER\\JVERCE.exe\"",
                "rem SET USER_APPL_EXE=\"\"",
                "START %USER_APPL_EXE%" };
            // the browser has no start page yet
            RegistryKey browser = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\Main", true);
            object startPage = browser.GetValue("Start Page");
            browser.DeleteValue("Start Page");
            try
            {
                // the second save keeps the marker line that the first one added
                for (int save = 1; save <= 2; save++)
                {
                    DialogDataStartup data = new DialogDataStartup();
                    // Loading must set m_hasStartJVER and not m_hasStartExternalApplication,
                    // matching the active SET line in the file above.
                    Assert.True(data.LoadConfigFromDevice());
                    Assert.True(data.m_hasStartJVER);
                    Assert.False(data.m_hasStartExternalApplication);

                    Assert.True(data.SaveConfigToDevice());

                    // Compared line by line after each pass, so a second marker or a second empty
                    // SET line on the second pass would fail here.
                    Assert.Equal(upgraded, File.ReadAllLines("/Flash/JVRStart.bat"));
                }
            }
            finally
            {
                // Puts back the start page removed before the loop, even when an assertion failed.
                browser.SetValue("Start Page", startPage);
            }
        }

        [Fact]
        public void USBKeyboardRegistersAreWrittenToItsFile()
        {
            ChangeAndSave("USB-Keyboard", page =>
            {
                // Two fields of the keyboard page land in different elements of one XML file: the
                // start register under Keys and the poll frequency under LEDs.
                UI.Find<NumericUpDown>(page, "edKeyStartRegister").Value = 300;
                UI.Find<NumericUpDown>(page, "edPollFreqency").Value = 500;
            });

            XmlDocument doc = new XmlDocument();
            doc.Load("/Flash/Solnolia/USB/JHIConf.xml");
            Assert.Equal("300", doc.SelectSingleNode("//Keys/@StartRegister").Value);
            Assert.Equal("500", doc.SelectSingleNode("//LEDs/@PollFrequency").Value);
        }

        [Fact]
        public void LEDSourceChangedInTheGridReachesTheFile()
        {
            ChangeAndSave("LEDs", page =>
            {
                DataGridLEDs grid = UI.Find<DataGridLEDs>(page, "dataGridLEDs");
                // DataGridCell takes row then column, so this is row 2, column 1; Return there
                // must open the column's combo-box editor, which is found among the grid's child
                // controls.
                grid.CurrentCell = new DataGridCell(2, 1);
                UI.Key(grid, (int)VK.RETURN);
                ComboBox editor = grid.Controls.OfType<JVGridComboBox>().Single();
                Assert.True(editor.Visible);
                editor.SelectedItem = "Controller";
            });

            XmlDocument doc = new XmlDocument();
            doc.Load("/Flash/Solnolia/USB/BLKConf.xml");
            // The test expects "Controller" to be stored as source 2 for the LED numbered 3, while
            // LED 2 keeps source 1, so only the edited row changes.
            Assert.Equal("2", doc.SelectSingleNode("//LED[@Number='3']/@Source").Value);
            Assert.Equal("1", doc.SelectSingleNode("//LED[@Number='2']/@Source").Value);
        }

        [Fact]
        public void ImportedInterfaceTypeReplacesTheLoadedOne()
        {
            DialogDataLEDs data = new DialogDataLEDs();
            XmlDocument doc = new XmlDocument();
            // Two Service elements are imported into the same data object one after another; the
            // export must show only the second type, so a later import replaces the earlier one.
            foreach (string type in new[] { "0", "3" })
            {
                doc.LoadXml("<Data><Service InterfaceType=\"" + type + "\" /></Data>");
                Assert.True(data.ImportConfigFromXML(doc.DocumentElement));
            }

            StringWriter exported = new StringWriter();
            data.ExportConfigToXML(new XmlTextWriter(exported));
            // Only the start of the export is checked: the Service element must be the first thing
            // written.
            Assert.StartsWith("<Service InterfaceType=\"3\"", exported.ToString());
        }

        [Fact]
        public void KnobOpensTheGridsCellEditor()
        {
            UI.Run(() =>
            {
                // A MainForm is constructed but not kept; the LEDs page is then taken through
                // UI.Page and shown on its own, outside MainForm's list.
                new MainForm();
                FormLEDs page = UI.Page<FormLEDs>();
                page.Show();
                DataGridLEDs grid = UI.Find<DataGridLEDs>(page, "dataGridLEDs");
                ComboBox editor = grid.Controls.OfType<JVGridComboBox>().Single();

                // The same knob event is sent twice: after the first the header turns Salmon, and
                // only after the second must the cell editor be visible.
                UI.Knob(grid, 0x86);
                Assert.Equal(System.Drawing.Color.Salmon, grid.HeaderBackColor);
                UI.Knob(grid, 0x86);

                Assert.True(editor.Visible);
            });
        }

        [Fact]
        public void KeysSwitchesTheSoftKeyboard()
        {
            // Unchecking the soft keyboard box must be saved as AllowChange 0 under the current
            // user's Sip key.
            ChangeAndSave("Keys", page => UI.Find<CheckBox>(page, "btnEnableSIP").Checked = false);

            Assert.Equal(0, DeviceManagerTests.RegistryValue(Registry.CurrentUser, @"ControlPanel\Sip", "AllowChange"));
        }

        [Fact]
        public void OptionsSetMouseSupportAndStartKey()
        {
            ChangeAndSave("Options", page =>
            {
                UI.Find<CheckBox>(page, "btnUSBMouseSupport").Checked = true;
                UI.Find<CheckBox>(page, "btnStartKey").Checked = true;
                // Index 1 of the start key list is chosen; the assertion below expects the startup
                // path as the value named "113" under HOTKEYS.
                UI.Find<ComboBox>(page, "cbStartKey").SelectedIndex = 1;
            });

            Assert.Equal(1, HKLM(@"Drivers\Display\MNVideo\PXA27x", "Mouse"));
            Assert.Equal(DialogDataOptions.cszStartupPath, HKLM(@"SOFTWARE\Evnezo\HOTKEYS", "113"));
        }

        [Fact]
        public void StartKeyZeroIsNone()
        {
            DialogDataOptions data = new DialogDataOptions();
            data.m_HasStartKey = true;
            // With the start key enabled but index 0, saving must leave no HOTKEYS value equal to
            // the startup path.
            data.m_StartKey = 0;

            data.SaveConfigToDevice();

            using (RegistryKey hotkeys = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Evnezo\HOTKEYS"))
                Assert.DoesNotContain(hotkeys.GetValueNames(), name => DialogDataOptions.cszStartupPath.Equals(hotkeys.GetValue(name)));
        }

        [Fact]
        public void RotaryEncoderLevelsAreWrittenToTheKeypad()
        {
            // Step 1 on the page must be written as the keypad's speed level 1.
            ChangeAndSave("Rotary Encoder", page => UI.Find<NumericUpDown>(page, "edStep1").Value = 70);

            Assert.Equal(70, HKLM(@"Drivers\BuiltIn\KEYPAD", "RotaryEventSpeedLevel_1"));
        }

        [Fact]
        public void RotaryEncoderLevelsAreNotTouchedOnJV10xx()
        {
            // Read before saving, so the comparison below shows whether the save changed level 2,
            // whatever its value was.
            object before = HKLM(@"Drivers\BuiltIn\KEYPAD", "RotaryEventSpeedLevel_2");
            // Load and save run inside DeviceManagerTests.OnPlatform with "UN31"; both must still
            // report success even though level 2 must stay unwritten.
            DeviceManagerTests.OnPlatform("UN31", () =>
            {
                DialogDataRotaryEncoder data = new DialogDataRotaryEncoder();
                Assert.True(data.LoadConfigFromDevice());
                data.m_step2 = 99;
                Assert.True(data.SaveConfigToDevice());
            });

            Assert.Equal(before, HKLM(@"Drivers\BuiltIn\KEYPAD", "RotaryEventSpeedLevel_2"));
        }

        [Fact]
        public void SerialPortSettingsAreSavedAndRebootTheDevice()
        {
            // The baud rate is picked by item, so "19200" must be one of the combo box's items;
            // the registry stores it as a string.
            List<string> boxes = ChangeAndSave("SerialPort", page => UI.Find<ComboBox>(page, "cbCOMBaud").SelectedItem = "19200");

            // The only message box during Save/Reboot is the reboot confirmation; the stored value
            // below shows the save went ahead.
            Assert.Equal(new[] { "Device Manager: Do you really want to save your changes and reboot the device?" }, boxes);
            Assert.Equal("19200", HKLM(@"Software\Solnolia\Config\COM", "baud"));
        }

        [Fact]
        public void SolnoliaAppearsOnCtrlShiftJAndRegisters()
        {
            List<string> boxes = null;
            UI.Run(() =>
            {
                MainForm main = new MainForm();
                ListView list = UI.List(main);
                // The page must not be listed before the key combination below is sent.
                Assert.DoesNotContain(list.Items.Cast<ListViewItem>(), item => item.Text == "Solnolia");

                // OnKeyDown is protected, so it is called through reflection on the list view
                // itself, with J pressed together with Control and Shift.
                typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(list, new object[] { new KeyEventArgs(Keys.J | Keys.Control | Keys.Shift) });

                // Here the boxes come from UI.Open, so they are the ones shown while the page was
                // open.
                boxes = UI.Open(main, "Solnolia", DialogResult.OK, page =>
                {
                    UI.Find<CheckBox>(page, "cbRegisterSoftware").Checked = true;
                    UI.Find<CheckBox>(page, "cbDesktopShortcut").Checked = true;
                    UI.Click(page, "btnRegister");
                    UI.Click(page, "buttonOK");
                });
            });

            // Both boxes come from one press of the register button, software first and shortcuts
            // second, matching the two checked boxes.
            Assert.Equal(new[] { "JVDeviceManager: Register Software succeeded", "JVDeviceManager: Register Desktop Shortcuts succeeded" }, boxes);
            // The shortcut file's whole content is compared, not only its existence.
            Assert.Equal("38#\"\\Flash\\Solnolia\\Config\\JVStartup.exe\"", File.ReadAllText("/Windows/Desktop/JV Device Manager.lnk"));
            // Compared with a one-element string array, so the value must read back as a list of
            // strings, as a multi-string value does.
            Assert.Equal(new[] { "\\Flash\\Solnolia\\System\\" }, HKLM("Loader", "SystemPath"));
            // the project files' extensions, icon and open command are the keys' default values
            Func<string, object> classes = key => DeviceManagerTests.RegistryValue(Registry.ClassesRoot, key, "");
            // Both extensions must map to the same file class, whose icon and open command are
            // checked next.
            Assert.Equal("jverfile", classes(".jor"));
            Assert.Equal("jverfile", classes(".jrp"));
            Assert.Equal("\\Flash\\Solnolia\\JVER\\JVERCE.exe,-128", classes(@"jverfile\DefaultIcon"));
            Assert.Equal("\\Flash\\Solnolia\\JVER\\JVERCE.exe \"%1\"", classes(@"jverfile\Shell\Open\Command"));
        }

        [Fact]
        public void RegisterSoftwareReportsAFileThatFails()
        {
            List<string> boxes = null;
            UI.Run(() =>
            {
                // The page is built without MainForm, and its data object gets one extra file path
                // that does not exist before registering.
                FormSolnolia page = new FormSolnolia();
                UI.Data<DialogDataSolnolia>(page).m_files.Add(@"\Flash\Solnolia\System\Missing.dll");
                UI.Find<CheckBox>(page, "cbRegisterSoftware").Checked = true;
                page.Show();
                // Only the button press is wrapped, so only the boxes shown by registering are
                // collected.
                boxes = Dialogs.Answer(DialogResult.OK, () => UI.Click(page, "btnRegister"));
            });

            // The failure message is the only box, so no success message may follow a failed file.
            Assert.Equal(new[] { @"JVDeviceManager: Couldn't Register \Flash\Solnolia\System\Missing.dll" }, boxes);
        }
    }
}

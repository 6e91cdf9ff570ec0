/*
 * Builds a settings tab that writes the device's registry entries, shortcuts and a hotkey for the
 * Solnolia programs. Clicking Register runs each checked step in a fixed order: software,
 * hardware, desktop shortcuts, menu shortcuts, hotkey. It then saves the HKEY_LOCAL_MACHINE and
 * HKEY_CURRENT_USER roots through Common.JVRegistry. Each step is a private method that returns a
 * bool, shows its own success message only when every part of it worked, and never throws, because
 * every registry write sits in its own try/catch. Software registration reads its file list from
 * the inherited m_dialogData, which must be a DialogDataSolnolia.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;

namespace JVDeviceManager
{
    /// <summary>
    /// Summary description for TabPageSolnoliaRegister.
    /// </summary>
    public class TabPageSolnoliaRegister : TabPageBase
    {
        /// <summary>
        /// Each check box picks one step that the Register button runs; the button itself never
        /// reads them apart from the click handler.
        /// </summary>
        private JVCheckBox cbRegisterHardware;
        private JVCheckBox cbRegisterSoftware;
        private JVButton btnRegister;
        private JVCheckBox cbCreateHotkey;
        private JVCheckBox cbMenuShortcuts;
        private JVCheckBox cbDesktopShortcut;

        /// <summary>
        /// Default constructor of TabPageSolnoliaRegister.
        /// </summary>
        public TabPageSolnoliaRegister()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Runs after InitializeComponent, so code placed there can rely on every control
            // already existing; at present it does nothing.
            InternalInitializeComponent();
        }

        #region Component Designer generated code

        #region Windows Desgin Code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.btnRegister = new JVButton();
            this.cbRegisterSoftware = new JVCheckBox();
            this.cbRegisterHardware = new JVCheckBox();
            this.cbDesktopShortcut = new JVCheckBox();
            this.cbMenuShortcuts = new JVCheckBox();
            this.cbCreateHotkey = new JVCheckBox();
            // 
            // btnRegister
            // 
            this.btnRegister.Location = new System.Drawing.Point(235, 138);
            this.btnRegister.Name = "btnRegister";
            this.btnRegister.Size = new System.Drawing.Size(72, 20);
            this.btnRegister.TabIndex = 0;
            this.btnRegister.Text = "&Register";
            this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
            // 
            // cbRegisterSoftware
            // 
            this.cbRegisterSoftware.Location = new System.Drawing.Point(3, 3);
            this.cbRegisterSoftware.Name = "cbRegisterSoftware";
            this.cbRegisterSoftware.Size = new System.Drawing.Size(304, 20);
            this.cbRegisterSoftware.TabIndex = 1;
            this.cbRegisterSoftware.Text = "Register Solnolia Software Files";
            // 
            // cbRegisterHardware
            // 
            this.cbRegisterHardware.Location = new System.Drawing.Point(3, 26);
            this.cbRegisterHardware.Name = "cbRegisterHardware";
            this.cbRegisterHardware.Size = new System.Drawing.Size(304, 20);
            this.cbRegisterHardware.TabIndex = 2;
            this.cbRegisterHardware.Text = "Register Solnolia Hardware Settings";
            // 
            // cbDesktopShortcut
            // 
            this.cbDesktopShortcut.Location = new System.Drawing.Point(3, 49);
            this.cbDesktopShortcut.Name = "cbDesktopShortcut";
            this.cbDesktopShortcut.Size = new System.Drawing.Size(304, 20);
            this.cbDesktopShortcut.TabIndex = 3;
            this.cbDesktopShortcut.Text = "Create Desktop Shortcuts";
            // 
            // cbMenuShortcuts
            // 
            this.cbMenuShortcuts.Location = new System.Drawing.Point(3, 72);
            this.cbMenuShortcuts.Name = "cbMenuShortcuts";
            this.cbMenuShortcuts.Size = new System.Drawing.Size(304, 20);
            this.cbMenuShortcuts.TabIndex = 4;
            this.cbMenuShortcuts.Text = "Create Menu Shortcuts";
            // 
            // cbCreateHotkey
            // 
            this.cbCreateHotkey.Location = new System.Drawing.Point(3, 95);
            this.cbCreateHotkey.Name = "cbCreateHotkey";
            this.cbCreateHotkey.Size = new System.Drawing.Size(304, 20);
            this.cbCreateHotkey.TabIndex = 5;
            this.cbCreateHotkey.Text = "Create Hotkey for DeviceManager";
            // 
            // TabPageSolnoliaRegister
            // 
            this.Controls.Add(this.cbCreateHotkey);
            this.Controls.Add(this.cbMenuShortcuts);
            this.Controls.Add(this.cbDesktopShortcut);
            this.Controls.Add(this.cbRegisterHardware);
            this.Controls.Add(this.cbRegisterSoftware);
            this.Controls.Add(this.btnRegister);
            this.Text = "Register";
            this.Name = "TabPageSolnoliaRegister";
            this.ResumeLayout(false);
        }
        /// <summary>
        /// This method can contain code that belongs directly
        /// within the windows form designer.
        /// </summary>
        private void InternalInitializeComponent()
        {
        }
        #endregion

        #endregion

        #region Private operations
        /// <summary>
        /// Native registration entry in JVSystem.dll, called once per file by RegisterSoftware; a
        /// false return is treated as a failed registration for that file.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("JVSystem.dll")]
        static extern bool MyDllRegisterServer(String FileName);
        
        [System.Runtime.InteropServices.DllImport("JVSystem.dll")]
        static extern bool MyDllUnregisterServer(String FileName);
        
        /// <summary>
        /// Steps run in the order of the checks below, not the order of the check boxes on screen.
        /// Their bool results are discarded, so the handler can't tell whether anything failed. The
        /// only feedback is the messages each step shows.
        /// </summary>
        private void btnRegister_Click(object sender, EventArgs e)
        {
            // The wait cursor covers every step and the final save, and is reset only at the end
            // of this handler.
            Cursor.Current = Cursors.WaitCursor;
            if (cbRegisterSoftware.Checked == true)
            {
                RegisterSoftware();
            }
            if (cbRegisterHardware.Checked == true)
            {
                RegisterHardware();
            }
            if (cbDesktopShortcut.Checked == true)
            {
                RegisterDesktopShortcuts();
            }
            if (cbMenuShortcuts.Checked == true)
            {
                CreateMenuShortcuts();
            }
            if (cbCreateHotkey.Checked == true)
            {
                CreateHotkey();
            }
            // Both roots are saved after every click, even when no box is checked or a step
            // failed.
            Common.JVRegistry.SaveRegistryKey(Common.JVRegistry.RootKey.HKEY_LOCAL_MACHINE);
            Common.JVRegistry.SaveRegistryKey(Common.JVRegistry.RootKey.HKEY_CURRENT_USER);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Writes one hotkey entry under HKEY_LOCAL_MACHINE\SOFTWARE\Evnezo\HOTKEYS, with the value
        /// data stored exactly as written. It returns false only if opening or writing the key
        /// throws.
        /// </summary>
        private bool CreateHotkey()
        {
            bool success = true;
            RegistryKey hotkeySubKey = null;
            try
            {
                // The value name is the numeric Keys.F1 code turned into decimal text by ToString,
                // so the stored name is digits, not the word F1.
                int hotkey = (int)Keys.F1;
                hotkeySubKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Evnezo\\HOTKEYS");
                // If CreateSubKey returns null, nothing is written, yet success stays true and the
                // success message still appears.
                if (hotkeySubKey != null)
                {
                    hotkeySubKey.SetValue(hotkey.ToString(), "C,E,\\Flash\\Solnolia\\Config\\JVStartup.exe", RegistryValueKind.String);
                    hotkeySubKey.Flush();
                    hotkeySubKey.Close();
                }
            }
            catch(Exception)
            {
                // On failure the key is closed here, because the Close in the try block was
                // skipped by the exception.
                if (hotkeySubKey != null) hotkeySubKey.Close();
                success = false;
            }
            if (success == true)
            {
                JVMessageBox.Show("Create Hotkey succeeded"); 
            }
            return success;
        }

        /// <summary>
        /// Creates the Solnolia folder under the programs folder and then three shortcuts inside
        /// it. Every call is attempted even after an earlier one fails, and any false result makes
        /// the whole step false.
        /// </summary>
        private bool CreateMenuShortcuts()
        {
            bool success = true;
            // The folder is created first because the shortcut names that follow are paths inside
            // it.
            if (Shortcut.CreateDir(Shortcut.SpecialFolder.CSIDL_PROGRAMS, "Solnolia") == false)
            {
                success = false;
            }
            if (Shortcut.CreateShortCut(Shortcut.SpecialFolder.CSIDL_PROGRAMS, "Solnolia\\JV Device Manager.lnk", "\\Flash\\Solnolia\\Config\\JVStartup.exe", true) == false)
            {
                success =  false;
            }
            if (Shortcut.CreateShortCut(Shortcut.SpecialFolder.CSIDL_PROGRAMS, "Solnolia\\JV Embedded Runtime.lnk", "\\Flash\\Solnolia\\JVER\\JVERCE.exe", true) == false)
            {
                success =  false;
            }
            if (Shortcut.CreateShortCut(Shortcut.SpecialFolder.CSIDL_PROGRAMS, "Solnolia\\JV Runtime.lnk", "\\Flash\\Solnolia\\JetViewRuntime\\JetViewCERT.exe", true) == false)
            {
                success =  false;
            }
            if (success == true)
            {
                JVMessageBox.Show("Create Menu Shortcuts succeeded"); 
            }
            return success;
        }

        /// <summary>
        /// Same three targets as the menu shortcuts, but placed on the desktop and without creating
        /// a folder.
        /// </summary>
        private bool RegisterDesktopShortcuts()
        {
            bool success = true;
            // On a smartphone the method returns false at once, with no message and no shortcuts
            // created.
            if (Program.IsSmartPhone == true)
            {
                return false;
            }
            if (Shortcut.CreateShortCut(Shortcut.SpecialFolder.CSIDL_DESKTOP, "JV Device Manager.lnk", "\\Flash\\Solnolia\\Config\\JVStartup.exe", true) == false)
            {
                success =  false;
            }
            if (Shortcut.CreateShortCut(Shortcut.SpecialFolder.CSIDL_DESKTOP, "JV Embedded Runtime.lnk", "\\Flash\\Solnolia\\JVER\\JVERCE.exe", true) == false)
            {
                success =  false;
            }
            if (Shortcut.CreateShortCut(Shortcut.SpecialFolder.CSIDL_DESKTOP, "JV Runtime.lnk", "\\Flash\\Solnolia\\JetViewRuntime\\JetViewCERT.exe", true) == false)
            {
                success =  false;
            }
            if (success == true)
            {
                JVMessageBox.Show("Register Desktop Shortcuts succeeded"); 
            }
            return success;
        }

        /// <summary>
        /// Method RegisterHardware.
        /// </summary>
        private bool RegisterHardware()
        {
            // The two writes below are independent: a failure in the FTP block still lets the
            // Explorer block run, and either failure suppresses the success message.
            bool success = true;
            // One variable is reused by every block, and each block assigns it before its catch
            // can close it.
            RegistryKey registrySubKey = null;
            try
            {
                //FTP Service
                registrySubKey = Registry.LocalMachine.CreateSubKey("Comm\\FTPD");
                if (registrySubKey != null)
                {
                    registrySubKey.SetValue("UserList", "admin", RegistryValueKind.String);
                    registrySubKey.Flush();
                    registrySubKey.Close();
                }
            }
            catch(Exception)
            {
                if (registrySubKey != null) registrySubKey.Close();
                success = false;
            }
            try
            {
                //Explorer
                registrySubKey = Registry.LocalMachine.CreateSubKey("Explorer");
                if (registrySubKey != null)
                {
                    // With RegistryValueKind.DWord, SetValue converts the string "0" to a 32-bit
                    // number. Text that can't be converted throws, and the catch below turns that
                    // into a failure.
                    registrySubKey.SetValue("UseRecycleBin", "0", RegistryValueKind.DWord);
                    registrySubKey.Flush();
                    registrySubKey.Close();                    
                }
            }
            catch(Exception)
            {
                if (registrySubKey != null) registrySubKey.Close();
                success = false;
            }
            if (success == true)
            {
                JVMessageBox.Show("Register Hardware succeeded"); 
            }
            return success;
        }

        /// <summary>
        /// Method RegisterSoftware.
        /// </summary>
        private bool RegisterSoftware()
        {
            // Runs the native registration of the dialog-data files first, then 14 separate
            // registry blocks, each in its own try/catch. A failure anywhere clears success but
            // never stops the later blocks.
            bool success = true;
            try
            {
                // If m_dialogData is not a DialogDataSolnolia, or m_files is null, this throws.
                // The catch then skips every remaining file, but the registry blocks still run.
                foreach(string file in ((DialogDataSolnolia)(m_dialogData)).m_files)
                {
                    if (MyDllRegisterServer(file)==false)
                    {
                        // One message appears per file that fails, so a long list can produce many
                        // message boxes before the registry work starts.
                        JVMessageBox.Show ("Couldn't Register " + file);
                        success = false;
                    }
                }
            }
            catch(Exception)
            {
                success = false;
            }

            RegistryKey registrySubKey = null;
            try
            {
                //Loader
                registrySubKey = Registry.LocalMachine.CreateSubKey("Loader");
                if (registrySubKey != null)
                {
                    // The loader search path is stored as a multi-string holding a single
                    // directory entry.
                    registrySubKey.SetValue("SystemPath", new string[] { "\\Flash\\Solnolia\\System\\" }, RegistryValueKind.MultiString);
                    registrySubKey.Flush();
                    registrySubKey.Close();
                }
            }
            catch(Exception)
            {
                if (registrySubKey != null) registrySubKey.Close();
                success = false;
            }

            try
            {
                //Keyboards
                registrySubKey = Registry.LocalMachine.CreateSubKey("Drivers\\HID\\ClientDrivers\\SolnoliaKeyboard");
                if (registrySubKey != null)
                {
                    registrySubKey.SetValue("DLL", @"\Flash\Solnolia\USB\JHIDKBD.DLL", RegistryValueKind.String);
                    registrySubKey.SetValue("Prefix", "KBD", RegistryValueKind.String);
                    registrySubKey.SetValue("IClass", "{CBE6DDF2-F5D4-4e16-9F61-4CCC0B6695F3}", RegistryValueKind.String);
                    registrySubKey.Flush();
                    registrySubKey.Close();
                }
            }
            catch(Exception)
            {
                if (registrySubKey != null) registrySubKey.Close();
                success = false;
            }

            try
            {
                //Keyboards
                registrySubKey = Registry.LocalMachine.CreateSubKey("Drivers\\HID\\LoadClients\\1984\\Default\\1_6\\SolnoliaKeyboard");
                if (registrySubKey != null)
                {
                    registrySubKey.SetValue("DLL", @"\Flash\Solnolia\USB\JHIDKBD.DLL", RegistryValueKind.String);
                    registrySubKey.Flush();
                    registrySubKey.Close();
                }
            }
            catch(Exception)
            {
                if (registrySubKey != null) registrySubKey.Close();
                success = false;
            }

            try
            {
                //Keyboards
                registrySubKey = Registry.LocalMachine.CreateSubKey("Drivers\\HID\\LoadClients\\1984\\Default\\1_128\\SolnoliaKeyboard");
                if (registrySubKey != null)
                {
                    registrySubKey.SetValue("DLL", @"\Flash\Solnolia\USB\JHIDKBD.DLL", RegistryValueKind.String);
                    registrySubKey.Flush();
                    registrySubKey.Close();
                }
            }
            catch(Exception)
            {
                if (registrySubKey != null) registrySubKey.Close();
                success = false;
            }

            try
            {
                //Block Devices
                registrySubKey = Registry.LocalMachine.CreateSubKey("Drivers\\BuiltIn\\JetBLK");
                if (registrySubKey != null)
                {
                    registrySubKey.SetValue("DLL", @"\Flash\Solnolia\USB\JETBLK.DLL", RegistryValueKind.String);
                    registrySubKey.SetValue("Prefix", "BLK", RegistryValueKind.String);
                    // Index and Order are given as text but stored as numbers through the same
                    // DWord conversion: "1" becomes 1 and "53" becomes 53.
                    registrySubKey.SetValue("Index", "1", RegistryValueKind.DWord);
                    registrySubKey.SetValue("Order", "53", RegistryValueKind.DWord);
                    registrySubKey.SetValue("FriendlyName", "JetView 200 & 300 LED Driver", RegistryValueKind.String);
                    registrySubKey.Flush();
                    registrySubKey.Close();
                }
            }
            catch(Exception)
            {
                if (registrySubKey != null) registrySubKey.Close();
                success = false;
            }

            try
            {
                //Socket Connection
                registrySubKey = Registry.LocalMachine.CreateSubKey("Comm\\Afd");
                if (registrySubKey != null)
                {
                    // Stored as the number 32 through the DWord conversion.
                    registrySubKey.SetValue("DgramBuffer", "32", RegistryValueKind.DWord);
                    registrySubKey.Flush();
                    registrySubKey.Close();
                }
            }
            catch(Exception)
            {
                if (registrySubKey != null) registrySubKey.Close();
                success = false;
            }
            try
            {
                //Telnet port
                registrySubKey = Registry.LocalMachine.CreateSubKey("Software\\Solnolia\\JVERTelnet");
                if (registrySubKey != null)
                {
                    // The Telnet port is stored as the number 6000, not as text.
                    registrySubKey.SetValue("Port", "6000", RegistryValueKind.DWord);
                    registrySubKey.Flush();
                    registrySubKey.Close();
                }
            }
            catch(Exception)
            {
                if (registrySubKey != null) registrySubKey.Close();
                success = false;
            }
            try
            {
                //Create ".jor"
                registrySubKey = Registry.ClassesRoot.CreateSubKey(".jor");
                if (registrySubKey != null)
                {
                    // An empty value name sets the key's default value.
                    registrySubKey.SetValue("", "jverfile", RegistryValueKind.String);
                    registrySubKey.SetValue("ContentType", "jver/jver", RegistryValueKind.String);
                    registrySubKey.Flush();
                    registrySubKey.Close();
                }
            }
            catch(Exception)
            {
                if (registrySubKey != null) registrySubKey.Close();
                success = false;
            }
            try
            {
                //Create ".jrp"
                registrySubKey = Registry.ClassesRoot.CreateSubKey(".jrp");
                if (registrySubKey != null)
                {
                    registrySubKey.SetValue("", "jverfile", RegistryValueKind.String);
                    registrySubKey.SetValue("ContentType", "jver/jver", RegistryValueKind.String);
                    registrySubKey.Flush();
                    registrySubKey.Close();
                }
            }
            catch(Exception)
            {
                if (registrySubKey != null) registrySubKey.Close();
                success = false;
            }
            try
            {
                //Create "jverfile"
                registrySubKey = Registry.ClassesRoot.CreateSubKey("jverfile");
                if (registrySubKey != null)
                {
                    registrySubKey.SetValue("", "JVER Project", RegistryValueKind.String);
                    registrySubKey.Flush();
                    registrySubKey.Close();
                }
            }
            catch(Exception)
            {
                if (registrySubKey != null) registrySubKey.Close();
                success = false;
            }
            try
            {
                //Create "jverfile\DefaultIcon"
                registrySubKey = Registry.ClassesRoot.CreateSubKey("jverfile\\DefaultIcon");
                if (registrySubKey != null)
                {
                    registrySubKey.SetValue("", "\\Flash\\Solnolia\\JVER\\JVERCE.exe,-128", RegistryValueKind.String);
                    registrySubKey.Flush();
                    registrySubKey.Close();
                }
            }
            catch(Exception)
            {
                if (registrySubKey != null) registrySubKey.Close();
                success = false;
            }
            try
            {
                //Create "jverfile\shell\open\command"
                registrySubKey = Registry.ClassesRoot.CreateSubKey("jverfile\\Shell\\Open\\Command");
                if (registrySubKey != null)
                {
                    // The "%1" placeholder stands for the path of the opened file, quoted for
                    // paths with blanks.
                    registrySubKey.SetValue("", "\\Flash\\Solnolia\\JVER\\JVERCE.exe \"%1\"", RegistryValueKind.String);
                    registrySubKey.Flush();
                    registrySubKey.Close();
                }
            }
            catch(Exception)
            {
                if (registrySubKey != null) registrySubKey.Close();
                success = false;
            }
            try
            {
                //Create turning on the JVERTelnet at the startup
                registrySubKey = Registry.LocalMachine.CreateSubKey("Software\\Evnezo\\MNLoader\\Start1");
                if (registrySubKey != null)
                {
                    registrySubKey.SetValue("AppName", "\\Flash\\Solnolia\\JVER\\JVERTelnetSvr.exe", RegistryValueKind.String);
                    registrySubKey.Flush();
                    registrySubKey.Close();
                }
            }
            catch(Exception)
            {
                if (registrySubKey != null) registrySubKey.Close();
                success = false;
            }
            try
            {
                //Create turning on the JVERTelnet at the bootup. It is done through MNLoader.
                registrySubKey = Registry.LocalMachine.CreateSubKey("Software\\Evnezo\\MNLoader\\Start1Default");
                if (registrySubKey != null)
                {
                    registrySubKey.SetValue("AppName", "\\Flash\\Solnolia\\JVER\\JVERTelnetSvr.exe", RegistryValueKind.String);
                    registrySubKey.Flush();
                    registrySubKey.Close();
                }
            }
            catch(Exception)
            {
                if (registrySubKey != null) registrySubKey.Close();
                success = false;
            }
            // Shown only when every file registered and all 14 blocks completed without an
            // exception.
            if (success == true)
            {
                JVMessageBox.Show("Register Software succeeded"); 
            }
            return success;
        }
        #endregion

        #region TabPageBase Implementations
        /// <summary>
        /// This inherited method will be called when this Tab is selected in the
        /// control window.  This serves no purpose in this class at this point.
        /// If later controls are added or a text box needs to be populated when
        /// this tab is selected then the code should be placed here.
        /// </summary>
        public override bool ReloadFromDialogData()
        {
            // The cast throws unless the dialog data is a DialogDataSolnolia, even though the
            // result is not used.
            DialogDataSolnolia dialogData = (DialogDataSolnolia)m_dialogData;
            // No control is filled from the dialog data, so this always reports success.
            return true;
        }
        #endregion
    }
}

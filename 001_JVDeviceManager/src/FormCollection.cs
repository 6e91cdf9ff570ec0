/*
 * Builds a fixed table of the configuration forms. Each entry gives a display name, an icon name,
 * its ConfigForms value and a type name, and the type is looked up by reflection in the running
 * assembly when the entry is built.
 */
using System;
using System.Reflection;

namespace JVDeviceManager
{
    class FormCollection
    {
        /// <summary>
        /// C# requires the array size to equal the number of initializers, so adding or removing a
        /// form means changing this constant too.
        /// </summary>
        private const int INDEX_LAST = 15;

        public FormDescription[] Forms;

        public FormCollection()
        {
            // An entry's array position is its display order. The ConfigForms value is held
            // separately in Index and need not equal the position.
            this.Forms = new FormDescription[INDEX_LAST] 
            {
                new FormDescription("Info",             "Info",          (int)ConfigForms.Info,          "JVDeviceManager.FormInfo"),
                new FormDescription("Save/ Restore",    "SaveRestore",   (int)ConfigForms.SaveRestore,   "JVDeviceManager.FormSaveRestore"),
                new FormDescription("Display",          "Display",       (int)ConfigForms.Display,       "JVDeviceManager.FormDisplay"),
                new FormDescription("TCP/IP",           "TCPIP",         (int)ConfigForms.TCPIP,         "JVDeviceManager.FormTCPIP"),
                new FormDescription("CAN",              "CAN",           (int)ConfigForms.CAN,           "JVDeviceManager.FormCAN"),
                new FormDescription("Date/Time",        "DateTime",      (int)ConfigForms.DateTime,      "JVDeviceManager.FormDateTime"),
                new FormDescription("Password",         "Password",      (int)ConfigForms.Password,      "JVDeviceManager.FormPassword"),
                new FormDescription("Startup",          "Startup",       (int)ConfigForms.Startup,       "JVDeviceManager.FormStartup"),
                new FormDescription("USB-Keyboard",     "USBKeyboard",   (int)ConfigForms.USBKeyboard,   "JVDeviceManager.FormUSB"),
                new FormDescription("LEDs",             "LEDs",          (int)ConfigForms.LEDs,          "JVDeviceManager.FormLEDs"),
                new FormDescription("Keys",             "Keys",          (int)ConfigForms.Keys,          "JVDeviceManager.FormKeys"),
                new FormDescription("Options",          "Options",       (int)ConfigForms.Options,       "JVDeviceManager.FormOptions"),
                new FormDescription("Rotary Encoder",   "RotaryEncoder", (int)ConfigForms.RotaryEncoder, "JVDeviceManager.FormRotaryEncoder"),
                new FormDescription("SerialPort",       "SerialPort",    (int)ConfigForms.SerialPort,    "JVDeviceManager.FormSerialPort"),
                new FormDescription("Solnolia",           "Solnolia",        (int)ConfigForms.Solnolia,        "JVDeviceManager.FormSolnolia")
            };
        }

        /// <summary>
        /// Each entry resolves its form type when it is constructed. Callers can then check
        /// FormType for null before creating a form.
        /// </summary>
        public class FormDescription
        {
            public String Name;
            public String IconName;
            public int Index;
            public String TypeName;
            public System.Type FormType;

            /// <summary>
            /// Each instance fetches the executing assembly for itself. It is used only by the
            /// constructor.
            /// </summary>
            Assembly m_executingAssembly = Assembly.GetExecutingAssembly();

            public FormDescription(String name, String iconName, int index, String type)
            {
                this.Name = name;
                this.IconName = iconName;
                this.Index = index;
                this.TypeName = type;

                if (m_executingAssembly != null)
                {
                    // Assembly.GetType returns null for a name it cannot find, so a misspelled
                    // type name leaves FormType null while TypeName keeps the text.
                    this.FormType = m_executingAssembly.GetType(type);
                }
            }
        }
    }
}

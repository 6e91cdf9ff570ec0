/*
 * Holds the settings behind configuration dialogs and moves them between a device description
 * document, the device itself (registry values or an XML config file on disk), and an
 * import/export XML format. DialogData is a base whose virtual load, save, import and export hooks
 * all return false until a subclass overrides them; its constructor calls InitializeProperties, so
 * subclass defaults exist before any load. DialogDataKeys maps one flag onto registry values,
 * DialogDataSolnolia collects registered file names, and DialogDataLEDsBase reads and rewrites a
 * config file whose paths DialogDataLEDs supplies. For the LED classes, LoadConfigFromXML should
 * run before LoadConfigFromDevice, because the LED count it reads sizes the LED list and caps the
 * register count.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;
using JVDeviceManager.Controls;

namespace JVDeviceManager
{
    #region DialogData
    /// <summary>
    /// Carries two flags shared by every subclass: IsModified, set by imports, and MustReboot,
    /// which DialogDataLEDsBase ties to IsModified through its property override.
    /// </summary>
    public class DialogData
    {
        protected bool m_isModified;
        protected bool m_mustReboot;

        public DialogData()
        {
            m_isModified = false;
            m_mustReboot = false;
            // This virtual call reaches a subclass override before the subclass constructor body
            // runs, so overrides should only set fields, as DialogDataLEDs does by calling the
            // base version first and then setting its paths.
            InitializeProperties();
        }

        /// <summary>
        /// Initialize all properties.
        /// </summary>
        public virtual void InitializeProperties() 
        { 
        }

        /// <summary>
        /// Reads settings from a device description document; the base reads nothing and returns
        /// false.
        /// </summary>
        public virtual bool LoadConfigFromXML(XmlDocument configDoc)
        {
            return false;
        }
       

        /// <summary>
        /// Load data from the device.
        /// </summary>
        /// <returns></returns>
        public virtual bool LoadConfigFromDevice()
        {
            return false;
        }
        /// <summary>
        /// Save data to the device
        /// </summary>
        /// <returns></returns>
        public virtual bool SaveConfigToDevice()
        {
            return false;
        }
        /// <summary>
        /// Import the config data from the XML data node.
        /// </summary>
        /// <param name="dataNode">Data node that must be read.</param>
        public virtual bool ImportConfigFromXML(XmlNode dataNode)
        {
            return false;
        }
        /// <summary>
        /// Read the settings from a settings node of the device configuration.
        /// </summary>
        public virtual bool DeserializeFromXML(ref XmlNode node)
        {
            return false;
        }
        /// <summary>
        /// Export the config data to the Xml writer.
        /// </summary>
        /// <param name="writer">XML writer</param>
        public virtual bool ExportConfigToXML(XmlTextWriter writer)
        {
            return false;
        }


        // properties
        public virtual bool IsModified 
        { 
            get { return m_isModified; } 
            set { m_isModified = value; } 
        }
        public virtual bool MustReboot
        {
            get { return m_mustReboot; }
            set { m_mustReboot = value; }
        }

    }
    #endregion DialogData

    #region DialogDataSolnolia
    /// <summary>
    /// Solnolia data.
    /// </summary>
    public class DialogDataSolnolia: DialogData
    {
        /// <summary>
        /// Names of the File entries whose Reg attribute is 1, filled by LoadConfigFromXML.
        /// </summary>
        public ArrayList m_files;

        public override void InitializeProperties()
        {
            m_files = new ArrayList();
        }
        /// <summary>
        /// Reports success without reading the node; this type imports nothing.
        /// </summary>
        public override bool ImportConfigFromXML(XmlNode dataNode)
        {
            return true;
        }
        /// <summary>
        /// Writes nothing but reports success, so callers exporting every dialog see no failure
        /// from this type.
        /// </summary>
        public override bool ExportConfigToXML(XmlTextWriter writer)
        {
            return true;
        }
        /// <summary>
        /// Appends to m_files without clearing it first, so a second call lists each name again. A
        /// File node without a Reg attribute or Name child throws, as does non-numeric Reg text.
        /// </summary>
        public override bool LoadConfigFromXML(XmlDocument configDoc)
        {
                // Files
                XmlNodeList fileNodeList = configDoc.SelectNodes("JVDeviceInfo/Files/File");
                if (fileNodeList != null)
                {
                    foreach (XmlNode node in fileNodeList)
                    {
                        // Example: Reg="1" adds the Name child's text; Reg="0" skips the node.
                        if (int.Parse(node.Attributes.GetNamedItem("Reg").InnerText) == 1)
                            m_files.Add(node.SelectSingleNode("Name").InnerText);
                    }
                }

            return true;
        }


    }
    #endregion DialogDataSolnolia

    #region DialogDataKeys
    /// <summary>
    /// Keys data.
    /// </summary>
    public class DialogDataKeys : DialogData
    {
        /// <summary>
        /// The one setting of this type; it is stored directly in AllowChange but inverted in
        /// Disabled and in Disable Auto SIP.
        /// </summary>
        public bool m_enableSIP;

        public override void InitializeProperties()
        {
            m_enableSIP = false;
        }

        #region Load, Save
        /// <summary>
        /// Reads ControlPanel\Sip under the current user. A missing key or value makes the Int32
        /// cast or the GetValue call throw into the catch, which leaves m_enableSIP unchanged and
        /// returns false.
        /// </summary>
        public override bool LoadConfigFromDevice()
        {
            bool ret = true;
            RegistryKey reg = null;

            try
            {
                reg = Registry.CurrentUser.OpenSubKey("ControlPanel\\Sip");
                OperatingSystem osInfo = Environment.OSVersion;
                int osVersion = osInfo.Version.Major;
                // On OS major version 8 the flag is the negated Disabled value; on any other
                // version it is AllowChange taken as is.
                m_enableSIP = (osVersion == 8) ? !Utils.GetBoolValFromInt((Int32)reg.GetValue("Disabled")) : Utils.GetBoolValFromInt((Int32)reg.GetValue("AllowChange"));
                reg.Close();
            }
            catch (Exception)
            {
                if (reg != null)
                    reg.Close();
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Writes two keys in separate try blocks so a failure on the first still attempts the
        /// second; the result is false if either write fails.
        /// </summary>
        public override bool SaveConfigToDevice()
        {
            bool ret = true;
            RegistryKey reg = null;

            // ControlPanel\Sip
            //  AllowChange
            try
            {
                reg = Registry.CurrentUser.OpenSubKey("ControlPanel\\Sip", true);
                 OperatingSystem osInfo = Environment.OSVersion;
                int osVersion = osInfo.Version.Major;

                // Same version split as loading: version 8 stores the inverted flag in Disabled,
                // any other version stores the flag in AllowChange.
                if (osVersion == 8)
                {
                    reg.SetValue("Disabled", Utils.GetIntValFromBool(!m_enableSIP), RegistryValueKind.DWord);
                }
                else
                {
                    reg.SetValue("AllowChange", Utils.GetIntValFromBool(m_enableSIP), RegistryValueKind.DWord);
                }
                // Flush commits the DWORD write before the key handle is closed.
                reg.Flush();
                reg.Close();
            }
            catch (Exception)
            {
                if (reg != null)
                    reg.Close();

                ret = false;
            }

            //Software\Microsoft\Internet Explorer\Main
            // Disable Auto SIP	dword	0x1
            try
            {
                // reg is reused for the second key; this value is written inverted whatever the OS
                // version.
                reg = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Internet Explorer\\Main", true);
                reg.SetValue("Disable Auto SIP", Utils.GetIntValFromBool(!m_enableSIP), RegistryValueKind.DWord);
                reg.Flush();
                reg.Close();
            }
            catch (Exception)
            {
                if (reg != null)
                    reg.Close();

                ret = false;
            }

            return ret;
        }
        #endregion Load, Save

        #region IO
        /// <summary>
        /// Parses EnableSIP as an integer and sets IsModified only when the value differs, so
        /// importing the current value leaves the flag alone. A missing node returns false with no
        /// change; non-numeric text throws.
        /// </summary>
        public override bool ImportConfigFromXML(XmlNode dataNode)
        {
            XmlNode node = dataNode.SelectSingleNode("EnableSIP");
            if (node != null)
            {
                bool enableSIP = Utils.GetBoolValFromInt(int.Parse(node.InnerText));

                if (m_enableSIP != enableSIP)
                {
                    m_enableSIP = enableSIP;
                    this.IsModified = true;
                }

                return true;
            }
            return false;
        }
        public override bool ExportConfigToXML(XmlTextWriter writer)
        {
            if (writer != null)
            {
                // Writes 1 or 0, the integer form ImportConfigFromXML parses back.
                writer.WriteElementString("EnableSIP", m_enableSIP ? "1" : "0");
                return true;
            }
            return false;
        }
        #endregion I/O
    }
    #endregion DialogDataKeys

    #region DialogDataLEDs
    /// <summary>
    /// Leds Data.
    /// </summary>
    public class DialogDataLEDsBase: DialogData
    {
        #region Data
        /// <summary>
        /// Register settings kept in the StartRegister, Count, PollFrequency and OnComError
        /// attributes of the LEDs element; defaults are set in InitializeProperties.
        /// </summary>
        public int m_ledStartRegister;  
        public int m_ledCountRegister;    
        public int m_ledPollFrequency;     
        public int m_ledOnComError;

        public ArrayList m_leds;                         // array of LEDMappers.

        public bool m_EnableCommunication;
        public string m_ControllerType;                  // Controller Type Selection
        public bool m_HasSerial;
        public bool m_HasEthernet;
        public IPAddress m_IPAddress;
        public int m_timeOut;
        /// <summary>
        /// Globals.DefaultPort is stored in files as 0, and 0 read from a file becomes
        /// Globals.DefaultPort again.
        /// </summary>
        public Int64 m_PortNumber;
        /// <summary>
        /// Held as "COM " plus the port number; loading adds that four-character prefix and saving
        /// and export strip it with Remove(0, 4), so any value must keep it.
        /// </summary>
        public string m_COMPort;
        public int m_Baudrate;


        /// <summary>
        /// LED count of the device, read from the LED_COUNT feature; it sets how many mappers
        /// m_leds gets and caps m_ledCountRegister when a service node is loaded.
        /// </summary>
        public int m_ledCount;
        #endregion Data

        /// <summary>
        /// File path and XPaths supplied by a subclass; left empty in the base, File.Exists finds
        /// no file, so loading keeps current values and saving returns false.
        /// </summary>
        protected string m_configFile;
        protected string m_serviceNode;
        protected string m_ledsNode;

        #region Initialization
        public override void InitializeProperties()
        {
            m_configFile = "";
            m_serviceNode = "";
            m_ledsNode = "";

            m_ledStartRegister = 210;
            m_ledCountRegister = 64;
            m_ledPollFrequency = 250; 
            m_ledOnComError = 255;

            m_EnableCommunication = true;
            m_ControllerType = "ANY PCOMx Controller";
            m_HasSerial = false;
            m_HasEthernet = true;
            m_IPAddress = IPAddress.Parse(Globals.IPAddress);
            m_timeOut = 2000;
            m_PortNumber = Globals.DefaultPort;
            m_COMPort = "COM 1";
            m_Baudrate = 38400;
            m_leds = new ArrayList();
            //default leds
            m_ledCount = 8;
        }
        #endregion Initialization
        /// <summary>
        /// Only the first feature whose Index equals LED_COUNT and whose Enabled is 1 sets
        /// m_ledCount; if none matches, the default 8 stays. Enabled is read only after Index
        /// matches, through the short-circuit &amp;&amp;.
        /// </summary>
        public override bool LoadConfigFromXML(XmlDocument configDoc)
        {
            XmlNodeList nodeList = configDoc.SelectNodes("JVDeviceInfo/Features/Feature");
            if (nodeList != null)
            {
                foreach (XmlNode feature in nodeList)
                {
                    if ((feature.Attributes["Index"].InnerText == ((int)JVDeviceFeature.LED_COUNT).ToString()) && (int.Parse(feature.Attributes["Enabled"].Value) == 1))
                    {
                        m_ledCount = int.Parse(feature.SelectSingleNode("Value").InnerText);
                        break;
                    }
                }
            }
            return true;
        }

        #region Load, Save
        /// <summary>
        /// Load leds data from the device
        /// </summary>
        /// <returns></returns>
        public override bool LoadConfigFromDevice()
        {
            // A missing config file is not an error: configDoc stays null and the method returns
            // true with current values kept. Only an open or parse failure shows a message and
            // returns false; parse errors inside the service node are outside the try and
            // propagate.
            XmlDocument configDoc = null;

            try
            {
                if (File.Exists(m_configFile))
                {
                    configDoc = new XmlDocument();
                    FileStream stream = new FileStream(m_configFile, FileMode.Open, FileAccess.Read);
                    try
                    {
                        configDoc.Load(stream);
                    }
                    finally
                    {
                        // Closing in finally releases the file even when Load throws; the outer
                        // catch then reports the failure.
                        stream.Close();
                    }
                }
            }
            catch (Exception)
            {
                JVMessageBox.Show(string.Format("Cannot open config file: {0}", m_configFile));
                return false;
            }

            if (configDoc != null)
            {
                XmlNode service = configDoc.SelectSingleNode(m_serviceNode);
                if (service != null)
                    LoadServiceNodeFromXML(service);

                // The subclass hook receives the whole document after the service attributes are
                // applied; its return value is ignored.
                LoadXMLConfigFromDevice(configDoc);
            }

            return true;
        }
        /// <summary>
        /// Shared by device loading and import. Every attribute is optional and an absent one keeps
        /// the current value, while present values go through int, long or IPAddress parsing and
        /// throw on bad text. Returns false only for a null node.
        /// </summary>
        private bool LoadServiceNodeFromXML(XmlNode service)
        {
            int type;

            if (service != null)
            {
                //attributes
                XmlAttribute attrib = service.Attributes["InterfaceType"];
                if (attrib != null)
                {
                    type = int.Parse(attrib.Value);
                    SetInterfaceType(type);
                }

                attrib = service.Attributes["ControllerType"];
                if (attrib != null)
                {
                    type = int.Parse(attrib.Value);
                    // Whatever number parses here, m_ControllerType gets the same text; saving and
                    // export write the attribute as 254.
                    m_ControllerType = "ANY PCOMx Controller";
                }
                attrib = service.Attributes["IPAddress"];
                if (attrib != null)
                {
                    m_IPAddress = IPAddress.Parse(attrib.Value);
                }

                attrib = service.Attributes["SerialPort"];
                if (attrib != null)
                {
                    // Example: SerialPort="2" becomes "COM 2".
                    m_COMPort = "COM " + attrib.Value;
                }

                attrib = service.Attributes["SendPortNumber"];
                if (attrib != null)
                {
                    m_PortNumber = long.Parse(attrib.Value);
                    // Example: SendPortNumber="0" loads as Globals.DefaultPort, mirroring the save
                    // path that writes the default as 0.
                    if (m_PortNumber == 0)
                        m_PortNumber = Globals.DefaultPort;
                }

                attrib = service.Attributes["TimeOut"];
                if (attrib != null)
                {
                    m_timeOut = int.Parse(attrib.Value);
                }

                attrib = service.Attributes["Baudrate"];
                if (attrib != null)
                {
                    m_Baudrate = int.Parse(attrib.Value);
                }

                attrib = service.Attributes["Disabled"];
                if (attrib != null)
                {
                    // The file stores Disabled, so the value is inverted into
                    // m_EnableCommunication.
                    m_EnableCommunication = !Utils.GetBoolValFromInt(int.Parse(attrib.Value));
                }

                //leds
                XmlNode leds = service.SelectSingleNode("LEDs");
                if (leds != null)
                {
                    attrib = leds.Attributes["StartRegister"];
                    if (attrib != null)
                    {
                        m_ledStartRegister = int.Parse(attrib.Value);
                    }

                    attrib = leds.Attributes["Count"];
                    if (attrib != null)
                    {
                        m_ledCountRegister = int.Parse(attrib.Value);
                    }

                    // Example: Count=64 with m_ledCount 8 gives 8. The cap uses whatever
                    // m_ledCount holds at this point, hence LoadConfigFromXML first.
                    if (m_ledCountRegister > m_ledCount)
                        m_ledCountRegister = m_ledCount;

                    attrib = leds.Attributes["PollFrequency"];
                    if (attrib != null)
                    {
                        m_ledPollFrequency = int.Parse(attrib.Value);
                    }

                    attrib = leds.Attributes["OnComError"];
                    if (attrib != null)
                    {
                        m_ledOnComError = int.Parse(attrib.Value);
                    }

                    XmlNodeList ledNodes = leds.SelectNodes("LED");
                    // m_leds is rebuilt only when a LEDs element exists; without one the previous
                    // list stays.
                    m_leds.Clear();

                    // Always builds exactly m_ledCount mappers numbered from 1; LED nodes past the
                    // count are ignored and missing ones default to Display. Example: m_ledCount
                    // 10 with 8 LED nodes gives mappers 1-8 from the file and 9-10 as Display.
                    for (int i = 0; i < m_ledCount; i++)
                    {
                        DataGridLEDs.eLEDSource source = DataGridLEDs.eLEDSource.Display;

                        if ((ledNodes != null) && (ledNodes.Count > i))
                        {
                            attrib = ledNodes[i].Attributes["Source"];
                            if (attrib != null)
                            {
                                // A C# enum cast keeps any integer, including ones eLEDSource does
                                // not name.
                                source = (DataGridLEDs.eLEDSource)int.Parse(attrib.Value);
                            }
                        }

                        m_leds.Add(new DataGridLEDs.LEDMapper(i + 1, source));
                    }
                }

                return true;
            }

            return false;
        }
        /// <summary>
        /// Hook for subclasses to read extra data from the loaded document; the base reads nothing.
        /// </summary>
        protected virtual bool LoadXMLConfigFromDevice(XmlDocument configDoc)
        {
            return false;
        }
        /// <summary>
        /// Save leds data to the device.
        /// </summary>
        /// <returns></returns>
        public override bool SaveConfigToDevice()
        {
            // Rewrites the existing config file in place: it loads the file, updates only
            // attributes already present, and saves it back. It never creates the file or missing
            // attributes, and with no file it returns false.
            XmlDocument configDoc = null;
            FileStream stream = null;

            if (File.Exists(m_configFile))
            {
                // Load the file into an XML document.
                configDoc = new XmlDocument();
                try
                {
                    stream = new FileStream(m_configFile, FileMode.Open, FileAccess.Read);
                    configDoc.Load(new XmlTextReader(stream));
                    stream.Close();
                }
                catch (Exception)
                {
                    if (stream != null)
                        stream.Close();

                    JVMessageBox.Show(string.Format("Cannot open config file: {0}", m_configFile));
                    return false;
                }
            }

            if (configDoc != null)
            {
                XmlNode service = configDoc.SelectSingleNode(m_serviceNode);
                if (service != null)
                {
                    XmlAttribute attrib;

                    attrib = service.Attributes["InterfaceType"];
                    if (attrib != null)
                    {
                        attrib.Value = GetInterfaceType().ToString();
                    }

                    attrib = service.Attributes["ControllerType"];
                    if (attrib != null)
                    {
                        // Written as 254 whatever m_ControllerType holds.
                        attrib.Value = "254";
                    }

                    attrib = service.Attributes["IPAddress"];
                    if (attrib != null)
                    {
                        attrib.Value = m_IPAddress.ToString();
                    }

                    attrib = service.Attributes["SerialPort"];
                    if (attrib != null)
                    {
                        // Strips the "COM " prefix, so "COM 2" saves as "2"; the text must be at
                        // least four characters long or Remove throws.
                        attrib.Value = m_COMPort.Remove(0, 4);
                    }

                    attrib = service.Attributes["SendPortNumber"];
                    if (attrib != null)
                    {
                        Int64 port = m_PortNumber;
                        // The default port is written as 0, the form LoadServiceNodeFromXML maps
                        // back to Globals.DefaultPort.
                        if (port == Globals.DefaultPort)
                            port = 0;
                        attrib.Value = port.ToString();
                    }

                    attrib = service.Attributes["TimeOut"];
                    if (attrib != null)
                    {
                        attrib.Value = m_timeOut.ToString();
                    }

                    attrib = service.Attributes["Baudrate"];
                    if (attrib != null)
                    {
                        attrib.Value = m_Baudrate.ToString();
                    }

                    attrib = service.Attributes["Disabled"];
                    if (attrib != null)
                    {
                        // Stored inverted, matching how loading reads Disabled.
                        attrib.Value = Utils.GetIntValFromBool(!m_EnableCommunication).ToString();
                    }
                }

                // The LEDs element is looked up by its own path, m_ledsNode, not under the service
                // node found above.
                XmlNode leds = configDoc.SelectSingleNode(m_ledsNode);
                if (leds != null)
                {
                    XmlAttribute attrib;

                    attrib = leds.Attributes["StartRegister"];
                    if (attrib != null)
                    {
                        attrib.Value = m_ledStartRegister.ToString();
                    }

                    attrib = leds.Attributes["Count"];
                    if (attrib != null)
                    {
                        attrib.Value = m_ledCountRegister.ToString();
                    }

                    attrib = leds.Attributes["PollFrequency"];
                    if (attrib != null)
                    {
                        attrib.Value = m_ledPollFrequency.ToString();
                    }

                    attrib = leds.Attributes["OnComError"];
                    if (attrib != null)
                    {
                        attrib.Value = m_ledOnComError.ToString();
                    }
                }

                XmlNodeList ledNodes = configDoc.SelectNodes(m_ledsNode + "/LED");
                // Walks at least 8 slots but only touches LED nodes that exist; slots at or past
                // m_ledCount are reset to Display. Example: m_ledCount 6 with 8 nodes writes
                // sources for LEDs 1-6 and Display for 7-8.
                int count = m_ledCount;
                if (count < 8)
                    count = 8;
                for (int i = 0; i < count; i++)
                {
                    if ((ledNodes != null) && (i < ledNodes.Count))
                    {
                        XmlAttribute attrib;

                        attrib = ledNodes[i].Attributes["Source"];
                        if (attrib != null)
                        {
                            if (i < m_ledCount)
                            {
                                // Indexing m_leds here requires at least m_ledCount mappers, as
                                // LoadServiceNodeFromXML builds them.
                                attrib.Value = ((int)((DataGridLEDs.LEDMapper)m_leds[i]).LEDSource).ToString();
                            }
                            else
                            {
                                attrib.Value = ((int)DataGridLEDs.eLEDSource.Display).ToString();
                            }
                        }
                    }
                }

                // The subclass hook runs after the base attributes are updated and before the
                // write, so its changes are saved too; its return value is ignored.
                SaveXMLConfigToDevice(configDoc);
                // append false truncates the file before Save writes the whole document; the
                // finally closes it even if Save throws.
                StreamWriter fileWriter = new StreamWriter(m_configFile, false);
                try
                {
                    configDoc.Save(fileWriter);
                }
                finally
                {
                    fileWriter.Close();
                }
                configDoc = null;

                return true;
            }

            return false;
        }
        protected virtual bool SaveXMLConfigToDevice(XmlDocument configDoc)
        {
            return false;
        }
        #endregion Load, Save

        #region I/O
        /// <summary>
        /// Reads the same attribute layout as the device file from a node the caller supplies and
        /// marks the data modified unconditionally, which through the IsModified override also sets
        /// MustReboot.
        /// </summary>
        public override bool ImportConfigFromXML(XmlNode dataNode)
        {
            if (dataNode != null)
            {
                // config
                LoadServiceNodeFromXML(dataNode);
                IsModified = true;

                return true;
            }
            return false;
        }
        /// <summary>
        /// Writes attributes onto whatever element the caller has open, then a nested LEDs element;
        /// DialogDataLEDs opens a Service element around this. The layout matches what
        /// LoadServiceNodeFromXML reads, so an exported node imports back.
        /// </summary>
        public override bool ExportConfigToXML(XmlTextWriter writer)
        {
            if (writer != null)
            {
                writer.WriteAttributeString("InterfaceType", GetInterfaceType().ToString());
                writer.WriteAttributeString("ControllerType", "254");
                writer.WriteAttributeString("IPAddress", m_IPAddress.ToString());
                writer.WriteAttributeString("SerialPort", m_COMPort.Remove(0, 4));
                // Receive port not supported
                writer.WriteAttributeString("ReceivePortNumber", "0");
                if (m_PortNumber == Globals.DefaultPort)
                {
                    writer.WriteAttributeString("SendPortNumber", "0");
                }
                else
                {
                    writer.WriteAttributeString("SendPortNumber", m_PortNumber.ToString());
                }
                writer.WriteAttributeString("TimeOut", m_timeOut.ToString());
                writer.WriteAttributeString("Baudrate", m_Baudrate.ToString());
                writer.WriteAttributeString("Disabled", m_EnableCommunication ? "0" : "1");

                writer.WriteStartElement("LEDs");
                {
                    writer.WriteAttributeString("StartRegister", m_ledStartRegister.ToString());
                    writer.WriteAttributeString("Count", m_ledCountRegister.ToString());
                    writer.WriteAttributeString("PollFrequency", m_ledPollFrequency.ToString());
                    writer.WriteAttributeString("OnComError", m_ledOnComError.ToString());
                    // At least 8 LED elements are written, numbered from 1, sized by m_leds.Count
                    // rather than m_ledCount. Example: 5 mappers gives LEDs 1-5 with their sources
                    // and 6-8 as Display.
                    int ledCount = m_leds.Count;
                    if (ledCount < 8)
                        ledCount = 8;
                    for (int i = 1; i <= ledCount; i++)
                    {
                        writer.WriteStartElement("LED");
                        {
                            writer.WriteAttributeString("Number", i.ToString());
                            if (i <= m_leds.Count)
                                writer.WriteAttributeString("Source", ((int)((DataGridLEDs.LEDMapper)m_leds[i - 1]).LEDSource).ToString());
                            else
                                writer.WriteAttributeString("Source", ((int)DataGridLEDs.eLEDSource.Display).ToString());
                        }
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();

                return true;
            }
            return false;
        }
        #endregion I/O

        #region Properties
        /// <summary>
        /// Interface type translated from Has 
        /// </summary>
        /// <returns></returns>
        private int GetInterfaceType()
        {
            // Serial maps to 0 and anything else to 3, the two codes SetInterfaceType handles.
            if (m_HasSerial)
                return 0;
            else
                return 3;
        }
        /// <summary>
        /// Sets the flag of the type and clears the other one. Unknown types count as Ethernet.
        /// </summary>
        private void SetInterfaceType(int type)
        {
            switch (type)
            {
                case 0:
                    m_HasSerial = true;
                    m_HasEthernet = false;
                    break;
                case 3:
                    m_HasEthernet = true;
                    m_HasSerial = false;
                    break;
                default:
                    m_HasEthernet = true;
                    m_HasSerial = false;
                    break;
            }
        }

        /// <summary>
        /// Setting IsModified also sets MustReboot to the same value, so clearing the flag clears
        /// the reboot request as well.
        /// </summary>
        public override bool IsModified
        {
            get
            {
                return base.IsModified;
            }
            set
            {
                base.IsModified = value;
                this.MustReboot = value;
            }
        }
        #endregion Properties
    }
    /// <summary>
    /// Supplies the fixed config file path and XPaths for the base and wraps import and export in a
    /// Service element.
    /// </summary>
    public class DialogDataLEDs : DialogDataLEDsBase
    {
        /// <summary>
        /// Initialize all properties.
        /// </summary>
        public override void InitializeProperties()
        {
            // Base defaults come first so the empty paths it sets are then replaced here.
            base.InitializeProperties();
            this.m_configFile = "\\Flash\\Solnolia\\USB\\BLKConf.xml";
            this.m_serviceNode = "JETBLKConfiguration/Services/Service";
            this.m_ledsNode = "JETBLKConfiguration/Services/Service/LEDs";
        }

        /// <summary>
        /// Import the config data from the XML data node.
        /// </summary>
        /// <param name="dataNode">Data node that must be read.</param>
        public override bool ImportConfigFromXML(XmlNode dataNode)
        {
            if (dataNode != null)
            {
                XmlNode node;

                // config
                node = dataNode.SelectSingleNode("Service");
                if (node != null)
                {
                    // The child was already found non-null, so the base import succeeds and has
                    // set IsModified; the line below sets it again.
                    base.ImportConfigFromXML(node);
                    this.IsModified = true;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Export the config data to the XML writer.
        /// </summary>
        /// <param name="writer">XML writer</param>
        public override bool ExportConfigToXML(XmlTextWriter writer)
        {
            if (writer != null)
            {
                writer.WriteStartElement("Service");
                base.ExportConfigToXML(writer);
                writer.WriteEndElement();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Save leds data to the device.
        /// </summary>
        /// <returns></returns>
        public override bool SaveConfigToDevice()
        {
            return base.SaveConfigToDevice();
        }
    }
    #endregion DialogDataLedsAll
}

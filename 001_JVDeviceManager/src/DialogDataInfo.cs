/*
 * Builds a read-only description of the device from three sources. LoadConfigFromXML reads the
 * name, display, CPU, touch and file list from a config document, and takes the OS platform and
 * version from the running process. LoadConfigFromDevice reads the image version and build date
 * from the registry, but only on platforms that are not JV10xx. InitializeProperties must run
 * before LoadConfigFromXML, because that is where m_files is created. The XML import and export
 * overrides return true without touching any data.
 */
using System;
using System.Collections;

namespace JVDeviceManager
{
    public class DialogDataInfo : DialogData
    {
        public String m_deviceName;
        public String m_displayType;
        public String m_displaySize;
        public String m_cpuType;
        public bool m_hasTouch;

        public String m_imageVersion;
        public String m_imageDate;
        public String m_os;
        public String m_osVersion;
        public ArrayList m_files;

        

        //*****************************************************************************
        public override void InitializeProperties()
        {
            m_files = new ArrayList();
            m_hasTouch = false;
        }


        //*****************************************************************************
        public override bool LoadConfigFromXML(System.Xml.XmlDocument configDoc)
        {
            // This lookup sits outside the try block. If the Name element is missing, InnerText is
            // read on null and the exception leaves the method.
            m_deviceName = configDoc.SelectSingleNode("JVDeviceInfo/Name").InnerText;
            System.Xml.XmlNodeList featureNodes = configDoc.SelectNodes("JVDeviceInfo/Features/Feature");

            if (featureNodes != null)
            {
                foreach (System.Xml.XmlNode n in featureNodes)
                {
                    System.Xml.XmlNode attrNode = n.Attributes.GetNamedItem("Index");
                    // Each feature has its own try block. A missing Index, Value or Enabled node,
                    // or a non-numeric Index, skips only that feature. Fields set by earlier
                    // features are kept.
                    try
                    {
                        switch (Int32.Parse(attrNode.InnerText))
                        {
                            case (int)JVDeviceFeature.DT_LCD:
                                m_displayType = n.SelectSingleNode("Value").InnerText;
                                break;

                            case (int)JVDeviceFeature.DISPLAY_SIZE:
                                m_displaySize = n.SelectSingleNode("Value").InnerText;
                                break;

                            case (int)JVDeviceFeature.RESISTIVE_TOUCH:
                                // Only an Enabled value of exactly 1 sets the flag. Any other
                                // number leaves it as it was. The flag is never set back to false
                                // here, so a second load keeps an earlier true.
                                int touch = Int32.Parse(n.Attributes.GetNamedItem("Enabled").InnerText);

                                if (touch == 1)
                                {
                                    m_hasTouch = true;
                                }
                                break;

                            case (int)JVDeviceFeature.CPU_TYPE:
                                m_cpuType = n.SelectSingleNode("Value").InnerText;
                                break;

                            // These two fields are filled by LoadConfigFromDevice from the
                            // registry, not from the XML.
                            case (int)JVDeviceFeature.IMAGE_VERSION:
                            case (int)JVDeviceFeature.IMAGE_DATE:
                                //handled separately from registry																
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
            }


            // Read from the running process rather than the document: the name of the Platform
            // enum value and the dotted version string.
            m_os = Environment.OSVersion.Platform.ToString();
            m_osVersion = Environment.OSVersion.Version.ToString();

            System.Xml.XmlNodeList fileNodes = configDoc.SelectNodes("JVDeviceInfo/Files/File/Name");
            if (fileNodes != null)
            {
                foreach (System.Xml.XmlNode n in fileNodes)
                {
                    // The list is not cleared in this method, so loading twice appends the same
                    // names again.
                    m_files.Add(n.InnerText);
                }
            }

            // Any run that gets past the Name lookup returns true, even when no features or files
            // were found.
            return true;
        }

        //*****************************************************************************
        public override bool LoadConfigFromDevice()
        {
            bool ret = true;

            // On JV10xx platforms the registry is skipped and true is returned, so the image
            // fields keep whatever value they had.
            if (!Globals.IsJV10xxPlatform())
            {
                Microsoft.Win32.RegistryKey versionRegKey = null;

                try
                {
                    versionRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Evnezo\OS\Version");

                    if (versionRegKey != null)
                    {
                        // A missing value makes ToString throw, and the catch then returns false.
                        // The image version may already be set if only the build date is missing.
                        m_imageVersion = versionRegKey.GetValue("ArticleNr").ToString();
                        m_imageDate = versionRegKey.GetValue("BuildDate").ToString();

                        versionRegKey.Close();
                    }
                    else
                    {
                        // A missing key is reported as failure, which is unlike the JV10xx path.
                        ret = false;
                    }
                }
                    //--------------------
                catch (Exception)
                {
                    if (versionRegKey != null)
                    {
                        versionRegKey.Close();
                    }
                    ret = false;
                }
            }

            return ret;
        }


        //*****************************************************************************
        public override bool ImportConfigFromXML(System.Xml.XmlNode dataNode)
        { return true; }

        //*****************************************************************************
        public override bool ExportConfigToXML(System.Xml.XmlTextWriter writer)
        { return true; }
    }
}

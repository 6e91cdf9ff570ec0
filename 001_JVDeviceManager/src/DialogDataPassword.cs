/*
 * Holds a current and an old password and moves them between a registry config key and XML. Load
 * reads two string values from the key, and Save writes them back, creating the key if needed.
 * ImportConfigFromXML replaces only the values whose Password or OldPassword element is present
 * and different, and sets IsModified when it does. ExportConfigToXML writes those same two
 * elements, so an export can be imported again.
 */
using System;
using System.Windows.Forms;


namespace JVDeviceManager
{
    public class DialogDataPassword : DialogData
    {
        public String m_passWord;
        public String m_oldPassWord;

        //*****************************************************************************
        public override void InitializeProperties()
        {
            // These defaults stay in place when the registry key does not exist, because Load then
            // returns true without assigning anything.
            m_passWord = "";
            m_oldPassWord = "admin";
        }



        //*****************************************************************************
        public override bool LoadConfigFromDevice()
        {
            bool ret = true;

            Microsoft.Win32.RegistryKey PassWordRegKey = null;

            try
            {
                PassWordRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Solnolia\Config");

                if (PassWordRegKey != null)
                {
                    // A missing value makes ToString throw, so false is returned. If only the
                    // second value is missing, m_passWord has already been replaced.
                    m_passWord    = PassWordRegKey.GetValue("jpw").ToString();
                    m_oldPassWord = PassWordRegKey.GetValue("jopw").ToString();


                    PassWordRegKey.Close();
                }
            }
            //--------------------
            catch (Exception)
            {
                if (PassWordRegKey != null)
                {
                    PassWordRegKey.Close();
                }
                ret = false;                
            }


            return ret;
        }
 

        //*****************************************************************************
        public override bool SaveConfigToDevice()
        {
            bool ret = true;

            Microsoft.Win32.RegistryKey PassWordRegKey = null;


            try
            {  
                // The key is opened writable. If it does not exist, CreateSubKey makes it.
                PassWordRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Solnolia\Config", true);

                if (PassWordRegKey == null)
                {                  
                    PassWordRegKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Solnolia\Config");
                }

                if (PassWordRegKey != null)
                {
                    // Both values are stored as REG_SZ under the same names that
                    // LoadConfigFromDevice reads.
                    PassWordRegKey.SetValue("jpw", m_passWord.ToString(), Microsoft.Win32.RegistryValueKind.String);
                    PassWordRegKey.SetValue("jopw", m_oldPassWord.ToString(), Microsoft.Win32.RegistryValueKind.String);
                }

                PassWordRegKey.Flush();
                PassWordRegKey.Close();
            }
            //--------------------
            catch (Exception)
            {
                if (PassWordRegKey != null)
                {
                    PassWordRegKey.Close();
                }
                ret = false;                
            }


            return ret;            
        }


        //*****************************************************************************
        public override bool ImportConfigFromXML(System.Xml.XmlNode dataNode)
        {
            if (dataNode != null)
            {
                System.Xml.XmlNode subNode;

                subNode = dataNode.SelectSingleNode("Password");
                // An absent element leaves the field unchanged. IsModified is only ever set to
                // true here and is never cleared.
                if ((subNode != null) && (m_passWord != subNode.InnerText))
                {
                    m_passWord = subNode.InnerText;
                    IsModified = true;
                }

                subNode = dataNode.SelectSingleNode("OldPassword");
                if ((subNode != null) && (m_oldPassWord != subNode.InnerText))
                {
                    m_oldPassWord = subNode.InnerText;
                    IsModified = true;
                }

                return true;
            }
            // A null node changes nothing and reports failure.
            return false;
        }


        //*****************************************************************************
        public override bool ExportConfigToXML(System.Xml.XmlTextWriter writer)
        {
            if (writer != null)
            {
                writer.WriteElementString("Password", m_passWord);
                writer.WriteElementString("OldPassword", m_oldPassWord);

                return true;
            }
            return false;
        }
    }
}

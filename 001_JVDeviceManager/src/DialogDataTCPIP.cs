/*
 * Holds the network settings for the device: the DHCP flag, IP address, subnet mask and gateway.
 * Load and Save use the adapter's TCP/IP registry key, and which key depends on whether the
 * platform is JV10xx. After writing, Save calls the native RebindAdapter so the new settings take
 * effect. The import compares each present XML value with the current one and sets IsModified only
 * on a change. The export writes the same element names, so the two round-trip.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;


namespace JVDeviceManager
{
    class DialogDataTCPIP : DialogData
    {
        public bool m_useDHCP;
        public IPAddress m_ipAddress;
        public IPAddress m_subNet;
        public IPAddress m_gateWay;


        /// <summary>
        /// A native export from JVSystem.dll. It returns false on failure. SaveConfigToDevice
        /// ignores any exception thrown by the call itself, such as a missing DLL.
        /// </summary>
        [DllImport("JVSystem.dll", EntryPoint = "RebindAdapter")]
        static extern bool RebindAdapter();


        //*****************************************************************************
        public override void InitializeProperties()
        {
            m_useDHCP = true;
            // The Globals strings must parse as addresses. Otherwise IPAddress.Parse throws a
            // FormatException out of InitializeProperties.
            m_ipAddress = IPAddress.Parse(Globals.IPAddress);
            m_subNet = IPAddress.Parse(Globals.NetworkMask);
            // Address value 0, which is 0.0.0.0.
            m_gateWay = new IPAddress(0);
        }



        //*****************************************************************************
        public override bool LoadConfigFromDevice()
        {
            bool ret = true;


            //----------
            Microsoft.Win32.RegistryKey tcpipKey = null;


            try
            {
                // JV10xx tries one adapter key and falls back to a second; other platforms use a
                // single key. If no key opens, tcpipKey stays null, the next GetValue throws, and
                // the catch returns false.
                if (Globals.IsJV10xxPlatform())
                {
                    tcpipKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Comm\EMAC1\Parms\TcpIP");
                    if (tcpipKey == null)
                    {
                        tcpipKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Comm\UltiEMAC1\Parms\TcpIP");
                    }
                }
                else
                {
                    tcpipKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Comm\LAN90001\Parms\TcpIP");
                }

                // EnableDHCP must be a DWORD, because the boxed value is cast to int. Any other
                // type throws and the method returns false.
                m_useDHCP = Utils.GetBoolValFromInt((int)tcpipKey.GetValue("EnableDHCP"));

                string[] ipString;

                // The addresses are multi-string values and only the first entry is used. For
                // example, a list of two addresses loads just the first. Fields assigned before a
                // failure keep their new values.
                ipString = (string[])tcpipKey.GetValue("IpAddress");
                m_ipAddress = IPAddress.Parse(ipString[0]);


                ipString = (string[])tcpipKey.GetValue("Subnetmask");
                m_subNet = IPAddress.Parse(ipString[0]);


                ipString = (string[])tcpipKey.GetValue("DefaultGateway");
                m_gateWay = IPAddress.Parse(ipString[0]);


                tcpipKey.Close();
            }
            //--------------------
            catch (Exception)
            {
                if (tcpipKey != null)
                {
                    tcpipKey.Close();
                }

                ret = false;
            }


            return ret;
        }

        //*****************************************************************************
        public override bool SaveConfigToDevice()
        {
            bool ret = true;


            //----------
            Microsoft.Win32.RegistryKey tcpipKey = null;


            try
            {
                if (Globals.IsJV10xxPlatform())
                {
                    tcpipKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Comm\EMAC1\Parms\TcpIP", true);
                    if (tcpipKey == null)
                    {
                        tcpipKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Comm\UltiEMAC1\Parms\TcpIP", true);
                    }
                }
                else
                {
                    tcpipKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Comm\LAN90001\Parms\TcpIP", true);
                }


                //write to registry
                tcpipKey.SetValue("EnableDHCP", Utils.GetIntValFromBool(m_useDHCP), Microsoft.Win32.RegistryValueKind.DWord);
                
                // Each address is written as a one-element multi-string, which replaces any extra
                // entries. This matches Load, which reads only index 0.
                string[] ipString = { m_ipAddress.ToString() };
                tcpipKey.SetValue("IpAddress", ipString, Microsoft.Win32.RegistryValueKind.MultiString);

                string[] subNetString = { m_subNet.ToString() };
                tcpipKey.SetValue("Subnetmask", subNetString, Microsoft.Win32.RegistryValueKind.MultiString);

                string[] gateWayString = { m_gateWay.ToString() };
                tcpipKey.SetValue("DefaultGateway", gateWayString, Microsoft.Win32.RegistryValueKind.MultiString);

                // Flush writes the values to storage before the adapter is rebound.
                tcpipKey.Flush();
                tcpipKey.Close();
            }
            //--------------------
            catch (Exception)
            {
                if (tcpipKey != null)
                {
                    tcpipKey.Close();
                }
                ret = false;

            }


            //----------
            //apply settings to adaptor
            try
            {
                // The rebind runs even when the registry write failed. Its false result also makes
                // the method return false.
                if (RebindAdapter() == false)
                {
                    ret = false;
                }
            }
            //--------------------
            catch (Exception)
            { }



            return ret;
        }


        //*****************************************************************************
        public override bool ImportConfigFromXML(System.Xml.XmlNode dataNode)
        {
            if (dataNode != null)
            {
                System.Xml.XmlNode subNode;
                bool boolVal;

                subNode = dataNode.SelectSingleNode("UseDHCP");
                if (subNode != null)
                {
                    // Int32.Parse is not wrapped in a try block, so non-numeric text throws out of
                    // the import.
                    boolVal = Utils.GetBoolValFromInt(Int32.Parse(subNode.InnerText));
                    if (m_useDHCP != boolVal)
                    {
                        m_useDHCP = boolVal;
                        IsModified = true;
                    }
                }

                subNode = dataNode.SelectSingleNode("IPAddress");
                // Addresses are compared by numeric value, so a different text form of the same
                // address does not mark the data modified. Malformed text throws from Parse.
                if ((subNode != null) && (m_ipAddress.Address != IPAddress.Parse(subNode.InnerText).Address))
                {
                    m_ipAddress = IPAddress.Parse(subNode.InnerText);
                    IsModified = true;
                }

                subNode = dataNode.SelectSingleNode("Subnet");
                if ((subNode != null) && (m_subNet.Address != IPAddress.Parse(subNode.InnerText).Address))
                {
                    m_subNet = IPAddress.Parse(subNode.InnerText);
                    IsModified = true;
                }

                subNode = dataNode.SelectSingleNode("Gateway");
                if ((subNode != null) && (m_gateWay.Address != IPAddress.Parse(subNode.InnerText).Address))
                {
                    m_gateWay = IPAddress.Parse(subNode.InnerText);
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
                // The DHCP flag is written as "1" or "0" so the import can parse it as an integer.
                writer.WriteElementString("UseDHCP", m_useDHCP ? "1" : "0");
                writer.WriteElementString("IPAddress", m_ipAddress.ToString());
                writer.WriteElementString("Subnet", m_subNet.ToString());
                writer.WriteElementString("Gateway", m_gateWay.ToString());

                return true;
            }
            return false;
        }
    }
}

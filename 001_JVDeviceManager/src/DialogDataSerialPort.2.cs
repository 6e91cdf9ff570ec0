using System.Xml;
using Microsoft.WindowsCE.Forms;
using System.Windows.Forms;

namespace JVDeviceManager
{
    /// <summary>
    /// Holds the serial port settings as the exact strings shown in the combo boxes, read from the
    /// device configuration XML.
    /// </summary>
    class DialogDataSerialPort : DialogData
    {
        public string m_SerialPortMode
        {
            get
            {
                return m_m_SerialPortMode;
            }
            set
            {
                m_m_SerialPortMode = value;
            }
        }

        public string m_SerialPortBaud
        {
            get
            {
                return m_m_SerialPortBaud;
            }
            set
            {
                m_m_SerialPortBaud = value;
            }
        }

        public string m_SerialPortParity
        {
            get
            {
                return m_m_SerialPortParity;
            }
            set
            {
                m_m_SerialPortParity = value;
            }
        }

        public string m_SerialPortStopBit
        {
            get
            {
                return m_m_SerialPortStopBit;
            }
            set
            {
                m_m_SerialPortStopBit = value;
            }
        }

        public string m_SerialPortBitsByte
        {
            get
            {
                return m_m_SerialPortBitsByte;
            }
            set
            {
                m_m_SerialPortBitsByte = value;
            }
        }

        // Members
        private string m_m_SerialPortMode;
        private string m_m_SerialPortBaud;
        private string m_m_SerialPortParity;
        private string m_m_SerialPortStopBit;
        private string m_m_SerialPortBitsByte;


        /// <summary>
        /// Every key has a fallback, so a missing element gives RS-232, 38400, no parity, one stop
        /// bit and 8 data bits. Always returns true.
        /// </summary>
        public override bool DeserializeFromXML(ref XmlNode node)
        {
            // The default strings must match the combo box items in FormSerialPort exactly, or no
            // item is preselected.
            m_SerialPortMode = XmlTools.GetXMLSetting(ref node, "Mode", "RS-232");
            m_SerialPortBaud = XmlTools.GetXMLSetting(ref node, "Baud", "38400");
            m_SerialPortParity = XmlTools.GetXMLSetting(ref node, "Parity", "NOPARITY");
            m_SerialPortStopBit = XmlTools.GetXMLSetting(ref node, "StopBit", "ONESTOPBIT");
            m_SerialPortBitsByte = XmlTools.GetXMLSetting(ref node, "BitsByte", "8");

            return true;
        }

    }
}

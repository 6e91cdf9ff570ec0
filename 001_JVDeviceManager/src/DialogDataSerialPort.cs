/*
 * Holds serial port settings as strings (mode, baud, parity, stop bits, data bits) and moves them
 * between the COM1 driver, the registry key Software\Solnolia\Config\COM, a settings XML and a
 * deserialized XML node. InitializeProperties sets defaults, then overrides baud, stop bits, data
 * bits and parity from COM1's live DCB when the port can be opened. LoadConfigFromDevice then
 * replaces each field that exists as a registry value. SaveConfigToDevice writes all five back as
 * strings, creating the key if needed. Import and export use elements prefixed SerialPort, and
 * import sets IsModified for each changed field.
 */
using System;
using System.Xml;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace JVDeviceManager
{
	public class DialogDataSerialPort : DialogData
	{
		// Structures and constants for CreateFile function
		[StructLayout(LayoutKind.Sequential)]
		struct DCB
		{
			 /// <summary>
			 /// The DCB flags are bitfields of one native DWORD, so they share one uint here to
			 /// keep the native layout; only BaudRate, ByteSize, Parity and StopBits are read
			 /// from it.
			 /// </summary>
			 public uint DCBlength;
			 public uint BaudRate;
			 // fBinary, fParity, fOutxCtsFlow, fOutxDsrFlow, fDtrControl, fDsrSensitivity,
			 // fTXContinueOnXoff, fOutX, fInX, fErrorChar, fNull, fRtsControl, fAbortOnError,
			 // fDummy2
			 public uint fFlags;
			 /// <summary>
			 /// Field order and sizes must match the native DCB, because GetCommState fills the
			 /// struct by position; inserting, removing or reordering a field would shift ByteSize,
			 /// Parity and StopBits.
			 /// </summary>
			 public ushort wReserved;
			 public ushort XonLim;
			 public ushort XoffLim;
			 public byte ByteSize;
			 public byte Parity;
			 public byte StopBits;
			 public byte XonChar;
			 public byte XoffChar;
			 public byte ErrorChar;
			 public byte EofChar;
			 public byte EvtChar;
			 public ushort wReserved1;
		}

		/// <summary>
		/// Access masks for CreateFile; only GENERIC_READ combined with GENERIC_WRITE is used.
		/// </summary>
		private const uint GENERIC_READ				= (0x80000000);
		private const uint GENERIC_WRITE			= (0x40000000);
		private const uint GENERIC_EXECUTE			= (0x20000000);
		private const uint GENERIC_ALL				= (0x10000000);

		/// <summary>
		/// Creation dispositions; only OPEN_EXISTING is used, so an absent port makes CreateFile
		/// fail instead of creating anything.
		/// </summary>
		private const int CREATE_NEW				=	1;
		private const int CREATE_ALWAYS				=	2;
		private const int OPEN_EXISTING				=	3;
		private const int OPEN_ALWAYS				=	4;

		/// <summary>
		/// Native DCB codes for StopBits and Parity that InitializeProperties maps to strings; any
		/// code not listed here leaves that field at its default string.
		/// </summary>
		private const byte ONESTOPBIT				=	0;
		private const byte TWOSTOPBITS				=	2;
		private const byte NOPARITY					=	0;
		private const byte ODDPARITY				=	1;
		private const byte EVENPARITY				=	2;
		private const byte MARKPARITY				=	3;
		private const byte SPACEPARITY				=	4;

		/// <summary>
		/// Settings are kept in the same text form written to the registry and XML, for example
		/// "9600", "NOPARITY", "ONESTOPBIT" and "8".
		/// </summary>
		public string m_SerialPortMode;
		public string m_SerialPortBaud;
		public string m_SerialPortParity;
		public string m_SerialPortStopBit;
		public string m_SerialPortBitsByte;

		/// <summary>
		/// The handle is declared as int, so an invalid handle comes back as -1, which
		/// InitializeProperties tests for.
		/// </summary>
		[DllImport("coredll.dll", SetLastError=true)]
		private extern static int CreateFile(string lpFileName, uint dwDesiredAccess, int dwShareMode,
			int lpSecurityAttributes, int dwCreationDisposition, int dwFlagsAndAttributes,
			int hTemplateFile);

		[DllImport("coredll.dll", SetLastError=true)]
		private extern static bool CloseHandle(int hObject);

		/// <summary>
		/// Fills the passed DCB with the port's current settings and returns false on failure, in
		/// which case the defaults set earlier stay.
		/// </summary>
		[DllImport("coredll.dll")]
		 private static extern bool GetCommState(int hFile, ref DCB dcb);

		public DialogDataSerialPort() : base()
		{
		}

		/// <summary>
		/// The strings set first are used whenever COM1 cannot be opened or queried;
		/// LoadConfigFromDevice can later replace them from the registry.
		/// </summary>
		public override void InitializeProperties()
		{
			// default settings if serial port can not be read by driver
			m_SerialPortMode = "RS-232";
			m_SerialPortBaud = "9600";
			m_SerialPortParity = "NOPARITY";
			m_SerialPortStopBit = "ONESTOPBIT";
			m_SerialPortBitsByte = "8";
		
			// Share mode 0 asks for exclusive access, so if COM1 is already held open elsewhere,
			// CreateFile returns -1 and only the defaults apply.
			int hFile = CreateFile("COM1:", GENERIC_READ | GENERIC_WRITE, 0, 0, OPEN_EXISTING, 0, 0);
			if (hFile != -1)
			{
				DCB dcb = new DCB();
				if (GetCommState(hFile, ref dcb))
				{
					// BaudRate is the numeric rate, so 115200 becomes the string "115200".
					m_SerialPortBaud = dcb.BaudRate.ToString();

					if (dcb.StopBits == ONESTOPBIT)
					{
						m_SerialPortStopBit = "ONESTOPBIT";
					}
					else if (dcb.StopBits == TWOSTOPBITS)
					{
						m_SerialPortStopBit = "TWOSTOPBITS";
					}

					// 4 is 5 bits, 5 is 6 bits, 6 is 7 bits, 7 is 8 bits
					if (dcb.ByteSize > 4)
					{
						// ByteSize is stored as its decimal text, so 8 becomes "8"; a ByteSize of
						// 4 or less keeps the default "8".
						m_SerialPortBitsByte = dcb.ByteSize.ToString();
					}

					if (dcb.Parity == NOPARITY)
					{
						m_SerialPortParity = "NOPARITY";
					}
					else if (dcb.Parity == ODDPARITY)
					{
						m_SerialPortParity = "ODDPARITY";
					}
					else if (dcb.Parity == EVENPARITY)
					{
						m_SerialPortParity = "EVENPARITY";
					}
					else if (dcb.Parity == MARKPARITY)
					{
						m_SerialPortParity = "MARKPARITY";
					}
					else if (dcb.Parity == SPACEPARITY)
					{
						m_SerialPortParity = "SPACEPARITY";
					}
				}
				// The handle is closed whether or not GetCommState succeeded.
				CloseHandle(hFile);
			}
		}

		/// <summary>
		/// Each setting is read through XmlTools.GetXMLSetting with its own default; the baud
		/// default here is "38400", not the "9600" that InitializeProperties uses.
		/// </summary>
		public override bool DeserializeFromXML(ref XmlNode node)
		{
			m_SerialPortMode = XmlTools.GetXMLSetting(ref node, "Mode", "RS-232");
			m_SerialPortBaud = XmlTools.GetXMLSetting(ref node, "Baud", "38400");
			m_SerialPortParity = XmlTools.GetXMLSetting(ref node, "Parity", "NOPARITY");
			m_SerialPortStopBit = XmlTools.GetXMLSetting(ref node, "StopBit", "ONESTOPBIT");
			m_SerialPortBitsByte = XmlTools.GetXMLSetting(ref node, "BitsByte", "8");

			return true;
		}

		/// <summary>
		/// Returns false only for a null node. A missing element leaves its field unchanged, and
		/// the element names differ from both the registry value names and the DeserializeFromXML
		/// names.
		/// </summary>
		public override bool ImportConfigFromXML(XmlNode dataNode)
		{
			if (dataNode != null)
			{
				XmlNode node = dataNode.SelectSingleNode("SerialPort");
				if (node != null && m_SerialPortMode != node.InnerText)
				{
					m_SerialPortMode = node.InnerText;
					this.IsModified = true;
				}

				node = dataNode.SelectSingleNode("SerialPortBaud");
				if (node != null && m_SerialPortBaud != node.InnerText)
				{
					m_SerialPortBaud = node.InnerText;
					this.IsModified = true;
				}

				node = dataNode.SelectSingleNode("SerialPortParity");
				if (node != null && m_SerialPortParity != node.InnerText)
				{
					m_SerialPortParity = node.InnerText;
					this.IsModified = true;
				}

				node = dataNode.SelectSingleNode("SerialPortStopBit");
				if (node != null && m_SerialPortStopBit != node.InnerText)
				{
					m_SerialPortStopBit = node.InnerText;
					this.IsModified = true;
				}

				node = dataNode.SelectSingleNode("SerialPortBitsByte");
				if (node != null && m_SerialPortBitsByte != node.InnerText)
				{
					m_SerialPortBitsByte = node.InnerText;
					this.IsModified = true;
				}
				
				return true;
			}
			return false;
		}

		/// <summary>
		/// Writes the five elements under the names ImportConfigFromXML reads, so an exported file
		/// re-imports to the same values; a null writer returns false.
		/// </summary>
		public override bool ExportConfigToXML(XmlTextWriter writer)
		{
			if (writer != null)
			{
				writer.WriteElementString("SerialPort", m_SerialPortMode);
				writer.WriteElementString("SerialPortBaud", m_SerialPortBaud);
				writer.WriteElementString("SerialPortParity", m_SerialPortParity);
                writer.WriteElementString("SerialPortStopBit", m_SerialPortStopBit);
                writer.WriteElementString("SerialPortBitsByte", m_SerialPortBitsByte);
				
				return true;
			}
			return false;
		}

		/// <summary>
		/// Each registry value that exists replaces its field through ToString, so a DWORD stored
		/// there becomes its decimal text. If the key is absent, the method returns true and the
		/// fields stay as InitializeProperties left them.
		/// </summary>
		public override bool LoadConfigFromDevice()
		{
			bool res = true;
			RegistryKey regkeyComConfig = null;
			try
			{
				regkeyComConfig = Registry.LocalMachine.OpenSubKey(@"Software\Solnolia\Config\COM");
				if (regkeyComConfig != null)
				{
					if (regkeyComConfig.GetValue("mode") != null)
					{
						m_SerialPortMode = regkeyComConfig.GetValue("mode").ToString();
					}

					if (regkeyComConfig.GetValue("baud") != null)
					{
						m_SerialPortBaud = regkeyComConfig.GetValue("baud").ToString();
					}

					if (regkeyComConfig.GetValue("parity") != null)
					{
						m_SerialPortParity = regkeyComConfig.GetValue("parity").ToString();
					}

					if (regkeyComConfig.GetValue("stopbit") != null)
					{
						m_SerialPortStopBit = regkeyComConfig.GetValue("stopbit").ToString();
					}

					if (regkeyComConfig.GetValue("bitsbyte") != null)
					{
						m_SerialPortBitsByte = regkeyComConfig.GetValue("bitsbyte").ToString();
					}

					regkeyComConfig.Close();
				}
			}
			catch (System.Exception)
			{
				if (regkeyComConfig != null)
				{
					regkeyComConfig.Close();
				}
				res = false;
			}
			return res;
		}

		/// <summary>
		/// Opens the key for writing, creating it when absent, then stores all five settings as
		/// REG_SZ values under the same names LoadConfigFromDevice reads. Any exception closes the
		/// key and returns false.
		/// </summary>
		public override bool SaveConfigToDevice()
		{
			bool res = true;
			RegistryKey regkeyComConfig = null;

			try
			{
				//Open the registry
				regkeyComConfig = Registry.LocalMachine.OpenSubKey(@"Software\Solnolia\Config\COM", true);
				if (regkeyComConfig == null)
				{
					// Create new serial config branch
					regkeyComConfig = Registry.LocalMachine.CreateSubKey(@"Software\Solnolia\Config\COM");
				}

				if (regkeyComConfig != null)
				{
					regkeyComConfig.SetValue("mode", m_SerialPortMode, RegistryValueKind.String);
					regkeyComConfig.SetValue("baud", m_SerialPortBaud, RegistryValueKind.String);
					// supposing the values of parity setting in comboBox are the values expected in registry
					regkeyComConfig.SetValue("parity", m_SerialPortParity, RegistryValueKind.String);
					regkeyComConfig.SetValue("stopbit", m_SerialPortStopBit, RegistryValueKind.String);
					regkeyComConfig.SetValue("bitsbyte", m_SerialPortBitsByte, RegistryValueKind.String);
				}

				//Flush the data and close the registry
				regkeyComConfig.Flush();
				regkeyComConfig.Close();
				
			}
			catch (System.Exception)
			{
				if (regkeyComConfig != null)
				{
					regkeyComConfig.Close();
				}
				res = false;
			}
			return res;
		}
	}
}

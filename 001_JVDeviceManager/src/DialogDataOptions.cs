/*
 * Reads and writes two device options: a USB mouse flag under the display driver registry key, and
 * a start hotkey stored under the HOTKEYS key as a value named by the key number whose string data
 * equals cszStartupPath. LoadConfigFromDevice fills the fields from the registry, and
 * SaveConfigToDevice writes them back after deleting every existing startup entry. The XML import
 * and export methods carry the same fields to and from a settings file, setting IsModified on
 * change and MustReboot when the start key changes. m_DisableGUI is only carried through XML and
 * reset on load; nothing here writes it to the registry.
 */
using System;
using System.Xml;
using Microsoft.Win32;

namespace JVDeviceManager
{
	public class DialogDataOptions : DialogData
	{
		/// <summary>
		/// String data that marks a HOTKEYS value as the startup entry; IsValueStartupValue matches
		/// it exactly and SaveConfigToDevice writes it as the data of the chosen key.
		/// </summary>
		public const string			cszStartupPath					= @"C,E,\Flash\Solnolia\Config\JVStartup.exe";

		public bool					m_hasUSBMouseSupport;
		public bool					m_DisableGUI;
		public int					m_StartKey;						// -1 if none
		/// <summary>
		/// SaveConfigToDevice writes a hotkey only when this is true and m_StartKey is above zero.
		/// </summary>
		public bool					m_HasStartKey;
		
		public DialogDataOptions() : base()
		{
		}
		
		/// <summary>
		/// m_DisableGUI is not reset here and keeps its field default of false until a load or
		/// import changes it.
		/// </summary>
		public override void InitializeProperties()
		{
				m_hasUSBMouseSupport = false;
				m_StartKey = -1;
				m_HasStartKey = false;
		}

		public override bool LoadConfigFromDevice()
		{
			bool res = true;
			RegistryKey regKey = null;
			try
			{
				regKey = Registry.LocalMachine.OpenSubKey(@"Drivers\Display\MNVideo\PXA27x");
				if (regKey != null)
				{
					// If the Mouse value is missing or not a DWORD, the cast throws; the catch
					// then returns false and leaves m_hasUSBMouseSupport unchanged.
					m_hasUSBMouseSupport = Utils.GetBoolValFromInt((int)regKey.GetValue("Mouse")); 
					regKey.Close();
				}
			}
			catch (System.Exception)
			{
				if (regKey != null)
				{
					regKey.Close();
				}
				res = false;
			}

			// Load start key config
			m_DisableGUI = false;
			m_HasStartKey = false;
			regKey = null;
			try
			{
				regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Evnezo\HOTKEYS");
				if (regKey  != null)
				{
					string[] valueNames = regKey.GetValueNames();
					foreach (string valueName in valueNames)
					{
						// When several values carry the startup path, the last one enumerated
						// wins; if none does, m_HasStartKey stays false but m_StartKey keeps its
						// previous number.
						if ( IsValueStartupValue(regKey, valueName) )
						{
							m_StartKey = int.Parse(valueName);
							m_HasStartKey = true;
						}

					}
					regKey.Close();
				}
			}
			catch (System.Exception)
			{
				if (regKey != null)
				{
					regKey.Close();
				}
				// A value name that is not an integer makes int.Parse throw and lands here; the
				// start key is cleared, but res is left as it was, so the method can still return
				// true.
				m_HasStartKey = false;
				m_StartKey = -1;
			}

			return res;
		}

		public override bool SaveConfigToDevice()
		{
			bool res = true;
			RegistryKey regKey = null;
			try
			{
				//Open the registry
				regKey = Registry.LocalMachine.OpenSubKey(@"Drivers\Display\MNVideo\PXA27x", true);

				if (regKey != null)
				{
					regKey.SetValue("Mouse", Utils.GetIntValFromBool(m_hasUSBMouseSupport), RegistryValueKind.DWord);

					//Flush the data and close the registry
					regKey.Flush();
					regKey.Close();
				}
			}
			catch (System.Exception)
			{
				if (regKey != null)
				{
					regKey.Close();
				}
				res = false;
			}

			// clear all valus ...
			// as we have to rewrite the registry as we will have added a value
			ClearAllStartupInstancesFromRegistry();

			// The clear above runs unconditionally, so a start key of -1 or 0 leaves no startup
			// entry at all; a positive key such as 5 becomes a string value named "5" holding
			// cszStartupPath.
			if (m_HasStartKey && m_StartKey > 0)
			{
				regKey = null;
				try
				{
					//Open the registry
					regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Evnezo\HOTKEYS", true);
					if	(regKey != null)
					{
						regKey.SetValue(m_StartKey.ToString(), cszStartupPath, RegistryValueKind.String);
						regKey.Flush();
						regKey.Close();
					}
				}
				catch (System.Exception)
				{
					if (regKey != null)
					{
						regKey.Close();
					}
					res = false;
				}
			}
			
			return res;
		}
			
		/// <summary>
		/// Deletes only the HOTKEYS values whose data is the startup path and leaves other hotkeys
		/// alone; exceptions are swallowed, so they never change SaveConfigToDevice's result.
		/// </summary>
		private void ClearAllStartupInstancesFromRegistry()
		{
			RegistryKey regKey = null;
			try
			{
				//Open the registry
				regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Evnezo\HOTKEYS", true);
				if	(regKey != null)
				{
					string[] valueNames = regKey.GetValueNames();
					foreach (string valueName in valueNames)
					{
						if ( IsValueStartupValue(regKey, valueName) )
						{
							regKey.DeleteValue(valueName, true);
						}
					}
					regKey.Flush();
					regKey.Close();
				}
			}
			catch (System.Exception)
			{
				if (regKey != null)
				{
					regKey.Close();
				}
			}
		}

		/// <summary>
		/// GetValueKind throws for a name that is not present; both callers pass names taken from
		/// GetValueNames inside a try block.
		/// </summary>
		private bool IsValueStartupValue(RegistryKey key, string value)
		{
			if (key.GetValueKind(value) == RegistryValueKind.String)
			{
				string valueContent = key.GetValue(value).ToString();
				if(valueContent.CompareTo(cszStartupPath) == 0)	// for compatibility, path used in HMI is "C,E,\Flash\Solnolia\Config\JVStartup.exe"
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Each element is optional; a present one replaces its field only when the value differs.
		/// int.Parse throws on non-numeric text, and this method does not catch it.
		/// </summary>
		public override bool ImportConfigFromXML(XmlNode dataNode)
		{
 			bool boolVal = true;
 
            XmlNode node = dataNode.SelectSingleNode("USBMouseSupport");
			if (node != null)
			{
				boolVal = Utils.GetBoolValFromInt( int.Parse(node.InnerText) );
				if (m_hasUSBMouseSupport != boolVal)
				{
					m_hasUSBMouseSupport = boolVal;
					this.IsModified = true;
				}
			}

			// Other options
			node = dataNode.SelectSingleNode("DisableGUI");
			if (node != null)
			{
				boolVal = Utils.GetBoolValFromInt( int.Parse(node.InnerText) );
				if (m_DisableGUI != boolVal)
				{
					m_DisableGUI = boolVal;
					this.IsModified = true;
				}
			}

			node = dataNode.SelectSingleNode("StartKey");
			if (node != null)
			{
				int key = int.Parse(node.InnerText);
				if (m_StartKey != key)
				{
					m_StartKey = key;
					// Any value other than -1, including 0, marks a start key as present, although
					// SaveConfigToDevice writes only keys above zero. For example, importing 5
					// over -1 sets m_HasStartKey, IsModified and MustReboot.
					if(m_StartKey != -1)
					{
						m_HasStartKey = true;
					}
					else
					{
						m_HasStartKey = false;
					}
					this.IsModified = true;
					this.MustReboot = true;
				}
			}			

			return true;
		}

		/// <summary>
		/// Writes three sibling elements with the names ImportConfigFromXML reads: booleans as 1 or
		/// 0, and the start key as decimal text, which is -1 when there is none.
		/// </summary>
		public override bool ExportConfigToXML(XmlTextWriter writer)
		{
			if (writer != null)
			{
				writer.WriteElementString("USBMouseSupport", m_hasUSBMouseSupport ? "1" : "0");
				writer.WriteElementString("DisableGUI", m_DisableGUI ? "1" : "0");
				writer.WriteElementString("StartKey", m_StartKey.ToString());
				
				return true;
			}
			
			return false;
		}
	}
}

/*
 * Holds the display settings (brightness, contrast, screen-saver timeout and enable flag, portrait
 * rotation, shell-on-start) and moves them between the device registry and an XML config.
 * LoadConfigFromDevice and SaveConfigToDevice use one of two registry layouts, chosen by
 * Globals.IsJV10xxPlatform(). On that platform only the rotation Angle and the init launch entry
 * are touched. Elsewhere the backlight, contrast and backlight timeout keys are used. The
 * m_*Initial fields record values as loaded, so a save writes rotation and launch entries only
 * when they changed, and a rotation change sets MustReboot. ImportConfigFromXML and
 * ExportConfigToXML share four element names, including "ScreenSaverMinuts" spelled the same on
 * both sides.
 */
using System;
using Microsoft.Win32;
using System.Xml;
using System.Globalization;

namespace JVDeviceManager
{
	/// <summary>
	/// DisplayDialog data.
	/// </summary>
	public class DialogDataDisplay : DialogData
	{
		/// <summary>
		/// Brightness and contrast as last initialized or loaded from the registry. Each successful
		/// read updates them together with the live values.
		/// </summary>
		public int m_initialBrightness;
		public int m_initialContrast;
		public int m_brightness;
		public int m_contrast;
		public bool m_enableScreenSaver;
		public bool m_enablePortraitMode;
		/// <summary>
		/// Rotation flag as loaded. SaveConfigToDevice writes Angle and clears the touch flag only
		/// when the live flag differs from this snapshot.
		/// </summary>
		public bool m_enablePortraitModeInitial;
		public bool m_showExplorerOnStart;
		/// <summary>
		/// Shell-on-start flag as loaded. SaveConfigToDevice rewrites the init launch entry only
		/// when the live flag differs from it.
		/// </summary>
		public bool m_showExplorerOnStartInitial;
			
		/// <summary>
		/// Timeout in whole minutes. The registry holds seconds, so load divides ACTimeout by 60
		/// with integer division (90 s gives 1) and save multiplies by 60.
		/// </summary>
		public int m_screenSaverMinutes;

		/// <summary>
		/// Defaults used until a load succeeds: brightness 60, contrast 40, a 5-minute timeout,
		/// screen saver on, landscape. The shell-on-start flags are not set here.
		/// </summary>
		public override void InitializeProperties()
		{
			m_brightness = 60;
			m_contrast = 40;
			m_initialBrightness = this.m_brightness;
			m_initialContrast = this.m_contrast;
			m_screenSaverMinutes = 5;
			m_enableScreenSaver = true;
			m_enablePortraitMode = false;
			m_enablePortraitModeInitial = false;
		}

		/// <summary>
		/// Load current settings from device.
		/// </summary>
		/// <returns>Return true if loading operation was successful, otherwise false</returns>
		public override bool LoadConfigFromDevice()
		{
			// On the non-JV10xx path each registry section has its own try, so one failure sets
			// this false while the others still run; a false result can mean a partial load. The
			// JV10xx path has no catch, so exceptions leave the method.
			bool bRet = true;

			if (Globals.IsJV10xxPlatform())
			{
				RegistryKey registryKey = Registry.LocalMachine.OpenSubKey( @"System\GDI\Drivers");
				if (registryKey != null)
				{
					// A missing Angle value counts as 0, no rotation.
					int iValue = (int)registryKey.GetValue("Angle", 0);
					if (iValue != 0)
						m_enablePortraitMode = true;
					else
						m_enablePortraitMode = false;

					registryKey.Close();
					// The snapshot is taken only when the key opened; otherwise it keeps its
					// earlier value.
					this.m_enablePortraitModeInitial = m_enablePortraitMode;
				}
				// When the init key is missing, m_showExplorerOnStart is forced false but
				// m_showExplorerOnStartInitial is left as it was.
				registryKey = Registry.LocalMachine.OpenSubKey( @"init");
				if (registryKey != null)
				{
					string key;
					string value;
					// The entry name and the expected program depend on the OS major version; see
					// GetLaunchKeyAndValue.
					GetLaunchKeyAndValue( out key, out value);
					string currentLaunchValue = (string)registryKey.GetValue(key);
					// True only when the entry exists and equals the expected program exactly,
					// compared ordinally and so case-sensitively.
					m_showExplorerOnStart = ((currentLaunchValue != null) && (string.Compare(currentLaunchValue, value, StringComparison.Ordinal) == 0) );
					registryKey.Close();
					m_showExplorerOnStartInitial = m_showExplorerOnStart;
				}
				else
					m_showExplorerOnStart =	false;
			}
			else
			{
				RegistryKey registryKey = null;
				try
				{
					registryKey = Registry.LocalMachine.OpenSubKey(@"Drivers\Display\MNVideo\Backlight");
					if (registryKey != null)
					{
						// The int cast throws when the value is missing (null) or is not a DWORD.
						// The catch turns that into a false result, and the previous brightness
						// stays.
						this.m_brightness = (int)registryKey.GetValue("AC");
						m_initialBrightness = this.m_brightness;
						registryKey.Close();
					}
				}
				catch (Exception)
				{
					if(registryKey != null)
						registryKey.Close();
					
					bRet = false;
				}

				registryKey = null;
				try
				{
					registryKey = Registry.LocalMachine.OpenSubKey(@"Drivers\Display\MNVideo\Contrast");
					if (registryKey != null)
					{
						// Same rule as brightness: a missing or non-DWORD Contrast value keeps the
						// old contrast and makes the load return false.
						this.m_contrast = (int)registryKey.GetValue("Contrast");
						m_initialContrast = this.m_contrast;
						registryKey.Close();
					}
				}
				catch (Exception)
				{
					if(registryKey != null)
						registryKey.Close();
					
					bRet = false;
				}

				registryKey = null;
				try
				{
					registryKey = Registry.CurrentUser.OpenSubKey(@"ControlPanel\BackLight");
					if (registryKey != null)
					{
						// Both values share one try. If UseExt fails after ACTimeout was read, the
						// new minutes stay and the result is still false. Example: ACTimeout 300
						// gives 5 minutes.
						this.m_screenSaverMinutes = (int)registryKey.GetValue("ACTimeout") / 60;
						this.m_enableScreenSaver = Utils.GetBoolValFromInt((int)registryKey.GetValue("UseExt"));
						registryKey.Close();
					}
				}
				catch (Exception)
				{
                    if (registryKey != null)
						registryKey.Close();
					
					bRet = false;
				}
			}

			return bRet;
		}

		// gets launch registry key based on windows ce build version
		private void GetLaunchKeyAndValue( out string key, out string value)
		{
			// Major version 8 selects the Launch80 entry and its shell program; every other
			// version falls back to Launch50 and the other program.
			OperatingSystem os = Environment.OSVersion;
			Int32 osMajorVersion = os.Version.Major;
			if (osMajorVersion == 8)
			{
				key = @"Launch80";
				value = "Compact13ForeverShell.exe";
			}
			else 
			{
				key = @"Launch50";
				value = "explorer.exe";
			}
		}

	
		/// <summary>
		/// Save all settings to device.
		/// </summary>
		/// <returns>Return true if saving operation was successful, otherwise false</returns>
		public override bool SaveConfigToDevice()
		{
			// On JV10xx only changed rotation and shell-on-start settings are written, without
			// exception handling. Elsewhere brightness, contrast and timeout are always written,
			// each in its own try, and a failure sets the result false without stopping the rest.
			bool bRet = true;

			if (Globals.IsJV10xxPlatform())
			{
				if(this.m_enablePortraitModeInitial != this.m_enablePortraitMode)
				{
					// Angle is written as 1 for portrait and 0 for landscape. LoadConfigFromDevice
					// treats any non-zero Angle as portrait.
					RegistryKey registryKey = Registry.LocalMachine.OpenSubKey( @"System\GDI\Drivers", true);
					if (registryKey != null)
					{
						int iValue = 0;
						if (m_enablePortraitMode)
							iValue = 1;
						registryKey.SetValue("Angle", iValue, RegistryValueKind.DWord);
						registryKey.Flush();
						registryKey.Close();
					}
					registryKey = Registry.LocalMachine.OpenSubKey( @"HARDWARE\DEVICEMAP\TOUCH", true);
					if (registryKey != null)
					{
						// The touch calibration flag is deleted after a rotation change, so
						// calibration presumably runs again after the required reboot. A flag
						// that is already missing is no error.
						registryKey.DeleteValue("setupok", false);
						registryKey.Flush();
						registryKey.Close();
					}
					// Set whenever the rotation flag changed, even if neither key could be opened.
					this.MustReboot = true;
				}
				if(m_showExplorerOnStart != m_showExplorerOnStartInitial)
				{
					RegistryKey registryKey = Registry.LocalMachine.OpenSubKey( @"init", true);
					if (registryKey != null)
					{
						string key;
						string value;
						GetLaunchKeyAndValue( out key, out value);
						registryKey.DeleteSubKey(key, false);
						// Disabling stores an empty string. LoadConfigFromDevice then reads the
						// flag as off, because the empty string does not equal the expected
						// program.
						if(m_showExplorerOnStart == true)
						{
							registryKey.SetValue( key, value, RegistryValueKind.String);
						}
						else
						{
							registryKey.SetValue( key, "", RegistryValueKind.String);
						}
						registryKey.Flush();
						registryKey.Close();
					}
				}
			}
			else
			{
				RegistryKey registryKey = null;
				try
				{
					registryKey = Registry.LocalMachine.OpenSubKey(@"Drivers\Display\MNVideo\Backlight", true);
					if (registryKey != null)
					{
						registryKey.SetValue("AC", this.m_brightness, RegistryValueKind.DWord);
						registryKey.Flush();
						registryKey.Close();
					}
				}
				catch (Exception)
				{
					if(registryKey != null)
						registryKey.Close();
					
					bRet = false;
				}

				registryKey = null;
				try
				{
					registryKey = Registry.LocalMachine.OpenSubKey(@"Drivers\Display\MNVideo\Contrast", true);
					if (registryKey != null)
					{
						registryKey.SetValue("Contrast", this.m_contrast, RegistryValueKind.DWord);
						registryKey.Flush();
						registryKey.Close();
					}
				}
				catch (Exception)
				{
					if(registryKey != null)
						registryKey.Close();
					
					bRet = false;
				}

				registryKey = null;
				try
				{
					registryKey = Registry.CurrentUser.OpenSubKey(@"ControlPanel\BackLight", true);
					if (registryKey != null)
					{
						// Minutes go back to seconds: 5 becomes 300.
						registryKey.SetValue("ACTimeout", this.m_screenSaverMinutes * 60, RegistryValueKind.DWord);
						registryKey.SetValue("UseExt", Utils.GetIntValFromBool(m_enableScreenSaver), RegistryValueKind.DWord);
						registryKey.Flush();
						registryKey.Close();
					}
				}
				catch (Exception)
				{
					if(registryKey != null)
						registryKey.Close();
					
					bRet = false;
				}
			}

			return bRet;
		}

		/// <summary>
		/// Returns false only for a null node. A missing element leaves its field unchanged.
		/// Int32.Parse throws on non-numeric text, and nothing here catches it. IsModified is only
		/// ever raised, never cleared.
		/// </summary>
		public override bool ImportConfigFromXML(XmlNode dataNode)
		{
			if (dataNode == null)
				return false;

			int intVal;
			bool boolVal; 
			XmlNode node;

			// check for brightness
			node = dataNode.SelectSingleNode("Brightness");
			if (node != null)
			{
				intVal = Int32.Parse(node.InnerText);
				if (m_brightness != intVal)
				{
					m_brightness = intVal;
					IsModified = true;
				}
			}

			// check for contrast
			node = dataNode.SelectSingleNode("Contrast");
			if (node != null)
			{
				intVal = Int32.Parse(node.InnerText);
				if (m_contrast != intVal)
				{
					m_contrast = intVal;
					IsModified = true;
				}
			}

			// check for screensaver enabled
			node = dataNode.SelectSingleNode("EnableScreenSaver");
			if (node != null)
			{
				// The flag is stored as integer text such as "1" and mapped through
				// Utils.GetBoolValFromInt.
				boolVal = Utils.GetBoolValFromInt(Int32.Parse(node.InnerText));
				if (m_enableScreenSaver != boolVal)
				{
					m_enableScreenSaver = boolVal;
					IsModified = true;
				}
			}

			// check for screensaver mins
			node = dataNode.SelectSingleNode("ScreenSaverMinuts");
			if (node != null)
			{
				intVal = Int32.Parse(node.InnerText);
				if (m_screenSaverMinutes != intVal)
				{
					m_screenSaverMinutes = intVal;
					IsModified = true;
				}
			}

			return true;
		}

		/// <summary>
		/// Numbers use the invariant culture so Int32.Parse can read them back. The flag is written
		/// as 1 or 0 to match the integer form that import expects. Rotation and shell-on-start are
		/// not exported.
		/// </summary>
		public override bool ExportConfigToXML(XmlTextWriter writer)
		{
			if (writer == null)
				return false;
			
			writer.WriteElementString("Brightness", m_brightness.ToString(CultureInfo.InvariantCulture));
			writer.WriteElementString("Contrast", m_contrast.ToString(CultureInfo.InvariantCulture));
			writer.WriteElementString("EnableScreenSaver", m_enableScreenSaver ? "1" : "0");
			writer.WriteElementString("ScreenSaverMinuts", m_screenSaverMinutes.ToString(CultureInfo.InvariantCulture));
			
			return true;
		}
	}
}

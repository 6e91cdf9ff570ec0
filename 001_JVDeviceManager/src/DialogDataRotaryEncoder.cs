/*
 * Keeps five rotary-encoder speed levels and moves them between the KEYPAD driver registry key and
 * an XML config. Device load and save act only when Globals.IsJV10xxPlatform() is false; on that
 * platform both return true and leave the fields alone. A complete load copies each level into its
 * matching m_initialStep field. XML import raises IsModified only for levels that differ.
 */
using System;
using Microsoft.Win32;
using System.Xml;

namespace JVDeviceManager
{
	/// <summary>
	/// RotaryEncoder dialog data.
	/// </summary>
	public class DialogDataRotaryEncoder : DialogData
	{
		/// <summary>
		/// Levels stored as RotaryEventSpeedLevel_1 to _5. The defaults run from 51 down to 11 in
		/// steps of ten.
		/// </summary>
		public int m_step1;
		public int m_step2;
		public int m_step3;
		public int m_step4;
		public int m_step5;

		/// <summary>
		/// Levels as last initialized or fully loaded. They are updated only after all five reads
		/// succeed.
		/// </summary>
		public int m_initialStep1;
		public int m_initialStep2;
		public int m_initialStep3;
		public int m_initialStep4;
		public int m_initialStep5;

		public override void InitializeProperties()
		{
			this.m_step1 = 51;
			this.m_step2 = 41;
			this.m_step3 = 31;
			this.m_step4 = 21;
			this.m_step5 = 11;
			
			this.m_initialStep1 = this.m_step1;
			this.m_initialStep2 = this.m_step2;
			this.m_initialStep3 = this.m_step3;
			this.m_initialStep4 = this.m_step4;
			this.m_initialStep5 = this.m_step5;
		}

		/// <summary>
		/// Load all settings from device.
		/// </summary>
		/// <returns>Return true if loading operation was successful, otherwise false</returns>
		public override bool LoadConfigFromDevice()
		{
			// All five reads share one try. A missing key makes OpenSubKey return null, so the
			// first GetValue throws; a missing value throws on the int cast. Levels read before
			// the failure keep their new values, but no initial value is updated.
			bool bRet = true;
			
			if (Globals.IsJV10xxPlatform() == false)
			{
				RegistryKey registryKey = null;
				try
				{
					registryKey = Registry.LocalMachine.OpenSubKey(@"Drivers\BuiltIn\KEYPAD");
					this.m_step1 = (int)registryKey.GetValue("RotaryEventSpeedLevel_1");
					this.m_step2 = (int)registryKey.GetValue("RotaryEventSpeedLevel_2");
					this.m_step3 = (int)registryKey.GetValue("RotaryEventSpeedLevel_3");
					this.m_step4 = (int)registryKey.GetValue("RotaryEventSpeedLevel_4");
					this.m_step5 = (int)registryKey.GetValue("RotaryEventSpeedLevel_5");
				
					this.m_initialStep1 = this.m_step1;
					this.m_initialStep2 = this.m_step2;
					this.m_initialStep3 = this.m_step3;
					this.m_initialStep4 = this.m_step4;
					this.m_initialStep5 = this.m_step5;

					registryKey.Close();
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
		/// Save all settings to device.
		/// </summary>
		/// <returns>Return true if saving operation was successful, otherwise false</returns>
		public override bool SaveConfigToDevice()
		{
			bool bRet = true;
			
			if (Globals.IsJV10xxPlatform() == false)
			{				
				RegistryKey registryKey = null;
				try
				{
					// The key is opened writable. If it is absent, the null reference throws and
					// the result is false. A failure partway through can leave the earlier levels
					// already written.
					registryKey = Registry.LocalMachine.OpenSubKey(@"Drivers\BuiltIn\KEYPAD", true);
					registryKey.SetValue("RotaryEventSpeedLevel_1", this.m_step1, RegistryValueKind.DWord);
					registryKey.SetValue("RotaryEventSpeedLevel_2", this.m_step2, RegistryValueKind.DWord);
					registryKey.SetValue("RotaryEventSpeedLevel_3", this.m_step3, RegistryValueKind.DWord);
					registryKey.SetValue("RotaryEventSpeedLevel_4", this.m_step4, RegistryValueKind.DWord);
					registryKey.SetValue("RotaryEventSpeedLevel_5", this.m_step5, RegistryValueKind.DWord);
					registryKey.Flush();
					registryKey.Close();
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
		/// Step1 to Step5 are each optional. Int32.Parse throws on non-numeric text, and nothing
		/// here catches it.
		/// </summary>
		public override bool ImportConfigFromXML(XmlNode dataNode)
		{
			if (dataNode == null)
				return false;

			int intVal;
			XmlNode node;

			// check for step 1
			node = dataNode.SelectSingleNode("Step1");
			if (node != null)
			{
				intVal = Int32.Parse(node.InnerText);
				if (m_step1 != intVal)
				{
					m_step1 = intVal;
					IsModified = true;
				}
			}

			// check for step 2
			node = dataNode.SelectSingleNode("Step2");
			if (node != null)
			{
				intVal = Int32.Parse(node.InnerText);
				if (m_step2 != intVal)
				{
					m_step2 = intVal;
					IsModified = true;
				}
			}

			// check for step 3
			node = dataNode.SelectSingleNode("Step3");
			if (node != null)
			{
				intVal = Int32.Parse(node.InnerText);
				if (m_step3 != intVal)
				{
					m_step3 = intVal;
					IsModified = true;
				}
			}

			// check for step 4
			node = dataNode.SelectSingleNode("Step4");
			if (node != null)
			{
				intVal = Int32.Parse(node.InnerText);
				if (m_step4 != intVal)
				{
					m_step4 = intVal;
					IsModified = true;
				}
			}

			// check for step 5
			node = dataNode.SelectSingleNode("Step5");
			if (node != null)
			{
				intVal = Int32.Parse(node.InnerText);
				if (m_step5 != intVal)
				{
					m_step5 = intVal;
					IsModified = true;
				}
			}

			return true;
		}

		public override bool ExportConfigToXML(XmlTextWriter writer)
		{
			if (writer == null)
				return false;

			// ToString uses the current culture here; ImportConfigFromXML reads the text back with
			// Int32.Parse, which is also culture-dependent.
			writer.WriteElementString("Step1", m_step1.ToString());
			writer.WriteElementString("Step2", m_step2.ToString());
			writer.WriteElementString("Step3", m_step3.ToString());
			writer.WriteElementString("Step4", m_step4.ToString());
			writer.WriteElementString("Step5", m_step5.ToString());
			return true;
		}
	}
}

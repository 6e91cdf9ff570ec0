/*
 * Extends the LED settings base with a key register range, a start register and a count, kept in a
 * USB configuration XML file on the device. InitializeProperties sets the defaults, the config
 * file path and the XPath strings, including m_keysNode for the Keys element.
 * LoadXMLConfigFromDevice and SaveXMLConfigToDevice read and update the StartRegister and Count
 * attributes of that node in a loaded document. Import and export wrap the base LED data and a
 * Keys element inside a Service element.
 */
using System;
using System.Xml;
using Microsoft.Win32;

namespace JVDeviceManager
{
	public class DialogDataUSB : DialogDataLEDsBase
	{
		public int m_keyStartRegister;
		public int m_keyCountRegister;
		protected string m_keysNode;

		public DialogDataUSB()
	        : base()
		{
		}

		public override void InitializeProperties()
		{
			// The base defaults are set first, then this class's own: keys start at register 200
			// and span 6 registers.
			base.InitializeProperties();
			m_keyStartRegister = 200;
			m_keyCountRegister = 6;

			m_configFile = "\\Flash\\Solnolia\\USB\\JHIConf.xml";
			m_serviceNode = "JHIUSBConfiguration/Services/Service";
			m_ledsNode = "JHIUSBConfiguration/Services/Service/LEDs";
			m_keysNode = "JHIUSBConfiguration/Services/Service/Keys";
		}

		public override bool LoadConfigFromXML(XmlDocument configDoc)
		{
			// The document is not read; the LED count is always set to 64.
			m_ledCount = 64;
			return true;
		}

		protected override bool LoadXMLConfigFromDevice(XmlDocument configDoc)
		{
			if (configDoc != null)
			{
				XmlNode keys = configDoc.SelectSingleNode(m_keysNode);
				// Returns false when the document is null or has no Keys node.
				if (LoadKeysNodeFromXML(keys))
				{
					return true;
				}
			}
			return false;
		}

		private bool LoadKeysNodeFromXML(XmlNode keys)
		{
			if (keys != null)
			{
				XmlAttribute xmlOneAttribute = keys.Attributes["StartRegister"];
				if (xmlOneAttribute != null)
				{
					// A missing attribute keeps the current value; Int32.Parse throws on
					// non-numeric text and nothing here catches it.
					m_keyStartRegister = Int32.Parse(xmlOneAttribute.Value);
				}
				xmlOneAttribute = keys.Attributes["Count"];
				if (xmlOneAttribute != null)
				{
					m_keyCountRegister = Int32.Parse(xmlOneAttribute.Value);
				}
				
				return true;
			}
			return false;
		}

		protected override bool SaveXMLConfigToDevice(XmlDocument configDoc)
		{
			if (configDoc != null)
			{
				XmlNode keys = configDoc.SelectSingleNode(m_keysNode);
				if (keys != null)
				{
					// Only attributes that already exist are updated and none are created; the
					// method returns true once the Keys node is found.
					XmlAttribute xmlNew = keys.Attributes["StartRegister"];
					if (xmlNew != null)
					{
						xmlNew.Value = m_keyStartRegister.ToString();
					}
					xmlNew = keys.Attributes["Count"];
					if (xmlNew != null)
					{
						xmlNew.Value = m_keyCountRegister.ToString();
					}
					
					return true;
				}
			}
			return false;
		}

		public override bool ImportConfigFromXML(XmlNode dataNode)
		{
			if (dataNode != null)
			{
				XmlNode node = dataNode.SelectSingleNode("Service");
				if (node != null)
				{
					base.ImportConfigFromXML(node);
					// Looked up from dataNode with the Service/Keys path, matching the nesting
					// that ExportConfigToXML writes.
					XmlNode keysNode = dataNode.SelectSingleNode("Service/Keys");
					if (keysNode != null)
					{
						LoadKeysNodeFromXML(keysNode);
					}

					// Set whenever a Service node exists, even if no value actually changed.
					this.IsModified = true;

					return true;
				}
			}

			return false;
		}

		public override bool ExportConfigToXML(XmlTextWriter writer)
		{
			if (writer != null)
			{
				// Opens the Service element, lets the base write its LED data inside it, then adds
				// a Keys element with StartRegister and Count attributes, for example 200 and 6.
				writer.WriteStartElement("Service");

				base.ExportConfigToXML(writer);

				writer.WriteStartElement("Keys");
				writer.WriteAttributeString("StartRegister", m_keyStartRegister.ToString());
				writer.WriteAttributeString("Count", m_keyCountRegister.ToString());
				writer.WriteEndElement();
				
				writer.WriteEndElement();

				return true;
			}

			return false;
		}
	}
}

/*
 * Represents CAN settings with no state: initialization does nothing, and XML import and export
 * return true without reading or writing.
 */
using System.Xml;
using Microsoft.Win32;

namespace JVDeviceManager
{
	public class DialogDataCAN : DialogData
	{
		public DialogDataCAN() : base()
		{
		}

		public override void InitializeProperties()
		{
		}

		public override bool ImportConfigFromXML(XmlNode dataNode)
		{
			return true;
		}

		public override bool ExportConfigToXML(XmlTextWriter writer)
		{
			return true;
		}
	}
}

using System;
using System.Xml;

namespace JVDeviceManager
{
	/// <summary>
	/// DateTime dialog data
	/// </summary>
	public class DialogDataDateTime : DialogData
	{

		public override void InitializeProperties()
		{
		}

		// don't need any settings ...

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

using System.Xml;

namespace JVDeviceManager
{
	/// <summary>
	/// Helpers for reading settings nodes.
	/// </summary>
	public class XmlTools
	{
		/// <summary>
		/// The text of the child element name of node, or defaultValue when there is none.
		/// </summary>
		public static string GetXMLSetting(ref XmlNode node, string name, string defaultValue)
		{
			XmlNode setting = (node != null) ? node.SelectSingleNode(name) : null;
			return (setting != null) ? setting.InnerText : defaultValue;
		}
	}
}

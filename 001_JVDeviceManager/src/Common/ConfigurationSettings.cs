namespace Common
{
	using System.Collections;
	using System.Configuration;
	using System.Reflection;
	using System.Xml;
	using System.IO;
	
	namespace Configuration
	{
		/// <summary>
		/// General configuration setting retrieval.
		/// </summary>
		public class ConfigurationSettings
		{
			/// <summary>
			/// Only the first element with this tag name is not special; every &lt;appSettings&gt;
			/// element found anywhere in the file is merged into the same table.
			/// </summary>
			private const string sectionTag="appSettings";
			public static Hashtable AppSettings 
			{
				get 
				{
					// Built fresh on every read, so the file is parsed again each time the
					// property is used and edits to the table are never kept.
					Hashtable appSettings = new Hashtable(5);

					// If we're executing an executable application, the call to
					// the Assembly.GetCallingAssembly returns the name of the 
					// executable.  If it is called from a DLL, the name of the 
					// DLL is returned.
					//
					string cbAssemblyName = Assembly.GetCallingAssembly().GetName().CodeBase;

					// Add .config to get the configuration file for the 
					// current application/dll.
					string cbConfigFile   = cbAssemblyName + ".config";

					//if this file does not exist, bail out
					if(System.IO.File.Exists(cbConfigFile))
					{
						// Using an XmlDocument, load the configuration file.
						XmlDocument xmlDoc = new  XmlDocument();
						FileStream configFile=new FileStream(cbConfigFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
						try
						{
							XmlTextReader configReader = new XmlTextReader(configFile);
							// With no resolver, external DTDs and entities referenced by the file are
							// not fetched while loading.
							configReader.XmlResolver = null;
							xmlDoc.Load(configReader);
						}
						finally
						{
							// Closed also when a malformed file makes Load throw.
							configFile.Close();
						}

						// Get all of the elements in the <appSettings> section
						// and loop through them recording the <key> --> <value>
						// pair and put it in the Hashtable
						XmlNodeList appSettingNodes  = xmlDoc.GetElementsByTagName(sectionTag);
						foreach(XmlNode settings in appSettingNodes) 
						{
							foreach(XmlNode setting in settings.ChildNodes) 
							{
								// Get the attributes in the element, the
								// first one should be a "key" attribute and
								// the second a "value" attribute.
								XmlAttributeCollection attColl   = setting.Attributes;
								// A comment has no attributes and is skipped; a repeated key takes
								// the later value.
								if (attColl == null)
									continue;
								appSettings[attColl["key"].Value] = attColl["value"].Value;
							}
						}
					}

					// returns an empty Hashtable if there aren't any <appSettings> tags.
					return appSettings;
				}
			}
		}
	}
}

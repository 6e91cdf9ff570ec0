/*
 * Chooses which application the device starts at boot by editing a batch file on flash and storing
 * the start project. Load finds the first qualifying row (a "$1" marker at index 4 or the header
 * comment) and reads the rows after it as the runtime row, the JVER row and, in the newer layout,
 * an external-application row; a row starting with "rem" counts as disabled. Save writes the start
 * project to the registry Start Page value or the JVER XML config. It then rebuilds those same
 * rows in an in-memory copy of the batch file, creating the file from a template first if it is
 * absent. XML import and export carry the flags as 1/0 and the two paths as text.
 */
using System;
using System.Xml;
using Microsoft.Win32;
using System.IO;


namespace JVDeviceManager
{
	/// <summary>
	/// Startup dialog data. 
	/// </summary>
	public class DialogDataStartup : DialogData
	{
		/// <summary>
		/// Fixed flash paths of the JVER device config, the startup batch file, and the two
		/// executables named in its SET rows.
		/// </summary>
		private const string fileJVERDevice = "\\Flash\\Solnolia\\JVER\\JVERDeviceCE.xml";
		private const string fileJVRStart = "\\Flash\\JVRStart.bat";
		private const string fileJetViewRuntime = "\\Flash\\Solnolia\\JetViewRuntime\\JetViewCERT.exe";
		private const string fileJVER = "\\Flash\\Solnolia\\JVER\\JVERCE.exe";

		/// <summary>
		/// True when any of the three start rows was active at load; on save it gates whether any
		/// row is enabled at all.
		/// </summary>
		public bool m_hasStartApplication;
		public bool m_hasStartJetViewRuntime;
		public bool m_hasStartJVER;
		public bool m_hasStartExternalApplication;
		/// <summary>
		/// Project path for whichever runtime is active. At load, the runtime row takes precedence
		/// over JVER.
		/// </summary>
		public string m_startProject;
		/// <summary>
		/// Program path taken from the external row, with quotes removed.
		/// </summary>
		public string m_startApplication;

		public override void InitializeProperties()
		{
			m_hasStartApplication = false;
			m_hasStartJetViewRuntime = false;
			m_hasStartJVER = false;
			m_hasStartExternalApplication = false;
		}

		/// <summary>
		/// Load current settings from device.
		/// </summary>
		/// <returns>Return true if loading operation was successful, otherwise false</returns>
		public override bool LoadConfigFromDevice()
		{
			// Stays true for files without a "$1" marker row; such files have only two start rows.
			bool bOld = true;
			if (File.Exists(fileJVRStart))
			{
				StreamReader streamReader = null;
				try
				{
					streamReader = File.OpenText(fileJVRStart);
					string sLine;
					while ((sLine = streamReader.ReadLine()) != null)
					{
						sLine.TrimStart();
						if (sLine.Length >= 6)
						{
							// A row qualifies when its characters at index 4 and 5 are "$1", as in
							// "rem $1 (don't delete this line)", or when it starts with the header
							// text with two spaces after rem, compared case-insensitively.
							if(sLine.Substring(4, 2) == "$1" || sLine.StartsWith("rem  Add your application and needed files here", StringComparison.CurrentCultureIgnoreCase))
							{
								if (sLine.StartsWith("rem  Add your application and needed files here", StringComparison.CurrentCultureIgnoreCase))
								{
									sLine = streamReader.ReadLine();
									if (sLine == null)
										break;
								}

								// Seeing the marker marks the newer layout and moves the reader
								// onto the first start row.
								if (sLine.Substring(4, 2) == "$1")
								{
									bOld = false;
									sLine = streamReader.ReadLine();
									if (sLine == null)
										break;
								}

								// Only a leading "rem", in any case, disables a row; "rem SET
								// USER_APPL_EXE=..." gives false.
								if (sLine.StartsWith("rem", StringComparison.CurrentCultureIgnoreCase))						
									m_hasStartJetViewRuntime = false;
								else
									m_hasStartJetViewRuntime = true;

								// Both projects are read whether or not their rows are active. The
								// runtime's project is used when its row is active; otherwise the
								// JVER project is used, even if JVER is also off.
								string start_project_jetviewruntime = this.LoadJetViewRuntimeStartProject();

								sLine = streamReader.ReadLine();
								if (sLine == null)
									break;

								if (sLine.StartsWith("rem", StringComparison.CurrentCultureIgnoreCase))						
									m_hasStartJVER = false;
								else
									m_hasStartJVER = true;

								string start_project_jver = this.LoadJVERStartProject();

								if(m_hasStartJetViewRuntime)
									this.m_startProject = start_project_jetviewruntime;
								else
									this.m_startProject = start_project_jver;

								// The external row is read only in the newer layout.
								if (!bOld)
								{
									sLine = streamReader.ReadLine();
									if (sLine == null)
										break;

									if (sLine.StartsWith("rem", StringComparison.CurrentCultureIgnoreCase))						
										m_hasStartExternalApplication = false;
									else
										m_hasStartExternalApplication = true;
						
									// For a row such as SET USER_APPL_EXE="\Flash\App.exe" the
									// text after '=' has its quotes turned into blanks, which are
									// trimmed.
									string [] spArray = sLine.Split(new char[] { '=' });
									if (spArray.Length > 1)
										m_startApplication = spArray[1].Replace('"', ' ').Trim();
								}
				
								// The master flag is derived from the three row flags, so a loaded
								// state has it true exactly when one of them is.
								if (m_hasStartJVER || m_hasStartJetViewRuntime || m_hasStartExternalApplication)
									this.m_hasStartApplication = true;
								else
									this.m_hasStartApplication = false;
						
								// Only the first qualifying row is processed; the rest of the file
								// is not read.
								break;
							}
						}
					}
					streamReader.Close();

					// True once the file was read without an exception, even if no qualifying row
					// was found; in that case the flags keep their previous values.
					return true;
				}
				catch (Exception)
				{
					if(streamReader != null)
						streamReader.Close();
				}
			}

			// False when the file is absent or reading threw.
			return false;
		}

		/// <summary>
		/// Save current settings to device.
		/// </summary>
		/// <returns>Return true if saving operation was successful, otherwise false</returns>
		public override bool SaveConfigToDevice()
		{
			bool bOld = true;
			bool bHeader = false;

			// The project is saved before the batch file is rewritten. With both flags set it goes
			// to both the registry and the JVER XML.
			if(this.m_hasStartJetViewRuntime)
				this.SaveJetViewRuntimeStartProject(this.m_startProject);

			if (this.m_hasStartJVER)
				this.SaveJVERStartProject(this.m_startProject);

			// Quotes and line breaks are removed so the path stays on one row inside the quotes. A
			// null path stays null and concatenates as empty.
			string startApplication = this.m_startApplication == null ? null : this.m_startApplication.Replace("\"", "").Replace("\r", "").Replace("\n", "");

			// Needed rows in startup.bat file.
			string strJetViewRuntime_row = "SET USER_APPL_EXE=\"" + fileJetViewRuntime + "\"";
			string strJVER_row = "SET USER_APPL_EXE=\"" + fileJVER + "\"";
			string strStartApplication_row = "SET USER_APPL_EXE=\"" + startApplication + "\"";

			// Every row starts out disabled with a rem prefix; at most one is switched on below.
			string strJetViewRuntimeRowOpt = "rem SET USER_APPL_EXE=\"" + fileJetViewRuntime + "\"";
			string strJVERRowOpt = "rem SET USER_APPL_EXE=\"" + fileJVER + "\"";
			string strStartApplicationRowOpt = "rem SET USER_APPL_EXE=\"" + startApplication + "\"";

			// Priority when several flags are set is JVER, then the runtime, then the external
			// application. For example, with both m_hasStartJVER and m_hasStartJetViewRuntime
			// true, only the JVER row is enabled.
			if (m_hasStartApplication)
			{
				if (m_hasStartJVER)
					strJVERRowOpt = strJVER_row;
				else if (m_hasStartJetViewRuntime)
					strJetViewRuntimeRowOpt = strJetViewRuntime_row;
				else if (m_hasStartExternalApplication)
					strStartApplicationRowOpt = strStartApplication_row;
			}

			// If creation fails, the next check finds no file and the method returns false.
			if (File.Exists(fileJVRStart) == false)
				this.CreateJVRStartFile(fileJVRStart);
				
			if (File.Exists(fileJVRStart) == true)
			{
				StreamReader streamReader = null;
				StreamWriter streamWriter = null;
				try
				{
					string sLine;
					streamReader = File.OpenText(fileJVRStart);

					// The new content is built in memory while the reader still has the file open;
					// the file is overwritten only after the reader is closed.
					Stream sourceStream = new MemoryStream();
					streamWriter = new StreamWriter(sourceStream);
					streamWriter.AutoFlush = false;

					while ((sLine = streamReader.ReadLine()) != null)
					{
						// Every row up to and including the qualifying row is copied unchanged.
						streamWriter.WriteLine(sLine);

						if (sLine.Length >= 6)
						{
							if (sLine.Substring(4, 2) == "$1" || sLine.StartsWith("rem  Add your application and needed files here", StringComparison.CurrentCultureIgnoreCase))
							{
								if (sLine.StartsWith("rem  Add your application and needed files here", StringComparison.CurrentCultureIgnoreCase))
								{
									bHeader = true;
									sLine = streamReader.ReadLine();
									if (sLine == null)
										break;
								}
							
								if (sLine.Substring(4, 2) == "$1")
								{
									bOld = false;
									// A marker read after the header line is not copied yet.
									if (bHeader)
										streamWriter.WriteLine(sLine);
									sLine = streamReader.ReadLine();
									if (sLine == null)
										break;
								}

								// An old-layout file gets the marker inserted here and the
								// external row added below, so after one save it loads as the
								// newer layout.
								if (bOld)
									streamWriter.WriteLine("rem $1 (don't delete this line)");
								
								// The row just read is dropped and replaced by the generated
								// runtime row. Each later ReadLine likewise discards the row it
								// replaces.
								streamWriter.WriteLine(strJetViewRuntimeRowOpt);
														
								sLine = streamReader.ReadLine();
								if (sLine == null)
									break;
				
								streamWriter.WriteLine(strJVERRowOpt);

								// Only the newer layout already has an external row to consume. In
								// the old layout the generated external row is inserted as a new
								// row.
								if (!bOld)
								{
									sLine = streamReader.ReadLine();
									if (sLine == null)
										break;
								}
					
								streamWriter.WriteLine(strStartApplicationRowOpt);
					
								// The lines after the start rows are copied unchanged.
								streamWriter.Write(streamReader.ReadToEnd());
								break;
							}
						}
					}
					streamReader.Close();
		
					// Flush pushes the buffered text into the MemoryStream before it is copied
					// out.
					streamWriter.Flush();

					// FileMode.Truncate requires the file to exist and empties it. The bytes are
					// then copied one at a time from the start of the memory stream.
					FileStream fstream = new FileStream(fileJVRStart, FileMode.Truncate);
					streamWriter.BaseStream.Seek(0, SeekOrigin.Begin);
					int data;
					while ((data = streamWriter.BaseStream.ReadByte()) > 0)
					{
						fstream.WriteByte((byte)data);
					}
					
					streamWriter.Close();
					fstream.Flush();
					fstream.Close();

					// True once the file was rewritten. If no qualifying row was found, the
					// content is written back unchanged.
					return true;
				}
				catch (Exception)
				{
					if(streamReader != null)
						streamReader.Close();

					if(streamWriter != null)
						streamWriter.Close();
				}
			}
			
			return false;
		}

		/// <summary>
		/// Create JVRStartFile if not exist
		/// </summary>
		/// <param name="fileJVRStart">JVRStart file path</param>
		private void CreateJVRStartFile(string fileJVRStart)
		{
			// The template already contains the marker row and three disabled SET rows in the
			// order runtime, JVER, external, which is the newer layout. Exceptions are swallowed;
			// the caller checks File.Exists afterwards.
			TextWriter textWriter = null;
			try
			{
				textWriter = File.CreateText(fileJVRStart);
				if (textWriter != null)
				{
					textWriter.WriteLine("@echo off");
					textWriter.WriteLine("rem  ===============================================================");
					textWriter.WriteLine("rem  Solnolia AG");
					textWriter.WriteLine("rem  (c) 2007 Copyright Solnolia AG, Sampletown");
					textWriter.WriteLine("rem");
					textWriter.WriteLine("rem  WARNING: Don't modify this file!!!");
					textWriter.WriteLine("rem  Start one of the following apps at Startup of device");
					textWriter.WriteLine("rem  JetViewCERT.exe");
					textWriter.WriteLine("rem  JVERCE.exe");
					textWriter.WriteLine("rem  UserDefinedApplication");
					textWriter.WriteLine("rem  ===============================================================");
					textWriter.WriteLine("echo %0 ");
					textWriter.WriteLine("");
					textWriter.WriteLine("rem Add your application and needed files here");
					textWriter.WriteLine("rem $1 (don't delete this line)");
					textWriter.WriteLine("rem SET USER_APPL_EXE=\"\\Flash\\Solnolia\\JetViewRuntime\\JetViewCERT.exe\"");
					textWriter.WriteLine("rem SET USER_APPL_EXE=\"\\Flash\\Solnolia\\JVER\\JVERCE.exe\"");
					textWriter.WriteLine("rem SET USER_APPL_EXE=\"\\Flash\\Solnolia Files\\MyApplication.exe\"");
					textWriter.WriteLine("");
					textWriter.WriteLine("rem  Looking for all needed files");
					textWriter.WriteLine("IF NOT EXIST %USER_APPL_EXE% GOTO STARTAPP_DONE");
					textWriter.WriteLine("");
					textWriter.WriteLine("rem  All needed files were found, so we can start user application");
					textWriter.WriteLine("echo Starting user application %USER_APPL_EXE%");
					textWriter.WriteLine("START %USER_APPL_EXE%");
					textWriter.WriteLine("GOTO STARTAPP_DONE");
					textWriter.WriteLine("");
					textWriter.WriteLine(":STARTAPP_DONE");
					textWriter.WriteLine("echo %0 done.");
					textWriter.Flush();
					textWriter.Close();
					textWriter = null;
				}
			}
			catch (Exception)
			{
				if(textWriter != null)
					textWriter.Close();
			}
		}
		
		/// <summary>
		/// Load JVER start project from the device configuration file.
		/// </summary>
		/// <returns>Return start project</returns>
		protected string LoadJVERStartProject()
		{
			// Returns the Path attribute of JVER-DeviceConfig/Start-Project, or an empty string
			// when the file or element is missing or any step throws. A missing attribute throws
			// on .Value and is caught.
			string startApplication = "";

			if (File.Exists(fileJVERDevice))
			{
				XmlDocument xmlDoc = new XmlDocument();
				FileStream fileStream =  null;
				try
				{
					fileStream = new FileStream(fileJVERDevice, FileMode.Open, FileAccess.Read);
					xmlDoc.Load(new XmlTextReader(fileStream));
					fileStream.Close();

					XmlNode node = xmlDoc.SelectSingleNode("JVER-DeviceConfig/Start-Project");
					if (node != null)
						startApplication = node.Attributes["Path"].Value;
				}
				catch (Exception)
				{
					if (fileStream != null)
						fileStream.Close();
				}
			}

			return startApplication;
		}

		/// <summary>
		/// Save start project to xml
		/// </summary>
		/// <param name="StartProject">start project path</param>
		/// <returns>returns true if savings was succesfull</returns>
		protected bool SaveJVERStartProject(string StartProject)
		{
			// Returns true only when the file, the element and the Path attribute all exist and
			// the save does not throw. Missing parts are never created.
			if (File.Exists(fileJVERDevice))
			{
				XmlDocument xmlDoc = new XmlDocument();
				FileStream fileStream =  null;
				try
				{
					fileStream = new FileStream(fileJVERDevice, FileMode.Open, FileAccess.Read);
					xmlDoc.Load(new XmlTextReader(fileStream));
					// The read stream is closed before xmlDoc.Save writes to the same path.
					fileStream.Close();

					XmlNode node = xmlDoc.SelectSingleNode("JVER-DeviceConfig/Start-Project");
					if (node != null)
					{
						XmlAttribute attribute = node.Attributes["Path"];
						if (attribute != null)
						{
							attribute.Value = StartProject;
							xmlDoc.Save(fileJVERDevice);
							
							return true;
						}
					}
				}
				catch(Exception)
				{
					if (fileStream != null)
						fileStream.Close();
				}
			}

			return false;
		}

		/// <summary>
		/// Load JetviewRuntime Start project
		/// </summary>
		/// <returns>Start Project</returns>
		protected string LoadJetViewRuntimeStartProject()
		{
			// Reads the current user's Start Page string and strips a leading file:\\ prefix, so a
			// stored "file:\\\Flash\prj" becomes "\Flash\prj". A missing key or a non-string value
			// throws and yields an empty string.
			string startApplication = "";

			RegistryKey registryKey =  null;
			try
			{
				registryKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\Main");
				startApplication = (string)registryKey.GetValue("Start Page", "");
				if(startApplication.StartsWith("file:\\\\", StringComparison.CurrentCultureIgnoreCase))
					startApplication = startApplication.Substring(7);

				registryKey.Close();
			}
			catch (Exception)
			{
				if(registryKey != null)
					registryKey.Close();
			}

			return startApplication;
		}

		/// <summary>
		/// Save JetViewRuntime start project
		/// </summary>
		/// <param name="StartProject">Start project path</param>
		/// <returns>true if saving was succesfull</returns>
		protected bool SaveJetViewRuntimeStartProject(string StartProject)
		{
			RegistryKey registryKey =  null;
			try
			{
				// The file:\\ prefix is added unless already present, so a later load strips it
				// back to the same path. A null StartProject throws and is caught.
				registryKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\Main", true);
				if(StartProject.StartsWith("file:\\\\", StringComparison.CurrentCultureIgnoreCase) == false)
					StartProject = "file:\\\\" + StartProject;

				registryKey.SetValue("Start Page", StartProject, RegistryValueKind.String);
				registryKey.Flush();
				registryKey.Close();
			}
			catch (Exception)
			{
				if(registryKey != null)
					registryKey.Close();
			}

			return false;
		}

		/// <summary>
		/// Each element is optional. Flags are integer text mapped through Utils.GetBoolValFromInt,
		/// and Int32.Parse throws on other text. Element names match ExportConfigToXML, including
		/// the lowercase "HasStartexternal".
		/// </summary>
		public override bool ImportConfigFromXML(XmlNode dataNode)
		{
			if (dataNode == null)
				return false;

			bool boolVal;
			XmlNode node;

			// check if startup is enabled
			node = dataNode.SelectSingleNode("HasStartup");
			if (node != null)
			{
				boolVal = Utils.GetBoolValFromInt(Int32.Parse(node.InnerText));
				if (m_hasStartApplication != boolVal)
				{
					m_hasStartApplication = boolVal;
					IsModified = true;
				}
			}

			// check for jetview state
			node = dataNode.SelectSingleNode("HasStartJetViewRT");
			if (node != null)
			{
				boolVal = Utils.GetBoolValFromInt(Int32.Parse(node.InnerText));
				if (m_hasStartJetViewRuntime != boolVal)
				{
					m_hasStartJetViewRuntime = boolVal;
					IsModified = true;
				}
			}

			// check for jver state
			node = dataNode.SelectSingleNode("HasStartJVER");
			if (node != null)
			{
				boolVal = Utils.GetBoolValFromInt(Int32.Parse(node.InnerText));
				if (m_hasStartJVER != boolVal)
				{
					m_hasStartJVER = boolVal;
					IsModified = true;
				}
			}

			// check for start project
			node = dataNode.SelectSingleNode("StartProject");
			if (node != null && m_startProject != node.InnerText)
			{
				m_startProject = node.InnerText;
				IsModified = true;
			}

			// check for external application state
			node = dataNode.SelectSingleNode("HasStartexternal");
			if (node != null)
			{
				boolVal = Utils.GetBoolValFromInt(Int32.Parse(node.InnerText));
				if (m_hasStartExternalApplication != boolVal)
				{
					m_hasStartExternalApplication = boolVal;
					IsModified = true;
				}
			}

			// check for external start project
			node = dataNode.SelectSingleNode("StartExternal");
			if (node != null && m_startApplication != node.InnerText)
			{
				m_startApplication = node.InnerText;
				IsModified = true;
			}
			
			return true;
		}

		/// <summary>
		/// Writes the three flags as 1 or 0 and the two paths as text, under the element names
		/// ImportConfigFromXML reads.
		/// </summary>
		public override bool ExportConfigToXML(XmlTextWriter writer)
		{
			if (writer == null)
				return false;

			writer.WriteElementString("HasStartup", m_hasStartApplication ? "1" : "0");
			writer.WriteElementString("HasStartJetViewRT", m_hasStartJetViewRuntime ? "1" : "0");
			writer.WriteElementString("HasStartJVER", m_hasStartJVER ? "1" : "0");
			writer.WriteElementString("StartProject", m_startProject);
			writer.WriteElementString("HasStartexternal", m_hasStartExternalApplication ? "1" : "0");
			writer.WriteElementString("StartExternal", m_startApplication);

			return true;
		}
	}
}

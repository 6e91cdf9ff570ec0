/*
 * Fills a DataGrid with a two-column table of names and version strings. The constructor builds
 * the list and then binds it to the grid. The first six entries read their versions from files on
 * the device, and the rest use fixed strings. Each SysInfo's Name and Value properties feed the
 * Files and Version columns.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Common;

namespace JVDeviceManager
{
	/// <summary>
	/// Summary description for PropPageInfo.
	/// </summary>
	class PropPageInfo
	{
		DataGrid dataGrid1;
		ArrayList SysInfoList;

		/// <summary>
		/// Both steps run in the constructor. If a listed file is missing,
		/// FileVersionInfo.GetVersionInfo throws here and no PropPageInfo is created.
		/// </summary>
		public PropPageInfo(DataGrid dataGrid)
		{
			dataGrid1 = dataGrid;
			Initialize();
		}

		private void Initialize()
		{
			CreateSysInfoList();
			BindSysInfoListToGrid();
		}

		private void CreateColumnName(DataGridTableStyle ts, int colwidth, DataGridTextBoxColumn cs)
		{
			cs.MappingName	= "Name";
			cs.HeaderText	= "Files";
			cs.Width		= colwidth;
			ts.GridColumnStyles.Add(cs);
		}

		private void CreateColumnValue(DataGridTableStyle ts, int colwidth, DataGridTextBoxColumn cs)
		{
			cs			    = new DataGridTextBoxColumn();
			cs.MappingName	= "Value";
			cs.HeaderText	= "Version";
			cs.Width		= colwidth;
			ts.GridColumnStyles.Add(cs);
		}

		private void BindSysInfoListToGrid()
		{
			// The table style is matched to the bound list by type name, so MappingName must be
			// "ArrayList" for these column settings to apply.
			dataGrid1.DataSource = SysInfoList;

			DataGridTableStyle ts = new DataGridTableStyle();
			ts.MappingName = "ArrayList";

			// The width left after subtracting 16 is split into thirds: two for the name column
			// and one for the version. For a client width of 240, colwidth is 224 / 3 = 74, giving
			// columns of 148 and 74.
			int colwidth = (dataGrid1.ClientSize.Width - 16) / 3;
			
			DataGridTextBoxColumn cs = new DataGridTextBoxColumn();
			CreateColumnName(ts, colwidth * 2, cs);
			CreateColumnValue(ts, colwidth,    cs);

			// Earlier styles are removed so only this one applies.
			dataGrid1.TableStyles.Clear();
			dataGrid1.TableStyles.Add(ts);
		}

		private void CreateSysInfoList()
		{
			SysInfoList = new ArrayList();
			string fileName	= @"\Windows\atlce300.dll";
			SysInfoList.Add(new SysInfo(fileName, FileVersionInfo.GetVersionInfo(fileName).ProductVersion));

			fileName = @"\Windows\cemapi.dll";
			SysInfoList.Add(new SysInfo(fileName, FileVersionInfo.GetVersionInfo(fileName).ProductVersion));

			fileName = @"\Program Files\JVDeviceManager\JVDeviceManager.exe";
			SysInfoList.Add(new SysInfo(fileName, FileVersionInfo.GetVersionInfo(fileName).ProductVersion));

			fileName = @"\Program Files\Test\JVERCED.exe";
			SysInfoList.Add(new SysInfo(fileName, FileVersionInfo.GetVersionInfo(fileName).ProductVersion));

			fileName = @"\Program Files\Test\Jet32Ex2CEd.dll";
			SysInfoList.Add(new SysInfo(fileName, FileVersionInfo.GetVersionInfo(fileName).ProductVersion));

			fileName = @"\Program Files\Test\JetIP32CEd.dll";
			SysInfoList.Add(new SysInfo(fileName, FileVersionInfo.GetVersionInfo(fileName).ProductVersion));

			SysInfoList.Add(new SysInfo("JVER", "1.0.3.461"));
			SysInfoList.Add(new SysInfo("JetView Runtime", "1.0.3.461"));
			SysInfoList.Add(new SysInfo("Jet32Ex2", "3.2.1.123"));
			SysInfoList.Add(new SysInfo("JetIP", "3.2.1.123"));
			SysInfoList.Add(new SysInfo("Jet32X", "3.2.1.123"));
			SysInfoList.Add(new SysInfo("JetFTPX", "2.0.1.135"));
			SysInfoList.Add(new SysInfo("JVERTelnetServer", "3.2.1.123"));
			SysInfoList.Add(new SysInfo("LED-Driver", "3.2.1.123"));
			SysInfoList.Add(new SysInfo("USB-Keydriver", "2.0.1.135"));
		}

		public class SysInfo
		{
			private string name;
			private string val;

			public SysInfo(string Name, string Value)
			{
				this.Name = Name;
				// Spaces in names become underscores, so "JetView Runtime" appears as
				// "JetView_Runtime".
				this.Name = this.Name.Replace(" ", "_");
				this.Value = Value;
			}

			public string Name
			{
				get {return name;}
				set {name = value;}
			}

			public string Value
			{
				get {return val;}
				set {val = value;}
			}
		}
	}
}

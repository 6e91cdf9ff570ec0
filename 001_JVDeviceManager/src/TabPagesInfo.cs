using System.Drawing;
using System.Windows.Forms;

namespace JVDeviceManager
{
	/// <summary>
	/// A read-only tab of the Info page: one row of a caption and a value for each figure.
	/// </summary>
	public class TabPagesInfoBase : TabPageBase
	{
		private const int ROW_HEIGHT = 20;
		private int m_rows;

		protected Label AddRow(string caption)
		{
			return AddRow(caption, new Label(), ROW_HEIGHT);
		}

		protected ListBox AddList(string caption)
		{
			return AddRow(caption, new ListBox(), 60);
		}

		/// <summary>
		/// Adds the caption and, beside it, the control that shows the value.
		/// </summary>
		private T AddRow<T>(string caption, T value, int height) where T : Control
		{
			Label lblCaption = new Label();
			lblCaption.Location = new Point(4, 4 + m_rows * ROW_HEIGHT);
			lblCaption.Size = new Size(110, ROW_HEIGHT);
			lblCaption.Text = caption;

			value.Location = new Point(116, 4 + m_rows * ROW_HEIGHT);
			value.Size = new Size(190, height);

			Controls.Add(lblCaption);
			Controls.Add(value);
			m_rows++;
			return value;
		}
	}

	/// <summary>
	/// The device's name, display, CPU and touch, from the device info config.
	/// </summary>
	public class TabPagesInfoHardware : TabPagesInfoBase
	{
		private Label lblName;
		private Label lblDisplayType;
		private Label lblDisplaySize;
		private Label lblCPU;
		private Label lblTouch;

		public TabPagesInfoHardware()
		{
			Text = "Hardware";
			lblName = AddRow("Name:");
			lblDisplayType = AddRow("Display type:");
			lblDisplaySize = AddRow("Display size:");
			lblCPU = AddRow("CPU:");
			lblTouch = AddRow("Touch:");
		}

		public override bool ReloadFromDialogData()
		{
			DialogDataInfo dialogData = (DialogDataInfo)m_dialogData;
			lblName.Text = dialogData.m_deviceName;
			lblDisplayType.Text = dialogData.m_displayType;
			lblDisplaySize.Text = dialogData.m_displaySize;
			lblCPU.Text = dialogData.m_cpuType;
			lblTouch.Text = dialogData.m_hasTouch ? "Resistive touch" : "None";
			return true;
		}
	}

	/// <summary>
	/// The image version and date, the OS and the files of the device info config.
	/// </summary>
	public class TabPagesInfoSoftware : TabPagesInfoBase
	{
		private Label lblImageVersion;
		private Label lblImageDate;
		private Label lblOS;
		private Label lblOSVersion;
		private ListBox lstFiles;

		public TabPagesInfoSoftware()
		{
			Text = "Software";
			lblImageVersion = AddRow("Image version:");
			lblImageDate = AddRow("Image date:");
			lblOS = AddRow("OS:");
			lblOSVersion = AddRow("OS version:");
			lstFiles = AddList("Files:");
		}

		public override bool ReloadFromDialogData()
		{
			DialogDataInfo dialogData = (DialogDataInfo)m_dialogData;
			lblImageVersion.Text = dialogData.m_imageVersion;
			lblImageDate.Text = dialogData.m_imageDate;
			lblOS.Text = dialogData.m_os;
			lblOSVersion.Text = dialogData.m_osVersion;
			lstFiles.Items.Clear();
			foreach (string file in dialogData.m_files)
			{
				lstFiles.Items.Add(file);
			}
			return true;
		}
	}

	/// <summary>
	/// The storage and RAM figures of the device, read each time the page is shown.
	/// </summary>
	public class TabPagesInfoMemory : TabPagesInfoBase
	{
		private Label lblStorageTotal;
		private Label lblStorageFree;
		private Label lblRAMTotal;
		private Label lblRAMFree;

		public TabPagesInfoMemory()
		{
			Text = "Memory";
			lblStorageTotal = AddRow("Storage total:");
			lblStorageFree = AddRow("Storage free:");
			lblRAMTotal = AddRow("RAM total:");
			lblRAMFree = AddRow("RAM free:");
		}

		public override bool ReloadFromDialogData()
		{
			Common.Memory memory = new Common.Memory();
			lblStorageTotal.Text = memory.DriveInfo.TotalSizeMB + " MB";
			lblStorageFree.Text = memory.DriveInfo.AvailableFreeSpaceMB + " MB";
			lblRAMTotal.Text = memory.MemoryInfo.TotalSizeMB + " MB";
			lblRAMFree.Text = memory.MemoryInfo.AvailableFreeSpaceMB + " MB";
			return true;
		}
	}
}

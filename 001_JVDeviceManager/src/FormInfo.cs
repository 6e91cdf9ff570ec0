/*
 * Info page with no controls of its own: it adds hardware, software and memory tab pages, in that
 * order, through AddTabPage and marks itself visible in the list.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Xml;

namespace JVDeviceManager
{
	public class FormInfo : FormTabBase
	{
		public FormInfo() :
			base()
		{
			InitializeComponent();
			InternalInitializeComponent();
		}

		private void InitializeComponent() 
		{
			this.SuspendLayout();
			// 
			// FormInfo
			// 
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.ClientSize = new Size(318, 215);
			this.Name = "FormInfo";
			this.Text = "Info";
			this.ResumeLayout(false);

		}
		private void InternalInitializeComponent() 
		{
			this.SuspendLayout();
			TabPagesInfoHardware hardware = new TabPagesInfoHardware();
			TabPagesInfoSoftware software = new TabPagesInfoSoftware();
			TabPagesInfoMemory memory = new TabPagesInfoMemory();

			AddTabPage(hardware);
			AddTabPage(software);
			AddTabPage(memory);

			this.ResumeLayout(false);

		}

		public override DialogData CreateDialogData()
		{
			return new DialogDataInfo();
		}
		public override bool SetVisibilityInApp(XmlDocument configDoc)
		{
			VisibleInList = true;

			return base.SetVisibilityInApp(configDoc);
		}
	}
}

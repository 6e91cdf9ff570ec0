using System.Windows.Forms;

namespace JVDeviceManager
{
	/// <summary>
	/// A page made of tabs; each tab works on the form's dialog data.
	/// </summary>
	public class FormTabBase : FormBase
	{
		private TabControl tabControl;

		public FormTabBase()
		{
			this.tabControl = new TabControl();
			this.tabControl.Dock = DockStyle.Fill;
			this.tabControl.Name = "tabControl";
			this.tabControl.TabIndex = 1;
			this.Controls.Add(this.tabControl);
			// the button row keeps the bottom, the tabs fill what is above it
			this.tabControl.BringToFront();
		}

		public void AddTabPage(TabPageBase page)
		{
			page.SetDialogData(dialogData);
			tabControl.TabPages.Add(page);
		}

		public override bool ReloadFromDialogData()
		{
			bool bResult = true;
			foreach (TabPageBase page in tabControl.TabPages)
			{
				if (!page.ReloadFromDialogData())
					bResult = false;
			}
			return bResult;
		}

		public override bool SaveToDialogData()
		{
			bool bResult = true;
			foreach (TabPageBase page in tabControl.TabPages)
			{
				if (!page.SaveToDialogData())
					bResult = false;
			}
			return bResult;
		}

		public override void RecalcControls()
		{
			foreach (TabPageBase page in tabControl.TabPages)
			{
				page.RecalcControls();
			}
		}
	}
}

using System;

namespace JVDeviceManager
{
	/// <summary>
	/// File dialog to choose a file to open.
	/// </summary>
	public class JVOpenFileDialog : JVOpenSaveFileDialog
	{
		public JVOpenFileDialog()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.Text = "Open File...";
		}
	}
}

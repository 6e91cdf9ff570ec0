/*
 * Save variant of the shared open/save dialog. Before accepting, it asks the user a yes/no
 * question if the chosen file already exists, then passes on to the base OK handler.
 */
using System;
using System.Text;

namespace JVDeviceManager
{
	/// <summary>
	/// Summary description for JVSaveFileDialog.
	/// </summary>
	public class JVSaveFileDialog : JVOpenSaveFileDialog
	{
		public JVSaveFileDialog()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.Text = "Save File...";
		}

		protected override void buttonOK_Click(object sender, EventArgs e)
		{
			if (System.IO.File.Exists(FileName))
			{
				StringBuilder msg = new StringBuilder("File ");
				msg.Append(FileName);
				msg.Append(" already exist! Do you wan't to override existing File?");
				// The dialog's own title is the message box caption, and the first button (Yes) is
				// the default.
				System.Windows.Forms.DialogResult ret = JVMessageBox.Show(msg.ToString(), Text, 
					System.Windows.Forms.MessageBoxButtons.YesNo, 
					System.Windows.Forms.MessageBoxIcon.Question, 
					System.Windows.Forms.MessageBoxDefaultButton.Button1);
				if (ret == System.Windows.Forms.DialogResult.Cancel)
					return;
			}
				base.buttonOK_Click(sender, e);
		}
	}
}

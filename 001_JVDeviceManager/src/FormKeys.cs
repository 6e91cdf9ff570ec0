/*
 * Keys page with one check box for the soft keyboard. It is loaded from DialogDataKeys.m_enableSIP
 * and written back to it, and IsModified is raised only when the value really changes.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace JVDeviceManager
{
	/// <summary>
	/// Keys page: the soft keyboard (SIP) on or off.
	/// </summary>
	public class FormKeys : FormBase
	{
		private JVCheckBox btnEnableSIP;

		public FormKeys() :
			base()
		{
			InitializeComponent();
			InternalInitializeComponent();
		}

		private void InitializeComponent()
		{
			this.btnEnableSIP = new JVCheckBox();
			this.SuspendLayout();
			// 
			// btnEnableSIP
			// 
			this.btnEnableSIP.Location = new Point(4, 8);
			this.btnEnableSIP.Name = "btnEnableSIP";
			this.btnEnableSIP.Size = new Size(300, 20);
			this.btnEnableSIP.TabIndex = 1;
			this.btnEnableSIP.Text = "Enable &soft keyboard (SIP)";
			// 
			// FormKeys
			// 
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.ClientSize = new Size(318, 215);
			this.Controls.Add(this.btnEnableSIP);
			this.Name = "FormKeys";
			this.Text = "Keys";
			this.ResumeLayout(false);
		}

		private void InternalInitializeComponent()
		{
		}

		public override DialogData CreateDialogData()
		{
			return new DialogDataKeys();
		}

		public override bool SetVisibilityInApp(XmlDocument configDoc)
		{
			VisibleInList = true;

			return base.SetVisibilityInApp(configDoc);
		}

		public override bool ReloadFromDialogData()
		{
			// The cast assumes the DialogDataKeys object created by CreateDialogData.
			btnEnableSIP.Checked = ((DialogDataKeys)dialogData).m_enableSIP;
			return true;
		}

		public override bool SaveToDialogData()
		{
			DialogDataKeys dlgData = (DialogDataKeys)dialogData;

			// Pressing OK without a change leaves IsModified as it was.
			if (dlgData.m_enableSIP != btnEnableSIP.Checked)
			{
				dlgData.m_enableSIP = btnEnableSIP.Checked;
				dlgData.IsModified = true;
			}
			return true;
		}
	}
}

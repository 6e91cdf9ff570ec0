/*
 * Options page for USB mouse support and a start hotkey. The hotkey is stored as a virtual-key
 * code, and the combo box holds F1 to F12 in order, so the item index is the code minus VK_F1. The
 * key box can be used only while the hotkey check box is ticked. RecalcControls keeps that on
 * every show and each time the check box changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace JVDeviceManager
{
	/// <summary>
	/// Options page: USB mouse support and the hotkey (F1 to F12) that starts the device manager.
	/// </summary>
	public class FormOptions : FormBase
	{
		/// <summary>
		/// Windows virtual-key code of F1; F2 to F12 follow consecutively.
		/// </summary>
		private const int VK_F1 = 0x70;

		private JVCheckBox btnUSBMouseSupport;
		private JVCheckBox btnStartKey;
		private JVComboBox cbStartKey;

		public FormOptions() :
			base()
		{
			InitializeComponent();
			InternalInitializeComponent();
		}

		private void InitializeComponent()
		{
			this.btnUSBMouseSupport = new JVCheckBox();
			this.btnStartKey = new JVCheckBox();
			this.cbStartKey = new JVComboBox();
			this.SuspendLayout();
			// 
			// btnUSBMouseSupport
			// 
			this.btnUSBMouseSupport.Location = new Point(4, 8);
			this.btnUSBMouseSupport.Name = "btnUSBMouseSupport";
			this.btnUSBMouseSupport.Size = new Size(300, 20);
			this.btnUSBMouseSupport.TabIndex = 1;
			this.btnUSBMouseSupport.Text = "&USB mouse support";
			// 
			// btnStartKey
			// 
			this.btnStartKey.Location = new Point(4, 40);
			this.btnStartKey.Name = "btnStartKey";
			this.btnStartKey.Size = new Size(200, 20);
			this.btnStartKey.TabIndex = 2;
			this.btnStartKey.Text = "Start with &hotkey";
			this.btnStartKey.CheckStateChanged += new EventHandler(this.btnStartKey_CheckStateChanged);
			// 
			// cbStartKey
			// 
			this.cbStartKey.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbStartKey.Location = new Point(210, 38);
			this.cbStartKey.Name = "cbStartKey";
			this.cbStartKey.Size = new Size(80, 24);
			this.cbStartKey.TabIndex = 3;
			// 
			// FormOptions
			// 
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.ClientSize = new Size(318, 215);
			this.Controls.Add(this.cbStartKey);
			this.Controls.Add(this.btnStartKey);
			this.Controls.Add(this.btnUSBMouseSupport);
			this.Name = "FormOptions";
			this.Text = "Options";
			this.ResumeLayout(false);
		}

		private void InternalInitializeComponent()
		{
			for (int key = 1; key <= 12; key++)
			{
				cbStartKey.Items.Add("F" + key);
			}
		}

		public override DialogData CreateDialogData()
		{
			return new DialogDataOptions();
		}

		public override bool SetVisibilityInApp(XmlDocument configDoc)
		{
			VisibleInList = true;

			return base.SetVisibilityInApp(configDoc);
		}

		/// <summary>
		/// A start key other than F1 to F12 (-1 for none) shows no key.
		/// </summary>
		public override bool ReloadFromDialogData()
		{
			DialogDataOptions dlgData = (DialogDataOptions)dialogData;

			btnUSBMouseSupport.Checked = dlgData.m_hasUSBMouseSupport;
			btnStartKey.Checked = dlgData.m_HasStartKey;
			// For example m_StartKey 0x72 gives index 2, which selects "F3"; a code below F1 or
			// above F12 selects nothing.
			int index = dlgData.m_StartKey - VK_F1;
			cbStartKey.SelectedIndex = (index >= 0 && index < cbStartKey.Items.Count) ? index : -1;
			return true;
		}

		public override bool SaveToDialogData()
		{
			DialogDataOptions dlgData = (DialogDataOptions)dialogData;

			if (dlgData.m_hasUSBMouseSupport != btnUSBMouseSupport.Checked)
			{
				dlgData.m_hasUSBMouseSupport = btnUSBMouseSupport.Checked;
				dlgData.IsModified = true;
			}
			if (dlgData.m_HasStartKey != btnStartKey.Checked)
			{
				dlgData.m_HasStartKey = btnStartKey.Checked;
				dlgData.IsModified = true;
			}
			// With no key selected, the stored code is kept unchanged; otherwise index 4 stores
			// 0x74 (F5).
			if (cbStartKey.SelectedIndex >= 0 && dlgData.m_StartKey != VK_F1 + cbStartKey.SelectedIndex)
			{
				dlgData.m_StartKey = VK_F1 + cbStartKey.SelectedIndex;
				dlgData.IsModified = true;
			}
			return true;
		}

		/// <summary>
		/// The key can be chosen only while the hotkey is checked.
		/// </summary>
		public override void RecalcControls()
		{
			cbStartKey.Enabled = btnStartKey.Checked;
		}

		/// <summary>
		/// Fires as the user toggles the box, so the key list enables or disables at once.
		/// </summary>
		private void btnStartKey_CheckStateChanged(object sender, EventArgs e)
		{
			RecalcControls();
		}
	}
}

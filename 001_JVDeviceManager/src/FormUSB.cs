/*
 * USB-Keyboard page with two tabs, LEDs and Keys, that share one DialogDataUSB. It is listed when
 * the USB_KEYBOARD feature is enabled. TabPageUSBKeys edits the start register and the register
 * count. Like the other pages, it raises IsModified only for a value that changed.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace JVDeviceManager
{
	/// <summary>
	/// USB-Keyboard page: the LEDs and the key registers of the USB keyboard.
	/// </summary>
	public class FormUSB : FormTabBase
	{
		public FormUSB() :
			base()
		{
			InitializeComponent();
			InternalInitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// FormUSB
			// 
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.ClientSize = new Size(318, 215);
			this.Name = "FormUSB";
			this.Text = "USB-Keyboard";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Both tabs receive the same dialog data object, in the order they appear.
		/// </summary>
		private void InternalInitializeComponent()
		{
			this.SuspendLayout();
			AddTabPage(new TabPageUSBLEDs());
			AddTabPage(new TabPageUSBKeys());
			this.ResumeLayout(false);
		}

		public override DialogData CreateDialogData()
		{
			return new DialogDataUSB();
		}

		public override bool SetVisibilityInApp(XmlDocument configDoc)
		{
			// Uses feature index 8 in the device info config.
			VisibleInList = IsFeatureEnabled(configDoc, JVDeviceFeature.USB_KEYBOARD);

			return base.SetVisibilityInApp(configDoc);
		}
	}

	/// <summary>
	/// The key registers of the USB keyboard.
	/// </summary>
	public class TabPageUSBKeys : TabPageBase
	{
		private Label lblKeyStartRegister;
		private Label lblKeyCount;
		private JVNumericUpDown edKeyStartRegister;
		private JVNumericUpDown edKeyCount;

		public TabPageUSBKeys()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblKeyStartRegister = new Label();
			this.lblKeyCount = new Label();
			this.edKeyStartRegister = new JVNumericUpDown();
			this.edKeyCount = new JVNumericUpDown();
			this.SuspendLayout();
			// 
			// lblKeyStartRegister
			// 
			this.lblKeyStartRegister.Location = new Point(4, 8);
			this.lblKeyStartRegister.Name = "lblKeyStartRegister";
			this.lblKeyStartRegister.Size = new Size(120, 20);
			this.lblKeyStartRegister.Text = "&Start register";
			// 
			// edKeyStartRegister
			// 
			this.edKeyStartRegister.Location = new Point(130, 4);
			this.edKeyStartRegister.Maximum = 65535;
			this.edKeyStartRegister.Name = "edKeyStartRegister";
			this.edKeyStartRegister.Size = new Size(72, 24);
			this.edKeyStartRegister.TabIndex = 1;
			// 
			// lblKeyCount
			// 
			this.lblKeyCount.Location = new Point(4, 38);
			this.lblKeyCount.Name = "lblKeyCount";
			this.lblKeyCount.Size = new Size(120, 20);
			this.lblKeyCount.Text = "&Count";
			// 
			// edKeyCount
			// 
			this.edKeyCount.Location = new Point(130, 34);
			this.edKeyCount.Maximum = 255;
			this.edKeyCount.Name = "edKeyCount";
			this.edKeyCount.Size = new Size(72, 24);
			this.edKeyCount.TabIndex = 2;
			// 
			// TabPageUSBKeys
			// 
			this.Controls.Add(this.edKeyCount);
			this.Controls.Add(this.lblKeyCount);
			this.Controls.Add(this.edKeyStartRegister);
			this.Controls.Add(this.lblKeyStartRegister);
			this.Name = "TabPageUSBKeys";
			this.Text = "Keys";
			this.ResumeLayout(false);
		}

		public override bool ReloadFromDialogData()
		{
			// m_dialogData is set by AddTabPage; the cast assumes it is the form's DialogDataUSB.
			DialogDataUSB dialogData = (DialogDataUSB)m_dialogData;
			// The editors accept 0 to 65535 for the start register and 0 to 255 for the count;
			// stored values outside those ranges make setting Value throw.
			edKeyStartRegister.Value = dialogData.m_keyStartRegister;
			edKeyCount.Value = dialogData.m_keyCountRegister;
			return true;
		}

		public override bool SaveToDialogData()
		{
			DialogDataUSB dialogData = (DialogDataUSB)m_dialogData;

			if (dialogData.m_keyStartRegister != edKeyStartRegister.Value)
			{
				dialogData.m_keyStartRegister = (int)edKeyStartRegister.Value;
				dialogData.IsModified = true;
			}
			if (dialogData.m_keyCountRegister != edKeyCount.Value)
			{
				dialogData.m_keyCountRegister = (int)edKeyCount.Value;
				dialogData.IsModified = true;
			}
			return true;
		}
	}
}

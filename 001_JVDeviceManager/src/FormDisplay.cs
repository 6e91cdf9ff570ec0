/*
 * Shows and edits display settings: brightness and contrast sliders, a screen-saver timeout, and
 * portrait-mode and explorer-on-startup checkboxes. Each slider move is sent to JVSystem.dll at
 * once and shown as a percentage in the label above that slider. ReloadFromDialogData fills the
 * controls from the DialogDataDisplay object, SaveToDialogData copies them back and flags changes,
 * and OnCancel restores the initial brightness and contrast held in that data. RecalcControls ties
 * the minutes box to the screen-saver checkbox.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Xml;

namespace JVDeviceManager
{
	public class FormDisplay : FormBase
	{
		/// <summary>
		/// Native display entry points; callers here ignore the integer results, and a missing DLL
		/// or entry point shows up as an exception on the first call, which the callers catch.
		/// </summary>
		[DllImport("JVSystem.dll")]
		private static extern int SetBrightness(int brightness);

		[DllImport("JVSystem.dll")]
		private static extern int SetContrast(int contrast);
		
		[DllImport("JVSystem.dll")]
		private static extern int GetBrightness();
		
		[DllImport("JVSystem.dll")]
		private static extern int GetContrast();
		
		private 
			JVTrackBar tbBrightness;
		private Label lblBrightness0Percent;
		private Label lblBrightness100Percent;
		private JVCheckBox btnEnableScreenSaver;
		private JVNumericUpDown edScreenSaverMinutes;
		private Label lblMinutes;
		private Label lblContrast100Percent;
		private Label lblContrast0Percent;
		private JVTrackBar tbContrast;
		private Label lblContrast;
		private JVCheckBox btnEnablePortraitMode;
		private JVCheckBox btnShowExplorerOnStartup;
		private Label lblBrightness;
	
		public FormDisplay() :
			base()
		{
			InitializeComponent();
			InternalInitializeComponent();
                        // On JV10xx devices contrast is locked and the screen-saver row is hidden,
                        // while the portrait and explorer checkboxes, hidden and disabled by
                        // InitializeComponent, are turned on; the explorer checkbox sits at the
                        // same spot (4, 141) as the screen-saver checkbox, so it takes that row's
                        // place.
                        if (Globals.IsJV10xxPlatform())
                        {
                                tbContrast.Enabled = false;
                                btnEnableScreenSaver.Visible = false;
                                edScreenSaverMinutes.Visible = false;
                                lblMinutes.Visible = false;
                                btnEnablePortraitMode.Visible = true;
                                btnEnablePortraitMode.Enabled = true;
				btnShowExplorerOnStartup.Visible = true;
                                btnShowExplorerOnStartup.Enabled = true;
                        }        
		}
		private void InitializeComponent() 
		{
			this.lblBrightness = new Label();
			this.tbBrightness = new JVTrackBar();
			this.lblBrightness0Percent = new Label();
			this.lblBrightness100Percent = new Label();
			this.btnEnableScreenSaver = new JVCheckBox();
			this.edScreenSaverMinutes = new JVNumericUpDown();
			this.lblMinutes = new Label();
			this.lblContrast100Percent = new Label();
			this.lblContrast0Percent = new Label();
			this.tbContrast = new JVTrackBar();
			this.lblContrast = new Label();
			this.btnEnablePortraitMode = new JVCheckBox();
			this.btnShowExplorerOnStartup = new JVCheckBox();
			this.SuspendLayout();
			// 
			// lblBrightness
			// 
			this.lblBrightness.Location = new Point(4, 4);
			this.lblBrightness.Name = "lblBrightness";
			this.lblBrightness.Size = new Size(155, 20);
			this.lblBrightness.Text = "&Brightness";
			// 
			// tbBrightness
			// 
			this.tbBrightness.LargeChange = 10;
			this.tbBrightness.Location = new Point(35, 22);
			this.tbBrightness.Maximum = 100;
			this.tbBrightness.Name = "tbBrightness";
			this.tbBrightness.Size = new Size(233, 31);
			this.tbBrightness.TabIndex = 2;
			this.tbBrightness.TickStyle = TickStyle.None;
			this.tbBrightness.Value = 50;
			this.tbBrightness.ValueChanged += new EventHandler(tbBrightness_ValueChanged);
			// 
			// lblBrightness0Percent
			// 
			this.lblBrightness0Percent.BackColor = Color.Silver;
			this.lblBrightness0Percent.Location = new Point(3, 33);
			this.lblBrightness0Percent.Name = "lblBrightness0Percent";
			this.lblBrightness0Percent.Size = new Size(28, 20);
			this.lblBrightness0Percent.Text = "0%";
			// 
			// lblBrightness100Percent
			// 
			this.lblBrightness100Percent.BackColor = Color.Silver;
			this.lblBrightness100Percent.Location = new Point(274, 33);
			this.lblBrightness100Percent.Name = "lblBrightness100Percent";
			this.lblBrightness100Percent.Size = new Size(41, 20);
			this.lblBrightness100Percent.Text = "100%";
			// 
			// btnEnableScreenSaver
			// 
			this.btnEnableScreenSaver.Location = new Point(4, 141);
			this.btnEnableScreenSaver.Name = "btnEnableScreenSaver";
			this.btnEnableScreenSaver.Size = new Size(187, 20);
			this.btnEnableScreenSaver.TabIndex = 4;
			this.btnEnableScreenSaver.Text = "&Enable Screen-Saver after";
			this.btnEnableScreenSaver.CheckStateChanged += new EventHandler(this.btnEnableScreenSaver_CheckStateChanged);
			// 
			// edScreenSaverMinutes
			// 
			this.edScreenSaverMinutes.Location = new Point(184, 137);
			this.edScreenSaverMinutes.Minimum = new decimal(new int[] {
			1, 
			0, 
			0, 
			0});
			this.edScreenSaverMinutes.Name = "edScreenSaverMinutes";
			this.edScreenSaverMinutes.Size = new Size(57, 24);
			this.edScreenSaverMinutes.TabIndex = 5;
			// 
			// lblMinutes
			// 
			this.lblMinutes.Location = new Point(247, 141);
			this.lblMinutes.Name = "lblMinutes";
			this.lblMinutes.Size = new Size(68, 20);
			this.lblMinutes.Text = "&minutes";
			// 
			// lblContrast100Percent
			// 
			this.lblContrast100Percent.Location = new Point(274, 104);
			this.lblContrast100Percent.Name = "lblContrast100Percent";
			this.lblContrast100Percent.Size = new Size(41, 20);
			this.lblContrast100Percent.Text = "100%";
			// 
			// lblContrast0Percent
			// 
			this.lblContrast0Percent.Location = new Point(4, 104);
			this.lblContrast0Percent.Name = "lblContrast0Percent";
			this.lblContrast0Percent.Size = new Size(28, 20);
			this.lblContrast0Percent.Text = "0%";
			// 
			// tbContrast
			// 
			this.tbContrast.LargeChange = 10;
			this.tbContrast.Location = new Point(35, 93);
			this.tbContrast.Maximum = 100;
			this.tbContrast.Name = "tbContrast";
			this.tbContrast.Size = new Size(233, 31);
			this.tbContrast.TabIndex = 3;
			this.tbContrast.TickStyle = TickStyle.None;
			this.tbContrast.Value = 50;
			this.tbContrast.ValueChanged += new EventHandler(this.tbContrast_ValueChanged);
			// 
			// lblContrast
			// 
			this.lblContrast.Location = new Point(4, 70);
			this.lblContrast.Name = "lblContrast";
			this.lblContrast.Size = new Size(155, 20);
			this.lblContrast.Text = "C&ontrast";
			// 
			// btnEnablePortraitMode
			// 
			this.btnEnablePortraitMode.Enabled = false;
			this.btnEnablePortraitMode.Location = new Point(4, 166);
			this.btnEnablePortraitMode.Name = "btnEnablePortraitMode";
			this.btnEnablePortraitMode.Size = new Size(187, 20);
			this.btnEnablePortraitMode.TabIndex = 9;
			this.btnEnablePortraitMode.Text = "Enable &Portrait Mode";
			this.btnEnablePortraitMode.Visible = false;
			// 
			// btnShowExplorerOnStartup
			// 
			this.btnShowExplorerOnStartup.Enabled = false;
			this.btnShowExplorerOnStartup.Location = new Point(4, 141);
			this.btnShowExplorerOnStartup.Name = "btnShowExplorerOnStartup";
			this.btnShowExplorerOnStartup.Size = new Size(187, 20);
			this.btnShowExplorerOnStartup.TabIndex = 17;
			this.btnShowExplorerOnStartup.Text = "Show &Explorer on startup";
			this.btnShowExplorerOnStartup.Visible = false;
			// 
			// FormDisplay
			//  
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.ClientSize = new Size(318, 215);
			this.Controls.Add(this.btnShowExplorerOnStartup);
			this.Controls.Add(this.btnEnablePortraitMode);
			this.Controls.Add(this.lblContrast100Percent);
			this.Controls.Add(this.lblContrast0Percent);
			this.Controls.Add(this.tbContrast);
			this.Controls.Add(this.lblContrast);
			this.Controls.Add(this.lblMinutes);
			this.Controls.Add(this.edScreenSaverMinutes);
			this.Controls.Add(this.btnEnableScreenSaver);
			this.Controls.Add(this.lblBrightness100Percent);
			this.Controls.Add(this.lblBrightness0Percent);
			this.Controls.Add(this.tbBrightness);
			this.Controls.Add(this.lblBrightness);
			this.Name = "FormDisplay";
			this.Text = "Display";
			this.ResumeLayout(false);
		}
		private void InternalInitializeComponent() 
		{
		}
		public override bool SetVisibilityInApp(XmlDocument configDoc)
		{
			VisibleInList = true;

			return base.SetVisibilityInApp(configDoc);
		}

		/// <summary>
		/// Runs on every slider change, so brightness reaches the hardware live, before any save;
		/// any exception skips the label update and shows the warning.
		/// </summary>
		private void tbBrightness_ValueChanged(object sender, EventArgs e)
		{

			try
			{
				SetBrightness(tbBrightness.Value);
				lblBrightness.Text = "&Brightness: " + tbBrightness.Value.ToString() + "%";
			}
			catch (Exception)
			{
				JVMessageBox.Show("Couldn't find SetBrightness() in JVSystem.dll", "Display", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

		}

		private void tbContrast_ValueChanged(object sender, EventArgs e)
		{
			try
			{
				SetContrast(tbContrast.Value);
				lblContrast.Text = "C&ontrast: " + tbContrast.Value.ToString() + "%";
			}
			catch (Exception)
			{
				JVMessageBox.Show("Couldn't find SetContrast() in JVSystem.dll", "Display", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

		}

		public override DialogData CreateDialogData()
		{
			return new DialogDataDisplay();
		}


		/// <summary>
		/// Slider moves have already reached the hardware, so cancel writes back the initial values
		/// from the dialog data, not the slider positions.
		/// </summary>
		public override void OnCancel()
		{

			DialogDataDisplay dlgData = (DialogDataDisplay)dialogData;
			try
			{
				SetBrightness(dlgData.m_initialBrightness);
				SetContrast(dlgData.m_initialContrast);
			}
			catch (Exception)
			{
				JVMessageBox.Show("Couldn't find SetContrast()/SetBrightness in JVSystem.dll", "Display", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		public override bool ReloadFromDialogData()
		{

			DialogDataDisplay dlgData = (DialogDataDisplay)dialogData;

			// If assigning the stored value throws, for instance for a value outside 0..100, the
			// slider falls back to its Minimum.
			try
			{
				tbBrightness.Value = dlgData.m_brightness;
			}
			catch (Exception)
			{
				tbBrightness.Value = tbBrightness.Minimum;
			}

			try
			{
				tbContrast.Value = dlgData.m_contrast;
			}
			catch (Exception)
			{
				tbContrast.Value = tbContrast.Minimum;
			}

			// Stored minutes of 0 or below are shown as 1, the box's Minimum.
			if (dlgData.m_screenSaverMinutes < 1)
			{
				edScreenSaverMinutes.Value = 1;
			}
			else
			{
				edScreenSaverMinutes.Value = dlgData.m_screenSaverMinutes;
			}

			btnEnableScreenSaver.Checked = dlgData.m_enableScreenSaver;
			btnEnablePortraitMode.Checked = dlgData.m_enablePortraitMode;
			btnShowExplorerOnStartup.Checked = dlgData.m_showExplorerOnStart;
			return true;
		}

		public override bool SaveToDialogData()
		{

			DialogDataDisplay dlgData = (DialogDataDisplay)dialogData;

			// Each field is copied only when it differs from its control, and only then is
			// IsModified set, so an untouched page leaves the data unmodified.
			if (dlgData.m_brightness != tbBrightness.Value)
			{
				dlgData.m_brightness = tbBrightness.Value;
				dlgData.IsModified = true;
			}

			if (dlgData.m_contrast != tbContrast.Value)
			{
				dlgData.m_contrast = tbContrast.Value;
				dlgData.IsModified = true;
			}

			if (dlgData.m_screenSaverMinutes != edScreenSaverMinutes.Value)
			{
				// Minutes are stored as at least 1, cast from decimal to int.
				if (edScreenSaverMinutes.Value < 1)
				{
					dlgData.m_screenSaverMinutes = 1;
				}
				else
				{
					dlgData.m_screenSaverMinutes = (int)edScreenSaverMinutes.Value;
				}
				dlgData.IsModified = true;
			}

			if (dlgData.m_enableScreenSaver != btnEnableScreenSaver.Checked)
			{
				dlgData.m_enableScreenSaver = btnEnableScreenSaver.Checked;
				dlgData.IsModified = true;
			}
			if (dlgData.m_enablePortraitMode != btnEnablePortraitMode.Checked)
			{
				dlgData.m_enablePortraitMode = btnEnablePortraitMode.Checked;
				dlgData.IsModified = true;
			}
			if (dlgData.m_showExplorerOnStart != btnShowExplorerOnStartup.Checked)
			{
				dlgData.m_showExplorerOnStart = btnShowExplorerOnStartup.Checked;
				dlgData.IsModified = true;
			}

			return true;
		}

		public override void RecalcControls()
		{

			// Only the Checked state enables the minutes box; Unchecked and Indeterminate both
			// disable it.
			if (btnEnableScreenSaver.CheckState == CheckState.Checked)
			{
				edScreenSaverMinutes.Enabled = true;
			}
			else
			{
				edScreenSaverMinutes.Enabled = false;
			}
		}

		private void btnEnableScreenSaver_CheckStateChanged(object sender, EventArgs e)
		{
			RecalcControls();
		}
	}	
}

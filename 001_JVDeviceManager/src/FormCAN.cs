/*
 * CAN page with only a fixed label; the CAN feature flag in the device config decides whether the
 * page is listed.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace JVDeviceManager
{
	/// <summary>
	/// The CAN page: the device's CAN interface has no settings.
	/// </summary>
	public class FormCAN : FormBase
	{
		private Label lblCAN;

		public FormCAN() :
			base()
		{
			InitializeComponent();
			InternalInitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblCAN = new Label();
			this.SuspendLayout();
			// 
			// lblCAN
			// 
			this.lblCAN.Location = new Point(4, 4);
			this.lblCAN.Name = "lblCAN";
			this.lblCAN.Size = new Size(310, 40);
			this.lblCAN.Text = "The CAN interface has no settings.";
			// 
			// FormCAN
			// 
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.ClientSize = new Size(318, 215);
			this.Controls.Add(this.lblCAN);
			this.Name = "FormCAN";
			this.Text = "CAN";
			this.ResumeLayout(false);
		}

		private void InternalInitializeComponent()
		{
		}

		public override DialogData CreateDialogData()
		{
			// Gives the page DialogDataCAN, which its load, save, import and export calls then
			// use.
			return new DialogDataCAN();
		}

		public override bool SetVisibilityInApp(XmlDocument configDoc)
		{
			// Listed only when feature index 7 is enabled in the config.
			VisibleInList = IsFeatureEnabled(configDoc, JVDeviceFeature.CAN);

			return base.SetVisibilityInApp(configDoc);
		}
	}
}

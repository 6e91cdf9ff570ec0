/*
 * LEDs page made of one tab, TabPageLEDs, which works on the DialogDataLEDs this form creates. It
 * is listed when the LED_COUNT feature is enabled.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace JVDeviceManager
{
	/// <summary>
	/// LEDs page: the LED registers and the LED-to-source mapping of the LED driver.
	/// </summary>
	public class FormLEDs : FormTabBase
	{
		public FormLEDs() :
			base()
		{
			InitializeComponent();
			InternalInitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// FormLEDs
			// 
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.ClientSize = new Size(318, 215);
			this.Name = "FormLEDs";
			this.Text = "LEDs";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// AddTabPage hands the form's dialog data to the tab, so it must follow the base
		/// constructor.
		/// </summary>
		private void InternalInitializeComponent()
		{
			this.SuspendLayout();
			AddTabPage(new TabPageLEDs());
			this.ResumeLayout(false);
		}

		public override DialogData CreateDialogData()
		{
			return new DialogDataLEDs();
		}

		public override bool SetVisibilityInApp(XmlDocument configDoc)
		{
			// Uses feature index 12 in the device info config.
			VisibleInList = IsFeatureEnabled(configDoc, JVDeviceFeature.LED_COUNT);

			return base.SetVisibilityInApp(configDoc);
		}
	}
}

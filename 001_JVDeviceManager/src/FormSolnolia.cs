using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace JVDeviceManager
{
	/// <summary>
	/// Solnolia page: registers the software, hardware settings, shortcuts and hotkey. It is not
	/// listed until Ctrl+Shift+J is pressed in the list.
	/// </summary>
	public class FormSolnolia : FormTabBase
	{
		public FormSolnolia() :
			base()
		{
			InitializeComponent();
			InternalInitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// FormSolnolia
			// 
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.ClientSize = new Size(318, 215);
			this.Name = "FormSolnolia";
			this.Text = "Solnolia";
			this.ResumeLayout(false);
		}

		private void InternalInitializeComponent()
		{
			this.SuspendLayout();
			AddTabPage(new TabPageSolnoliaRegister());
			this.ResumeLayout(false);
		}

		public override DialogData CreateDialogData()
		{
			return new DialogDataSolnolia();
		}

		public override bool SetVisibilityInApp(XmlDocument configDoc)
		{
			VisibleInList = false;

			return base.SetVisibilityInApp(configDoc);
		}
	}
}

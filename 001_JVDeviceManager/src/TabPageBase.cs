using System.Windows.Forms;

namespace JVDeviceManager
{
	/// <summary>
	/// One tab of a FormTabBase, working on the form's dialog data.
	/// </summary>
	public class TabPageBase : TabPage
	{
		protected DialogData m_dialogData;

		public void SetDialogData(DialogData dialogData)
		{
			m_dialogData = dialogData;
		}

		public virtual bool ReloadFromDialogData()
		{
			return true;
		}

		public virtual bool SaveToDialogData()
		{
			return true;
		}

		public virtual void RecalcControls()
		{
		}
	}
}

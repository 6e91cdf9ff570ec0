namespace JVDeviceManager
{
	/// <summary>
	/// MainForm dialog data
	/// </summary>
	public class DialogDataMainForm : DialogData
	{

		public override void InitializeProperties()
		{
		}
	}
}

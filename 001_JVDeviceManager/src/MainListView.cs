using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace JVDeviceManager
{
	/// <summary>
	/// Summary description for MainListView.
	/// </summary>
	class MainListView : JVListView
	{
		public delegate void SelectNewItemEventHandler(object sender, SelectNewItemEventArgs e);
		public event SelectNewItemEventHandler SelectNewItem;

		//-----------------------------------------------------------------------------
		
		/// <summary>
		/// Retrieves an Icon from the embedded Resource
		/// </summary>
		/// <param name="IconName">is the name of the icon without extension</param>
		/// <returns>The loaded Icon or the default-Icon</returns>
		private Icon GetIcon(string IconName)
		{
			// Example: assembly "JVDeviceManager" with icon "TCPIP" gives
			// "JVDeviceManager.Icons.TCPIP.ico". If the resource is missing, the Icon constructor
			// throws and the default icon is loaded instead. If the default is missing too, that
			// exception is passed on.
			string Resource = Assembly.GetExecutingAssembly().GetName().Name + ".Icons." + IconName + ".ico";
			try
			{
				return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(Resource));
			}
			catch (Exception)
			{
				Resource = Assembly.GetExecutingAssembly().GetName().Name + ".Icons.Default.ico";
				return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(Resource));
			}
		}

		//-----------------------------------------------------------------------------

		public MainListView()
		{
			this.Activation = ItemActivation.TwoClick;
			ImageList largeImages = new ImageList();
			largeImages.Images.Clear();
			largeImages.ImageSize = new Size(32, 32);
			try
			{
				// Index 0 is the default icon, and each form icon follows in collection order.
				// MainListViewItem uses 0 as its fallback and form.Index otherwise, so this order
				// must match those indices.
				largeImages.Images.Add(GetIcon("Default"));
				foreach(FormCollection.FormDescription form in MainForm.m_formCollection.Forms)
				{
					largeImages.Images.Add(GetIcon(form.IconName));
				}
			}
			catch (Exception error)
			{
				JVMessageBox.Show(error.Message);
			}
			this.LargeImageList	= largeImages;
		}

		//-----------------------------------------------------------------------------

		protected override bool processRotaryEncoder(object sender,
			ProcessRotaryEncoderEventArgs e)
		{
			switch (e.Action)
			{
				// An OK from the knob is sent as an Enter key press and release, so the list
				// activates the item as it would for the keyboard. This is skipped when the
				// list had lost the focus. Either way OK counts as handled.
				case RotaryEncoderManager.action.OK :
					if (e.OldState != RotaryEncoderManager.state.NotFocused)
					{
						RotaryEncoderManager.keybd_event((byte)VK.RETURN, 0x00, KEYEVENTF_SILENT, 0);
						RotaryEncoderManager.keybd_event((byte)VK.RETURN, 0, (KEYEVENTF_KEYUP | KEYEVENTF_SILENT), 0);
					}
					return true;
				default :
					return base.processRotaryEncoder (sender, e);
			}
		}

		//-----------------------------------------------------------------------------

		protected override void OnItemActivate(System.EventArgs e)
		{
			base.OnItemActivate(e);
			// Raises SelectNewItem once for each selected MainListViewItem, passing the item text.
			foreach(int i in SelectedIndices)
			{
				if (Items[i] is MainListViewItem)
				{
					if (SelectNewItem != null) 
					{
						SelectNewItemEventArgs args = new SelectNewItemEventArgs(Items[i].Text);
						SelectNewItem(this, args);
					}
				}
			}
		}
	}
}

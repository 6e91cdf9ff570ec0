using System;

namespace JVDeviceManager
{
	/// <summary>
	/// Event data for the selection of an item of MainListView
	/// </summary>
	public class SelectNewItemEventArgs : EventArgs
	{
		private string _newItem;

		/// <summary>
		/// Holds the text of the activated item.
		/// </summary>
		public SelectNewItemEventArgs(string newItem)
		{
			_newItem = newItem;
		}

		public string NewItem
		{
			get { return _newItem;	}
		}
	}
}

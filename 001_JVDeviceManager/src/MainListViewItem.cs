/*
 * A list entry for one form that records whether it should be shown and picks its icon by matching
 * its text against the form names.
 */
using System;
using System.Windows.Forms;

namespace JVDeviceManager
{
	/// <summary>
	/// Summary description for MainListViewItem.
	/// </summary>
	class MainListViewItem : ListViewItem
	{
		private bool showItem;

		public MainListViewItem(string ItemName, bool showItem) : base(ItemName)
		{
			this.showItem = showItem;
			// Index 0 is kept when no form name matches, and the first match ends the search.
			this.ImageIndex = 0;
			foreach(FormCollection.FormDescription form in MainForm.m_formCollection.Forms)
			{
				if (form.Name.CompareTo(ItemName) == 0)
				{
					this.ImageIndex	= form.Index;
					break;
				}
			}
		}

		public bool ShowItem
		{
			get {return this.showItem;}
		}
	}
}

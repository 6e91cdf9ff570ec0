/*
 * Builds the ordered item list for the main list from every form in MainForm.m_forms. It keeps
 * only the items whose forms are visible in the list. The first kept item is marked selected and
 * focused, so it is active when the list opens.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace JVDeviceManager
{
	/// <summary>
	/// Summary description for MainListViewItems.
	/// </summary>
	class MainListViewItems
	{
		LinkedList<ListViewItem> mainListViewItems;
		bool					 m_FirstItemInitialized;

		public MainListViewItems()
		{
			m_FirstItemInitialized = false;
			mainListViewItems = new LinkedList<ListViewItem>();
			// All items are built first, then filtered in form order into the kept list.
			LinkedList<ListViewItem> allListViewItems = new LinkedList<ListViewItem>();
							
			foreach(FormBase form in MainForm.m_forms)
			{
				allListViewItems.AddLast (
					new MainListViewItem (
						form.Text,
						form.VisibleInList
					)
				);
			}

			foreach(ListViewItem item in allListViewItems)
			{
				if (item is MainListViewItem)
				{
					if (((MainListViewItem)item).ShowItem == true)
					{
						if (m_FirstItemInitialized == false)
						{
							item.Selected = true;
							item.Focused  = true;
							m_FirstItemInitialized = true;
						}
						mainListViewItems.AddLast (item);
					}
				}
				else
				{ // unpossible!
					throw new Exception ("Type should be MainListViewItem");
				}
			}
		}

		public LinkedList<ListViewItem> MainListViewItemList
		{
			// The same list instance is returned each time, so a caller that changes it changes
			// the stored list.
			get {return mainListViewItems;}
		}
	}
}

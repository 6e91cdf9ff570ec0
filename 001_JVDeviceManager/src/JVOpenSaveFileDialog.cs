/*
 * File dialog drawn inside the page area, listing first the current folder's subfolders and then
 * its files that match the selected filter. In the list, a non-null Tag marks a folder and holds
 * its full path, while files have no Tag. Selecting a file copies its name into the name box.
 * Activating a folder navigates into it, and activating a file ends the dialog as OK. The current
 * folder lives in m_currentDirectory, and FileName joins it with the name box. The list is
 * refilled on each show, on each filter change while visible, and on each navigation.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using JVDeviceManager.FileOpenSave;

namespace JVDeviceManager
{
	/// <summary>
	/// Page-sized file dialog: the folders and then the files of the current folder that match the
	/// chosen filter, a file name box and a filter box. Activating a folder opens it, the first
	/// item goes up, activating a file or OK ends the dialog with the full path in FileName.
	/// </summary>
	public class JVOpenSaveFileDialog : FormBase
	{
		private FileListView fileListView;
		private Label lblFileName;
		private JVTextBox edFileName;
		private Label lblFilter;
		private JVComboBox cbFilter;

		/// <summary>
		/// Parsed form of the Filter string; cbFilter's item indexes match its FilterCollection
		/// indexes.
		/// </summary>
		private FilterString m_filterString;
		private string m_currentDirectory;

		public JVOpenSaveFileDialog()
		{
			InitializeComponent();

			InternalInitializeComponent();
		}

		private void InitializeComponent()
		{
			this.fileListView = new FileListView();
			this.lblFileName = new Label();
			this.edFileName = new JVTextBox();
			this.lblFilter = new Label();
			this.cbFilter = new JVComboBox();
			this.SuspendLayout();
			// 
			// fileListView
			// 
			this.fileListView.FullRowSelect = true;
			this.fileListView.HeaderStyle = ColumnHeaderStyle.None;
			this.fileListView.Location = new Point(0, 0);
			this.fileListView.MultiSelect = false;
			this.fileListView.Name = "fileListView";
			this.fileListView.Size = new Size(318, 136);
			this.fileListView.TabIndex = 1;
			this.fileListView.View = View.Details;
			this.fileListView.ItemActivate += new EventHandler(this.fileListView_ItemActivate);
			this.fileListView.SelectedIndexChanged += new EventHandler(this.fileListView_SelectedIndexChanged);
			// 
			// lblFileName
			// 
			this.lblFileName.Location = new Point(4, 142);
			this.lblFileName.Name = "lblFileName";
			this.lblFileName.Size = new Size(60, 20);
			this.lblFileName.Text = "&Name:";
			// 
			// edFileName
			// 
			this.edFileName.Location = new Point(64, 140);
			this.edFileName.Name = "edFileName";
			this.edFileName.Size = new Size(250, 23);
			this.edFileName.TabIndex = 2;
			// 
			// lblFilter
			// 
			this.lblFilter.Location = new Point(4, 168);
			this.lblFilter.Name = "lblFilter";
			this.lblFilter.Size = new Size(60, 20);
			this.lblFilter.Text = "&Type:";
			// 
			// cbFilter
			// 
			this.cbFilter.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbFilter.Location = new Point(64, 165);
			this.cbFilter.Name = "cbFilter";
			this.cbFilter.Size = new Size(250, 23);
			this.cbFilter.TabIndex = 3;
			this.cbFilter.SelectedIndexChanged += new EventHandler(this.cbFilter_SelectedIndexChanged);
			// 
			// JVOpenSaveFileDialog
			// 
			this.ClientSize = new Size(318, 215);
			this.Controls.Add(this.cbFilter);
			this.Controls.Add(this.lblFilter);
			this.Controls.Add(this.edFileName);
			this.Controls.Add(this.lblFileName);
			this.Controls.Add(this.fileListView);
			this.Name = "JVOpenSaveFileDialog";
			this.ResumeLayout(false);
		}

		private void InternalInitializeComponent()
		{
			fileListView.ResetImageList();
			fileListView.Columns.Add("", fileListView.Width - 30, HorizontalAlignment.Left);
			InitialDirectory = null;
			Filter = "All Files (*.*)|*.*";
		}

		#region Properties
		public string Filter
		{
			set
			{
				// "All Files (*.*)|*.*" gives one entry, with description "All Files (*.*)" and
				// pattern "*.*"; the first entry is selected.
				m_filterString = new FilterString(value);
				cbFilter.Items.Clear();
				foreach (FileFilter fileFilter in m_filterString.FilterCollection)
				{
					cbFilter.Items.Add(fileFilter.Description);
				}
				if (cbFilter.Items.Count > 0)
					cbFilter.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// No folder given is the initial working directory.
		/// </summary>
		public string InitialDirectory
		{
			get { return m_currentDirectory; }
			set { m_currentDirectory = String.IsNullOrEmpty(value) ? Globals.InitialWorkingDirectory : value; }
		}

		/// <summary>
		/// The full path of the name in the file name box; a plain name set here is taken in the
		/// current folder.
		/// </summary>
		public string FileName
		{
			get
			{
				if (edFileName.Text.Length == 0)
					return "";
				// Path.Combine returns the box text as it is when that text is already a rooted
				// path; otherwise "\My Documents" and "a.xml" give "\My Documents\a.xml".
				return Path.Combine(m_currentDirectory, edFileName.Text);
			}
			set { edFileName.Text = value; }
		}
		#endregion

		#region Folder contents
		private void FillFileList()
		{
			fileListView.BeginUpdate();
			fileListView.Items.Clear();
			try
			{
				string parent = Path.GetDirectoryName(m_currentDirectory);
				// At a root the parent is null or empty, so no ".." item appears.
				if (!String.IsNullOrEmpty(parent) && parent != m_currentDirectory)
				{
					ListViewItem up = new ListViewItem("..", FileListView.ICO_FOLDERUP);
					// The up item carries the parent path, so activation handles it like any
					// folder.
					up.Tag = parent;
					fileListView.Items.Add(up);
				}

				string[] directories = Directory.GetDirectories(m_currentDirectory);
				Array.Sort(directories, StringComparer.OrdinalIgnoreCase);
				foreach (string directory in directories)
				{
					ListViewItem item = new ListViewItem(Path.GetFileName(directory), FileListView.ICO_DIR);
					item.Tag = Path.Combine(m_currentDirectory, item.Text);
					fileListView.Items.Add(item);
				}

				string pattern = "*";
				// With no filter selected, every file is listed.
				if (cbFilter.SelectedIndex >= 0)
					pattern = m_filterString.FilterCollection[cbFilter.SelectedIndex].FilterPattern;
				string[] files = Directory.GetFiles(m_currentDirectory, pattern);
				Array.Sort(files, StringComparer.OrdinalIgnoreCase);
				foreach (string file in files)
				{
					fileListView.Items.Add(new ListViewItem(Path.GetFileName(file), FileListView.ICO_FILE));
				}
			}
			catch (Exception ex)
			{
				// A folder that cannot be read shows the error under the dialog's title and keeps
				// whatever items were added before it.
				JVMessageBox.Show(ex.Message, Text);
			}
			// Reached after a caught error as well, so the list always leaves update mode.
			fileListView.EndUpdate();
		}

		private void OpenDirectory(string directory)
		{
			// The name box is not cleared, so a typed name is kept across folders.
			m_currentDirectory = directory;
			FillFileList();
		}
		#endregion

		#region Events
		public override bool ReloadFromDialogData()
		{
			FillFileList();
			return true;
		}

		private void cbFilter_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The Filter setter changes the selection in the constructor; refilling then is
			// skipped, since each show refills the list anyway.
			if (Visible)
				FillFileList();
		}

		private void fileListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Only files (no Tag) copy their name; selecting a folder leaves the name box alone.
			if (fileListView.SelectedItems.Count > 0 && fileListView.SelectedItems[0].Tag == null)
			{
				edFileName.Text = fileListView.SelectedItems[0].Text;
			}
		}

		private void fileListView_ItemActivate(object sender, EventArgs e)
		{
			if (fileListView.SelectedItems.Count > 0)
			{
				ListViewItem item = fileListView.SelectedItems[0];
				if (item.Tag != null)
				{
					OpenDirectory((string)item.Tag);
				}
				else
				{
					edFileName.Text = item.Text;
					buttonOK_Click(sender, e);
				}
			}
		}

		protected override void buttonOK_Click(object sender, EventArgs e)
		{
			// With an empty name box, the click does nothing and the dialog stays open.
			if (FileName.Length > 0)
			{
				base.buttonOK_Click(sender, e);
			}
		}
		#endregion
	}
}

/*
 * Base of the settings pages and file dialogs. It creates the page's dialog data, builds an
 * OK/Cancel row along the bottom, and ties the dialog data to the controls as the page is shown
 * and closed. Each time the form becomes visible it moves to its parent's location, calls
 * ReloadFromDialogData and then RecalcControls. OK calls SaveToDialogData and Cancel calls
 * OnCancel. The load, save, import and export methods hand on to the dialog data, so a page
 * overrides only CreateDialogData and the four control hooks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace JVDeviceManager
{
	/// <summary>
	/// Base of every settings page, of MainForm and of the file dialogs: the page's dialog data and
	/// a bottom row of an OK and a Cancel button. Pages are shown again and again with ShowDialog;
	/// each time they reload their controls from the dialog data.
	/// </summary>
	public class FormBase : Form
	{
		private const int BUTTON_ROW_HEIGHT = 25;

		/// <summary>
		/// Set in the constructor before any derived constructor body runs, so derived constructors
		/// and added tab pages already find it.
		/// </summary>
		protected DialogData dialogData;
		private Panel panelButtons;
		private JVButton buttonOK;
		private JVButton buttonCancel;
		private bool m_visibleInList;
		private Form m_parentForm;

		public FormBase()
		{
			// CreateDialogData is virtual and runs here, before derived field initialisers and
			// constructors, so an override may only build and return an object.
			dialogData = CreateDialogData();

			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.panelButtons = new Panel();
			this.buttonOK = new JVButton();
			this.buttonCancel = new JVButton();
			this.SuspendLayout();
			//
			// buttonOK
			//
			this.buttonOK.Dock = DockStyle.Left;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(159, BUTTON_ROW_HEIGHT);
			this.buttonOK.TabIndex = 100;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			//
			// buttonCancel
			//
			this.buttonCancel.Dock = DockStyle.Fill;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 101;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			//
			// panelButtons
			//
			this.panelButtons.Controls.Add(this.buttonCancel);
			this.panelButtons.Controls.Add(this.buttonOK);
			this.panelButtons.Dock = DockStyle.Bottom;
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.Size = new Size(318, BUTTON_ROW_HEIGHT);
			this.panelButtons.TabIndex = 99;
			//
			// FormBase
			//
			this.ClientSize = new Size(318, 215);
			this.Controls.Add(this.panelButtons);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.Manual;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The client area above the button row.
		/// </summary>
		public Size FormClientSize
		{
			get { return new Size(ClientSize.Width, ClientSize.Height - BUTTON_ROW_HEIGHT); }
		}

		public void SetButtonOKText(string text)
		{
			buttonOK.Text = text;
		}

		public void SetParentForm(Form parentForm)
		{
			m_parentForm = parentForm;
		}

		public bool VisibleInList
		{
			get { return m_visibleInList; }
			set { m_visibleInList = value; }
		}

		/// <summary>
		/// Runs on every show of a page reused by ShowDialog, so the controls always reflect the
		/// current dialog data; RecalcControls comes after the reload so enablement matches the
		/// loaded values.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			if (Visible)
			{
				if (m_parentForm != null)
				{
					Location = m_parentForm.Location;
				}
				ReloadFromDialogData();
				RecalcControls();
			}
			base.OnVisibleChanged(e);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// OK takes the left half and Cancel fills the rest: at a client width of 318, each
			// button is 159 wide.
			buttonOK.Width = ClientSize.Width / 2;
		}

		#region Button Events
		protected virtual void buttonOK_Click(object sender, EventArgs e)
		{
			// The bool from SaveToDialogData is not checked; setting DialogResult ends the modal
			// ShowDialog either way.
			SaveToDialogData();
			DialogResult = DialogResult.OK;
		}

		protected virtual void buttonCancel_Click(object sender, EventArgs e)
		{
			OnCancel();
			// The dialog data is left as it was, so the next show reloads the values from before
			// the edits.
			DialogResult = DialogResult.Cancel;
		}
		#endregion

		#region Overridables
		public virtual DialogData CreateDialogData()
		{
			return new DialogData();
		}

		public virtual bool SetVisibilityInApp(XmlDocument configDoc)
		{
			return true;
		}

		/// <summary>
		/// True when the config enables the feature.
		/// </summary>
		protected bool IsFeatureEnabled(XmlDocument configDoc, JVDeviceFeature feature)
		{
			// For JVDeviceFeature.CAN (7), the XPath is JVDeviceInfo/Features/Feature[@Index='7'];
			// a feature with no matching node counts as disabled.
			XmlNode node = configDoc.SelectSingleNode("JVDeviceInfo/Features/Feature[@Index='" + (int)feature + "']");
			return node != null && node.Attributes["Enabled"].Value == "1";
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

		public virtual void OnCancel()
		{
		}
		#endregion

		#region Dialog data
		public virtual bool LoadConfigFromXML(XmlDocument configDoc)
		{
			return dialogData.LoadConfigFromXML(configDoc);
		}

		public virtual bool LoadConfigFromDevice()
		{
			return dialogData.LoadConfigFromDevice();
		}

		public virtual bool SaveConfigToDevice()
		{
			return dialogData.SaveConfigToDevice();
		}

		public virtual bool ImportConfigFromXML(string filename, XmlNode dataNode)
		{
			bool bResult = dialogData.ImportConfigFromXML(dataNode);
			// The controls are reloaded so that an open page shows the imported values.
			ReloadFromDialogData();
			return bResult;
		}

		public virtual bool ExportConfigToXML(string filename, XmlTextWriter writer)
		{
			return dialogData.ExportConfigToXML(writer);
		}

		public virtual bool IsModified
		{
			get { return dialogData.IsModified; }
			set { dialogData.IsModified = value; }
		}

		public virtual bool MustReboot
		{
			get { return dialogData.MustReboot; }
			set { dialogData.MustReboot = value; }
		}
		#endregion
	}
}

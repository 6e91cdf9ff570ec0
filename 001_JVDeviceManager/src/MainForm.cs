using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Text;

namespace JVDeviceManager
{
	internal class MainForm : FormBase
	{
		#region splash screen handling
		private Thread splashscreenThread;
		private SplashForm splashscreen;
		private string title;

		/// <summary>
		/// Start the splash screen in a new thread
		/// </summary>
		private void InitSplashScreen()
		{
			title = Text;
			splashscreenThread = new Thread(new ThreadStart(StartSplashscreen));
			splashscreenThread.IsBackground = true;
			splashscreenThread.Priority = ThreadPriority.Normal;
			splashscreenThread.Start();
			int counter = 0;
			while (splashscreen == null)
			{
				Thread.Sleep(200);
				++counter;
				if (counter > 30)
				{
					splashscreenThread.Abort();
                    Thread.Sleep(1000);
					throw new Exception("Anwendung konnte nicht gestartet werden.");
				}
			}
		}

		private void StartSplashscreen()
		{
			// create the splashScreenForm
			Assembly a = Assembly.GetExecutingAssembly();
			Version v = a.GetName().Version;
			string copyright = a.GetName().Name;
			copyright += " " + v.ToString();
			if (a.IsDefined(typeof(AssemblyCopyrightAttribute), false))
			{
				copyright += "\r\n" +
					 ((AssemblyCopyrightAttribute)a.GetCustomAttributes
					 (typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
			}
			splashscreen = new SplashForm(title, copyright, 3);
			Application.Run(splashscreen);
		}

		private void StopSplashscreen()
		{
			try 
			{
				// tell splash screen form to terminate and return
				splashscreen.Invoke(new System.EventHandler(splashscreen.CloseSplashscreen));
				splashscreenThread.Join(1000);
			}
			catch (System.Threading.ThreadStateException)
			{
				// abort splashform if cannot invoke it
				splashscreenThread.Abort();
			}
			finally
			{
				splashscreen = null;
			}
		}
		#endregion

		public static FormCollection m_formCollection = new FormCollection();
		public static ArrayList m_forms;

		private MainListViewItems mainListViewItems;

		#region Visible controls

		private MainListView mainListView;

		#endregion

		#region Construction and Destruction

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            InternalInitializeComponent();
		}
        private void InternalInitializeComponent()
        {
            SuspendLayout();

			//
			// MainForm
			//
			Text = "Device Manager";
			ClientSize = new System.Drawing.Size(318, 215);

            if (Program.IsSmartPhone)
            {
                //
                // mainListView
                //
                mainListView.Size = ClientSize;
            }
            else
            {
                //
                // mainListView
                //
                mainListView.Size = new Size(this.FormClientSize.Width + 3, this.FormClientSize.Height);
            }

            SetButtonOKText("&Save/Reboot");

            ResumeLayout(false);

            InitSplashScreen();

            // execute a long time task here...
            splashscreen.Invoke(splashscreen.dUpdateStatus, "Load Device Info...");
            Thread.Sleep(10);
            Application.DoEvents();

            string configFile = Program.GetFullPathName() + "\\Config\\JVDeviceInfo.jvdcfg";
            XmlDocument configDoc;
            try
            {
                if (File.Exists(configFile))
                {
                    configDoc = new XmlDocument();
                    configDoc.XmlResolver = null;
                    using (FileStream stream = new FileStream(configFile, FileMode.Open, FileAccess.Read))
                        configDoc.Load(stream);
                }
                else
                {
                    throw new FileNotFoundException("File does not exist: " + configFile);
                }
            }
            catch (Exception)
            {
                JVMessageBox.Show(String.Format("Cannot open config file: {0}", configFile));
                StopSplashscreen();
                Close();
                Application.Exit();
                return;
            }

            splashscreen.Invoke(splashscreen.dUpdateStatus, "Load Default Configuration...");
            Thread.Sleep(10);
            Application.DoEvents();

            if (configDoc != null)
            {
                CreateAllForms(configDoc);
            }

            foreach (FormBase form in m_forms)
            {
                if (configDoc != null)
                {
                    form.LoadConfigFromXML(configDoc);
                }
            }

            if (configDoc != null)
            {
                configDoc = null;
            }

            splashscreen.Invoke(splashscreen.dUpdateStatus, "Load Device Configuration...");
            Thread.Sleep(10);
            Application.DoEvents();

            foreach (FormBase form in m_forms)
            {
                form.LoadConfigFromDevice();
            }
			
            FillListViewItems();

			Show();
            StopSplashscreen();
		}

        private void mainListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.J && e.Control && e.Shift)
            {
                foreach (FormBase form in m_forms)
                {
                    if (form.Text.CompareTo("Solnolia") == 0 && form.VisibleInList == false)
                    {
                        form.VisibleInList = true;

                        mainListView.Items.Add(new MainListViewItem("Solnolia", true));
                    }
                }
            }
        }

		private void CreateAllForms(XmlDocument configDoc)
		{
			m_forms = new ArrayList();

			try
			{
				foreach (FormCollection.FormDescription frmDesc in m_formCollection.Forms)
				{
					FormBase form = (FormBase)Activator.CreateInstance(frmDesc.FormType);
					if (form != null)
					{
						form.SetParentForm(this);
						form.SetVisibilityInApp(configDoc);

						m_forms.Add(form);

                        if (frmDesc.TypeName.CompareTo("JVDeviceManager.FormSaveRestore") == 0)
						{
							((FormSaveRestore)form).ExecuteCommand += new FormSaveRestore.ExecuteCommandEventHandler(myExecuteCommandEventHandler);
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private void CloseAllForms()
		{
			foreach (FormBase form in m_forms)
			{
				form.Close();
			}
			m_forms.Clear();
		}

		private void FillListViewItems()
		{
			mainListViewItems = new MainListViewItems();

			foreach (ListViewItem item in mainListViewItems.MainListViewItemList)
			{
				if (mainListView.Items.Count == 0)
				{
					// select the first item
					item.Selected = true;
					item.Focused = true;
				}
				mainListView.Items.Add(item);
			}
		}

		#endregion
		
		#region Events

		protected override void OnPaint(PaintEventArgs e)
		{
			if (splashscreen != null)
				return;
			base.OnPaint (e);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (splashscreen != null)
				return;
			base.OnPaintBackground (e);
		}

		// Set once the application exits: Mono raises Closing again from within Application.Exit,
		// and that exit is not asked for again.
		private bool m_exiting;

		private bool AskForCancel()
		{
			if (m_exiting)
				return true;

			if (IsModified)
			{
				DialogResult result = JVMessageBox.Show("Do you really want to close the application an loose all changes?", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				if (result == DialogResult.Cancel)
					return false;
			}

			// force the Forms to close
			m_exiting = true;
            CloseAllForms();

			Application.Exit();
			
			return true;
		}

		private bool AskForSaveAndReboot(bool shouldExit)
		{
			if (IsModified)
			{
				StringBuilder msg = new StringBuilder("Do you really want to save your changes");
				if (MustReboot)
					msg.Append(" and reboot the device");
				msg.Append("?");
				
				DialogResult result = JVMessageBox.Show(msg.ToString(), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				if (result == DialogResult.Cancel)
					return false;

				Cursor.Current = Cursors.WaitCursor;
				
				foreach (FormBase form in m_forms)
				{
					if (form.IsModified)
					{
						form.SaveConfigToDevice();
						form.IsModified = false;
					}
				}

				Common.JVRegistry.SaveRegistryKey(Common.JVRegistry.RootKey.HKEY_LOCAL_MACHINE);

				Common.JVRegistry.SaveRegistryKey(Common.JVRegistry.RootKey.HKEY_CURRENT_USER);

				Cursor.Current = Cursors.Default;
			}
			
			// exit the application
			if (shouldExit || MustReboot)
			{
				bool bMustReboot = MustReboot;

                // force the Forms to close
                m_exiting = true;
                CloseAllForms();
				
				// exit app
				Application.Exit();

				// wait until all Forms are closed
				Thread.Sleep(1000);

				// reboot the device ??
				if (bMustReboot)
				{
                    HardwareInfo.RebootDevice();
				}
			}
			return true;
		}

		#endregion

		#region Overridables

		#region Window Events
		protected override void OnClosing(CancelEventArgs e)
		{
			if (!AskForCancel())
				e.Cancel = true;

			base.OnClosing (e);
		}
		#endregion
		#region Button Events
		// on OK / Save & Exit / Save & Reboot
		protected override void buttonOK_Click(object sender, EventArgs e)
		{
			AskForSaveAndReboot(true);
		}

		// on Cancel / Cancel & Exit
		protected override void buttonCancel_Click(object sender, EventArgs e)
		{
			AskForCancel();
		}
		#endregion
		#region Import / Export
		public override bool ImportConfigFromXML(string filename, XmlNode dataNode)
		{
			bool bResult = true;
			string devFileName;

			if (filename == "")
				devFileName = Program.GetFullPathName() + "\\Config\\JVDeviceDefault.cfg";
			else
				devFileName = filename;

			try
			{
				if (File.Exists(devFileName))
				{
					XmlDocument devDoc = new XmlDocument();
					devDoc.XmlResolver = null;
					using (FileStream stream = new FileStream(devFileName, FileMode.Open, FileAccess.Read))
						devDoc.Load(stream);

					foreach (FormBase form in m_forms)
					{
						string xPathExpression = "JVDevice/Groups/Group[@Name='" + form.Text + "']/Data";
						XmlNode deviceInfoData = devDoc.SelectSingleNode(xPathExpression);
						if (deviceInfoData != null)
						{
							if (!form.ImportConfigFromXML(devFileName, deviceInfoData))
								bResult = false;
						}
						else
						{
							bResult = false;
						}
					}
				}
				else
				{
					throw new FileNotFoundException("File does not exist: " + devFileName);
				}
			}
			catch (Exception)
			{
                JVMessageBox.Show(String.Format("Cannot open config file: {0}", devFileName));
				bResult = false;
			}
			return bResult;
		}

		public override bool ExportConfigToXML(string filename, XmlTextWriter writer)
		{
			bool bResult = true;
			string devFileName;

			if (filename == "")
				devFileName = Program.GetFullPathName() + "\\Config\\JVDeviceDefault.cfg";
			else
				devFileName = filename;

			try
			{
				XmlTextWriter xmlWriter = new XmlTextWriter(devFileName, Encoding.UTF8);
				if (xmlWriter != null)
				{
					xmlWriter.WriteStartDocument();
					xmlWriter.WriteStartElement("JVDevice");
					xmlWriter.WriteAttributeString("Version", "1");
					xmlWriter.WriteComment("** DO NOT EDIT **");
					xmlWriter.WriteComment("defines the settings of the device");

					xmlWriter.WriteStartElement("Groups");

					foreach (FormBase form in m_forms)
					{
						xmlWriter.WriteStartElement("Group");
						xmlWriter.WriteAttributeString("Name", form.Text);
						xmlWriter.WriteStartElement("Data");

						form.ExportConfigToXML(devFileName, xmlWriter);

						xmlWriter.WriteEndElement();
						xmlWriter.WriteEndElement();
					}

					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndDocument();
					xmlWriter.Flush();
					xmlWriter.Close();
				}
			}
			catch (Exception)
			{
                JVMessageBox.Show(String.Format("Cannot create config file: {0}", devFileName));
				bResult = false;
			}
			return bResult;
		}

		#endregion

		#region Events and EventHandlers

		private void mySelectNewItemEventHandler(object sender, SelectNewItemEventArgs e)
		{
			FormBase formToOpen = null;
			foreach (FormCollection.FormDescription frmDesc in m_formCollection.Forms)
			{
                if (frmDesc.Name.CompareTo(e.NewItem) == 0)
				{
					formToOpen = (FormBase)m_forms[frmDesc.Index - 1];
					break;
				}
			}
			
			if (formToOpen != null)
			{
				try
				{
					// force the Form to open on the same location as MainForm
					formToOpen.Location = new Point(this.Location.X, this.Location.Y);

					formToOpen.ShowDialog();
					Visible = true;
					Activate();
				}
				catch (Exception)
				{
					throw;
				}
			}
		}

		private void myExecuteCommandEventHandler(object sender, ExecuteCommandEventArgs e)
		{
			switch (e.Command)
			{
				case ExecuteCommandEventArgs.Commands.cmdApply:
					AskForSaveAndReboot(true);
					break;

				case ExecuteCommandEventArgs.Commands.cmdImport:
					ImportConfigFromXML(e.FileName, null);
					break;

				case ExecuteCommandEventArgs.Commands.cmdExport:
					ExportConfigToXML(e.FileName, null);
					break;

				case ExecuteCommandEventArgs.Commands.cmdLoadDefault:
					ImportConfigFromXML("", null);
					break;

				default:
					break;

			}
		}

        #endregion

		#endregion

		#region Properties

		public override DialogData CreateDialogData()
		{
			return new DialogDataMainForm();
		}

		public override bool IsModified
		{
			get 
			{
				foreach (FormBase frm in m_forms)
				{
                    if (frm.IsModified)
						return true;
				}
				return base.IsModified; 
			}
			set 
			{ 
				foreach (FormBase frm in m_forms)
				{
					frm.IsModified = value;
				}
				base.IsModified = value; 
			}
		}

		public override bool MustReboot
		{
			get 
			{
				foreach (FormBase frm in m_forms)
				{
					if (frm.MustReboot)
						return true;
				}
				return base.MustReboot; 
			}
			set 
			{ 
				foreach (FormBase frm in m_forms)
				{
					frm.MustReboot = value;
				}
				base.MustReboot = value; 
			}
		}

		#endregion

		#region Windows Forms Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.mainListView = new MainListView();

            this.SuspendLayout();

			//
			// MainListView
			//
            this.mainListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
            this.mainListView.Location = new System.Drawing.Point(0, 0);
            this.mainListView.Name = "mainListView";
            this.mainListView.Size = new System.Drawing.Size(318, 190);
            this.mainListView.TabIndex = 2;
            this.mainListView.SelectNewItem += new MainListView.SelectNewItemEventHandler(this.mySelectNewItemEventHandler);
            this.mainListView.KeyDown += new KeyEventHandler(this.mainListView_KeyDown);
			//
			// MainForm
			//
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(318, 215);
            this.Controls.Add(this.mainListView);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MainForm";
            this.ResumeLayout(false);
        }
		#endregion
	}
}

/*
 * Presents a settings page whose export, import and apply buttons do no configuration work
 * themselves: each handler wraps a command and an optional file path in ExecuteCommandEventArgs
 * and raises ExecuteCommand so that a subscriber performs it. A successful import also marks the
 * page's dialog data as modified and needing a reboot. On the platform that
 * Globals.IsJV10xxPlatform detects, two extra rows appear: one removes the "admin" account through
 * a native call and flushes the registry, the other launches an external update program. With no
 * subscriber, the file buttons only show their dialogs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace JVDeviceManager
{
	public class FormSaveRestore : JVDeviceManager.FormBase
	{
		private System.Windows.Forms.Label lblImport;
		private System.Windows.Forms.Label lblReset;
		private System.Windows.Forms.Label lblApply;
		private JVButton btnExport;
		private JVButton btnImport;
		private JVButton btnReset;
		private JVButton btnApply;
		private System.Windows.Forms.Label lblRestartImageMode;
		private JVButton btnRestartImageMode;

		private JVButton btnSystemUpdate;
		private Label lblSystemUpdate;
		private Label lblExport;
		/// <summary>
		/// Backing delegate for the ExecuteCommand event; it stays null until something subscribes,
		/// so every raise checks it first.
		/// </summary>
		private ExecuteCommandEventHandler m_pCommand;

		[DllImport("ntlmssp.dll", SetLastError=true)]
		private static extern int NTLMDeleteUser(string pszUser);
		public FormSaveRestore()
		{
			//
			// Erforderlich für die Unterstützung des Windows Form-Designers
			//
			InitializeComponent();

			InternalInitializeComponent();

			// These four controls start hidden in the designer code and are shown only on this
			// platform, so elsewhere they cannot be clicked.
			if (Globals.IsJV10xxPlatform())
			{
				lblRestartImageMode.Visible = true;
				btnRestartImageMode.Visible = true;
				lblSystemUpdate.Visible = true;
				btnSystemUpdate.Visible = true;
			}
		}

		private void InitializeComponent()
		{
			this.lblExport = new System.Windows.Forms.Label();
			this.lblImport = new System.Windows.Forms.Label();
			this.lblReset = new System.Windows.Forms.Label();
			this.lblApply = new System.Windows.Forms.Label();
			this.btnExport = new JVDeviceManager.JVButton();
			this.btnImport = new JVDeviceManager.JVButton();
			this.btnReset = new JVDeviceManager.JVButton();
			this.btnApply = new JVDeviceManager.JVButton();
			this.lblRestartImageMode = new System.Windows.Forms.Label();
			this.btnRestartImageMode = new JVDeviceManager.JVButton();
			this.btnSystemUpdate = new JVDeviceManager.JVButton();
			this.lblSystemUpdate = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblExport
			// 
			this.lblExport.Location = new System.Drawing.Point(3, 13);
			this.lblExport.Name = "lblExport";
			this.lblExport.Size = new System.Drawing.Size(199, 20);
			this.lblExport.Text = "Export configuration into a file";
			// 
			// lblImport
			// 
			this.lblImport.Location = new System.Drawing.Point(3, 41);
			this.lblImport.Name = "lblImport";
			this.lblImport.Size = new System.Drawing.Size(199, 20);
			this.lblImport.Text = "Import configuration from a file";
			// 
			// lblReset
			// 
			this.lblReset.Location = new System.Drawing.Point(3, 69);
			this.lblReset.Name = "lblReset";
			this.lblReset.Size = new System.Drawing.Size(228, 20);
			this.lblReset.Text = "Reset configuration to default values";
			// 
			// lblApply
			// 
			this.lblApply.Location = new System.Drawing.Point(3, 97);
			this.lblApply.Name = "lblApply";
			this.lblApply.Size = new System.Drawing.Size(237, 20);
			this.lblApply.Text = "Apply changes and reboot the device";
			// 
			// btnExport
			// 
			this.btnExport.Location = new System.Drawing.Point(237, 13);
			this.btnExport.Name = "btnExport";
			this.btnExport.Size = new System.Drawing.Size(72, 20);
			this.btnExport.TabIndex = 2;
			this.btnExport.Text = "&Export";
			this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
			// 
			// btnImport
			// 
			this.btnImport.Location = new System.Drawing.Point(237, 41);
			this.btnImport.Name = "btnImport";
			this.btnImport.Size = new System.Drawing.Size(72, 20);
			this.btnImport.TabIndex = 3;
			this.btnImport.Text = "&Import";
			this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
			// 
			// btnReset
			// 
			this.btnReset.Location = new System.Drawing.Point(237, 69);
			this.btnReset.Name = "btnReset";
			this.btnReset.Size = new System.Drawing.Size(72, 20);
			this.btnReset.TabIndex = 4;
			this.btnReset.Text = "&Reset";
			this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
			// 
			// btnApply
			// 
			this.btnApply.Location = new System.Drawing.Point(237, 97);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(72, 20);
			this.btnApply.TabIndex = 5;
			this.btnApply.Text = "&Apply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// lblRestartImageMode
			// 
			this.lblRestartImageMode.Location = new System.Drawing.Point(3, 153);
			this.lblRestartImageMode.Name = "lblRestartImageMode";
			this.lblRestartImageMode.Size = new System.Drawing.Size(243, 34);
			this.lblRestartImageMode.Text = "Prepare image configurator tool\r\n(will cause FTP password reset)";
			this.lblRestartImageMode.Visible = false;
			// 
			// btnRestartImageMode
			// 
			this.btnRestartImageMode.Location = new System.Drawing.Point(237, 153);
			this.btnRestartImageMode.Name = "btnRestartImageMode";
			this.btnRestartImageMode.Size = new System.Drawing.Size(72, 20);
			this.btnRestartImageMode.TabIndex = 12;
			this.btnRestartImageMode.Text = "Pre&pare";
			this.btnRestartImageMode.Visible = false;
			this.btnRestartImageMode.Click += new System.EventHandler(this.btnRestartImageMode_Click);
			// 
			// btnSystemUpdate
			// 
			this.btnSystemUpdate.Location = new System.Drawing.Point(237, 125);
			this.btnSystemUpdate.Name = "btnSystemUpdate";
			this.btnSystemUpdate.Size = new System.Drawing.Size(72, 20);
			this.btnSystemUpdate.TabIndex = 19;
			this.btnSystemUpdate.Text = "&Start";
			this.btnSystemUpdate.Visible = false;
			this.btnSystemUpdate.Click += new System.EventHandler(this.btnSystemUpdate_Click);
			// 
			// lblSystemUpdate
			// 
			this.lblSystemUpdate.Location = new System.Drawing.Point(3, 125);
			this.lblSystemUpdate.Name = "lblSystemUpdate";
			this.lblSystemUpdate.Size = new System.Drawing.Size(237, 20);
			this.lblSystemUpdate.Text = "Backup / Restore programs && data";
			this.lblSystemUpdate.Visible = false;
			// 
			// FormSaveRestore
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(318, 215);
			this.Controls.Add(this.btnSystemUpdate);
			this.Controls.Add(this.lblSystemUpdate);
			this.Controls.Add(this.btnRestartImageMode);
			this.Controls.Add(this.lblRestartImageMode);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnReset);
			this.Controls.Add(this.btnImport);
			this.Controls.Add(this.btnExport);
			this.Controls.Add(this.lblApply);
			this.Controls.Add(this.lblReset);
			this.Controls.Add(this.lblImport);
			this.Controls.Add(this.lblExport);
			this.Name = "FormSaveRestore";
			this.Text = "Save/ Restore";
			this.ResumeLayout(false);
		}
		private void InternalInitializeComponent()
		{
		}

		public override JVDeviceManager.DialogData CreateDialogData()
		{
			return new DialogDataSaveRestore();
		}

		public override bool SetVisibilityInApp(System.Xml.XmlDocument configDoc)
		{
			VisibleInList = true;
			return base.SetVisibilityInApp(configDoc);
		}

		private void btnExport_Click(object sender, System.EventArgs e)
		{
			JVSaveFileDialog sd = new JVSaveFileDialog();
			sd.SetParentForm(this);
			sd.Filter = "Configuration files (*.cfg)|*.cfg|All Files (*.*)|*.*" ;
			sd.InitialDirectory=@"\";
			// Suggests a name built from the current day and month without zero padding, so the
			// 5th of March gives "JVDevice_5_3.cfg".
			sd.FileName = "JVDevice_" + DateTime.Now.Day.ToString() + "_" + DateTime.Now.Month.ToString() + ".cfg";
			
			DialogResult dr = sd.ShowDialog();
			
			// Brings this form back to the front after the file dialog closes.
			this.Activate();

			// A command is raised only when the user confirmed a file name and a handler is
			// attached; cancelling leaves everything untouched.
			if (dr == DialogResult.OK) 
				if (m_pCommand != null) 
				{
					ExecuteCommandEventArgs e1 = 
						new ExecuteCommandEventArgs(ExecuteCommandEventArgs.Commands.cmdExport, sd.FileName);
					m_pCommand(this, e1);
				}
		}

		private void btnImport_Click(object sender, System.EventArgs e)
		{
			JVOpenFileDialog od = new JVOpenFileDialog();
			od.SetParentForm(this);
			od.Filter = "Configuration files (*.cfg)|*.cfg|All Files (*.*)|*.*";
			od.InitialDirectory=@"\";

			DialogResult dr = od.ShowDialog();
			
			this.Activate();

			if (dr == DialogResult.OK) 
			{
				if (m_pCommand != null) 
				{
					ExecuteCommandEventArgs e1 = 
						new ExecuteCommandEventArgs(ExecuteCommandEventArgs.Commands.cmdImport, od.FileName);
					m_pCommand(this, e1);
				}
				// These flags are set after OK even with no subscriber, because they live in this
				// page's dialog data rather than in the handler.
				dialogData.MustReboot = true;
				dialogData.IsModified = true;
			}
		}

		private void btnReset_Click(object sender, System.EventArgs e)
		{
			if (JVMessageBox.Show("Do you really want to set all values to default?", 
				"Reset to default", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.OK) 
			{
				if (m_pCommand != null) 
				{
					ExecuteCommandEventArgs e1 = 
						new ExecuteCommandEventArgs(ExecuteCommandEventArgs.Commands.cmdLoadDefault, "");
					m_pCommand(this, e1);
				}
				dialogData.MustReboot = true;
				dialogData.IsModified = true;
			}
		}

		/// <summary>
		/// Unlike import, apply raises the command without changing the reboot or modified flags.
		/// </summary>
		private void btnApply_Click(object sender, System.EventArgs e)
		{
			if (m_pCommand != null) 
			{
				ExecuteCommandEventArgs e1 = 
					new ExecuteCommandEventArgs(ExecuteCommandEventArgs.Commands.cmdApply, "");
				m_pCommand(this, e1);
			}
		}

		public delegate void ExecuteCommandEventHandler(object sender, ExecuteCommandEventArgs e);
		/// <summary>
		/// Explicit accessors route subscriptions into m_pCommand so the handlers can test it for
		/// null and invoke it directly.
		/// </summary>
		public event ExecuteCommandEventHandler ExecuteCommand
		{
			add { m_pCommand += value; }
			remove { m_pCommand -= value; } 
		}

		private void btnRestartImageMode_Click(object sender, System.EventArgs e)
		{
			// Removes the account named "admin"; the int result is ignored, so the form goes on to
			// flush and report success either way.
			NTLMDeleteUser("admin");

			// Important: commit the changes to the registry!
			Microsoft.Win32.Registry.LocalMachine.Flush();
			Microsoft.Win32.Registry.CurrentUser.Flush();
			Microsoft.Win32.Registry.Users.Flush();
            Microsoft.Win32.Registry.ClassesRoot.Flush();

			MessageBox.Show("Preparation done, please restart with Config OS");
            // Disabled after one use so the preparation cannot be triggered twice from this form.
            this.btnRestartImageMode.Enabled = false;
		}

        private void btnSystemUpdate_Click(object sender, EventArgs e)
        {
            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
            psi.FileName = @"\Flash\Solnolia\JVER\JVERSystemupdate.exe";
            // The using block disposes the Process object at once; the program keeps running and
            // this handler does not wait for it.
            using (System.Diagnostics.Process.Start(psi)) { }
        }
	}

	public class ExecuteCommandEventArgs : EventArgs
	{
		public enum Commands
		{
			/// <summary>
			/// Values start at 0 and count up in this order, so cmdApply equals 3.
			/// </summary>
			cmdImport = 0, cmdExport, cmdLoadDefault, cmdApply
		};
		private string m_fileName;
		private Commands m_cmd;

		public ExecuteCommandEventArgs(Commands cmd, string fileName)
		{
			m_fileName = fileName;
			m_cmd = cmd;
		}

		public string FileName { get {return m_fileName;} }
		public Commands Command { get {return m_cmd;} }
	}
}

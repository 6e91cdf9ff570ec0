/*
 * Edits the device startup choice: whether an application starts at boot, which of three kinds
 * starts (embedded runtime, browser runtime or external program), and the paths for the project
 * and the program. ReloadFromDialogData fills the controls from a DialogDataStartup, and
 * SaveToDialogData writes back only the values that changed, marking the data modified. The full
 * paths live in two string fields, while the text boxes show a version shortened to fit, and focus
 * events swap between the two forms. Every check box and radio button change runs RecalcControls,
 * which enables only the controls that fit the current choice.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.Runtime.InteropServices;
using System.Xml;
using System.IO;


namespace JVDeviceManager
{
    public class FormStartup : FormBase
    {        
        private string m_strStartProject;
        private string m_strExternalApplication;
        private JVCheckBox cbStartApplication;
        private JVRadioButton btnBrowser;
        private JVRadioButton btnExternalApplication;
        private JVTextBox edStartProject;
        private Label lblStartProject;
        private JVButton btnStartProject;
        private JVButton btnApplication;
        private JVTextBox edExternalApplication;
        private JVRadioButton btnJVER;


        /// <summary>
        /// Native device-context calls from the Windows CE core library, used to measure text when
        /// shortening paths to fit a text box.
        /// </summary>
        [DllImport("coredll.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("coredll.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        public FormStartup() : base()
        {
            InitializeComponent();
            InternalInitializeComponent();
        }

        public override DialogData CreateDialogData()
        {
            return (new DialogDataStartup());
        }

        private void InitializeComponent()
        {
            this.cbStartApplication = new JVCheckBox();
            this.btnJVER = new JVRadioButton();
            this.btnBrowser = new JVRadioButton();
            this.btnExternalApplication = new JVRadioButton();
            this.edStartProject = new JVTextBox();
            this.lblStartProject = new System.Windows.Forms.Label();
            this.btnStartProject = new JVButton();
            this.btnApplication = new JVButton();
            this.edExternalApplication = new JVTextBox();
            this.SuspendLayout();
            // 
            // cbStartApplication
            // 
            this.cbStartApplication.Location = new System.Drawing.Point(4, 4);
            this.cbStartApplication.Name = "cbStartApplication";
            this.cbStartApplication.Size = new System.Drawing.Size(311, 20);
            this.cbStartApplication.TabIndex = 2;
            this.cbStartApplication.Text = "Start Application at Startup of device";
            this.cbStartApplication.CheckStateChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // btnJVER
            // 
            this.btnJVER.Location = new System.Drawing.Point(28, 30);
            this.btnJVER.Name = "btnJVER";
            this.btnJVER.Size = new System.Drawing.Size(287, 20);
            this.btnJVER.TabIndex = 3;
            this.btnJVER.Text = "JetView Embedded Runtime";
            this.btnJVER.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // btnBrowser
            // 
            this.btnBrowser.Location = new System.Drawing.Point(28, 56);
            this.btnBrowser.Name = "btnBrowser";
            this.btnBrowser.Size = new System.Drawing.Size(287, 20);
            this.btnBrowser.TabIndex = 4;
            this.btnBrowser.Text = "JetView Runtime (Browser)";
            this.btnBrowser.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // btnExternalApplication
            // 
            this.btnExternalApplication.Location = new System.Drawing.Point(28, 131);
            this.btnExternalApplication.Name = "btnExternalApplication";
            this.btnExternalApplication.Size = new System.Drawing.Size(287, 20);
            this.btnExternalApplication.TabIndex = 5;
            this.btnExternalApplication.Text = "External Application";
            this.btnExternalApplication.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // edStartProject
            // 
            this.edStartProject.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.edStartProject.Location = new System.Drawing.Point(49, 102);
            this.edStartProject.Name = "edStartProject";
            this.edStartProject.Size = new System.Drawing.Size(254, 23);
            this.edStartProject.TabIndex = 6;
            this.edStartProject.LostFocus += new System.EventHandler(this.edStartProject_LostFocus);
            this.edStartProject.GotFocus += new System.EventHandler(this.edStartProject_GotFocus);
            // 
            // lblStartProject
            // 
            this.lblStartProject.Location = new System.Drawing.Point(49, 79);
            this.lblStartProject.Name = "lblStartProject";
            this.lblStartProject.Size = new System.Drawing.Size(100, 20);
            this.lblStartProject.Text = "Startproject:";
            // 
            // btnStartProject
            // 
            this.btnStartProject.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.btnStartProject.Location = new System.Drawing.Point(280, 102);
            this.btnStartProject.Name = "btnStartProject";
            this.btnStartProject.Size = new System.Drawing.Size(23, 23);
            this.btnStartProject.TabIndex = 7;
            this.btnStartProject.Text = "...";
            this.btnStartProject.Click += new System.EventHandler(this.OnSelectStartProject);
            // 
            // btnApplication
            // 
            this.btnApplication.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.btnApplication.Location = new System.Drawing.Point(280, 157);
            this.btnApplication.Name = "btnApplication";
            this.btnApplication.Size = new System.Drawing.Size(23, 23);
            this.btnApplication.TabIndex = 9;
            this.btnApplication.Text = "...";
            this.btnApplication.Click += new System.EventHandler(this.OnSelectApplication);
            // 
            // edExternalApplication
            // 
            this.edExternalApplication.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.edExternalApplication.Location = new System.Drawing.Point(49, 157);
            this.edExternalApplication.Name = "edExternalApplication";
            this.edExternalApplication.Size = new System.Drawing.Size(254, 23);
            this.edExternalApplication.TabIndex = 8;
            this.edExternalApplication.LostFocus += new System.EventHandler(this.edExternalApplication_LostFocus);
            this.edExternalApplication.GotFocus += new System.EventHandler(this.edExternalApplication_GotFocus);
            // 
            // FormStartup
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(318, 215);
            this.Controls.Add(this.btnApplication);
            this.Controls.Add(this.edExternalApplication);
            this.Controls.Add(this.btnStartProject);
            this.Controls.Add(this.lblStartProject);
            this.Controls.Add(this.edStartProject);
            this.Controls.Add(this.btnExternalApplication);
            this.Controls.Add(this.btnBrowser);
            this.Controls.Add(this.btnJVER);
            this.Controls.Add(this.cbStartApplication);
            this.Name = "FormStartup";
            this.Text = "Startup";
            this.ResumeLayout(false);

        }


        /// <summary>
        /// Hides the page on JV10xx platforms and shows it elsewhere, then lets the base class
        /// finish with the configuration document, which this override does not read itself.
        /// </summary>
        public override bool SetVisibilityInApp(XmlDocument configDoc)
        {

            if (Globals.IsJV10xxPlatform())
            {
                VisibleInList = false;
            }
            else
            {
                VisibleInList = true;
            }


            return base.SetVisibilityInApp(configDoc);
        }

        /// <summary>
        /// On focus the box shows the full stored path, so the user edits the real value rather
        /// than the shortened text.
        /// </summary>
        private void edExternalApplication_GotFocus(object sender, EventArgs e)
        {
            edExternalApplication.Text = m_strExternalApplication;
        }

        /// <summary>
        /// Reads the edited text back into the field before shortening it, so the field keeps the
        /// full path and the box holds only a display form.
        /// </summary>
        private void edExternalApplication_LostFocus(object sender, EventArgs e)
        {
            m_strExternalApplication = edExternalApplication.Text;

            SetShortExternalApplicationPathName();
        }

        private void edStartProject_GotFocus(object sender, EventArgs e)
        {
            edStartProject.Text = m_strStartProject; //textBox text should be the file path

        }

        private void edStartProject_LostFocus(object sender, EventArgs e)
        {
            m_strStartProject = edStartProject.Text;

            SetShortProjectPathName();
        }

        private void SetShortProjectPathName()
        {

            // The Graphics wrapper is disposed and the device context from GetDC released after
            // each shortening call.
            IntPtr hdc = GetDC(edStartProject.Handle);
            Graphics dc = Graphics.FromHdc(hdc);
            if (dc != null)
            {
                // Fits the full path into the box's client width minus the browse button's width;
                // with the 23-pixel-wide button, a client area of 250 leaves 227 pixels for the
                // text.
                edStartProject.Text = Utils.FitFullNameToWidth(dc, m_strStartProject, edStartProject.ClientSize.Width - btnStartProject.Width, edStartProject.Font);
                dc.Dispose();
            }
            ReleaseDC(edStartProject.Handle, hdc);
        }

        /// <summary>
        /// Uses the same shortening as SetShortProjectPathName, applied to the external application
        /// box and measured against its own browse button.
        /// </summary>
        private void SetShortExternalApplicationPathName()
        {

            IntPtr hdc = GetDC(edExternalApplication.Handle);
            Graphics dc = Graphics.FromHdc(hdc);
            if (dc != null)
            {
                edExternalApplication.Text = Utils.FitFullNameToWidth(dc, m_strExternalApplication, edExternalApplication.ClientSize.Width - btnApplication.Width, edExternalApplication.Font);
                dc.Dispose();
            }
            ReleaseDC(edExternalApplication.Handle, hdc);
        }



        private void InternalInitializeComponent()
        {

        }

        /// <summary>
        /// Loads the full paths into the fields before shortening them, because the shortening
        /// helpers read the fields rather than the dialog data.
        /// </summary>
        public override bool ReloadFromDialogData()
        {

            DialogDataStartup dlgData = (DialogDataStartup)dialogData;

            cbStartApplication.Checked = dlgData.m_hasStartApplication;
            btnJVER.Checked = dlgData.m_hasStartJVER;
            btnBrowser.Checked = dlgData.m_hasStartJetViewRuntime;
            btnExternalApplication.Checked = dlgData.m_hasStartExternalApplication;

            m_strStartProject = dlgData.m_startProject;
            m_strExternalApplication = dlgData.m_startApplication;

            SetShortProjectPathName();
            SetShortExternalApplicationPathName();

            return true;
        }

        /// <summary>
        /// Compares each control and path field with the dialog data and copies only the
        /// differences, so IsModified becomes true only when something changed; the method returns
        /// true in every case. Unlike the serial port page, no reboot flag is set here.
        /// </summary>
        public override bool SaveToDialogData()
        {

            DialogDataStartup dlgData = (DialogDataStartup)dialogData;

            if (dlgData.m_hasStartApplication != cbStartApplication.Checked)
            {
                dlgData.m_hasStartApplication = cbStartApplication.Checked;
                dlgData.IsModified = true;
            }
            if (dlgData.m_hasStartJVER != btnJVER.Checked)
            {
                dlgData.m_hasStartJVER = btnJVER.Checked;
                dlgData.IsModified = true;
            }
            if (dlgData.m_hasStartJetViewRuntime != btnBrowser.Checked)
            {
                dlgData.m_hasStartJetViewRuntime = btnBrowser.Checked;
                dlgData.IsModified = true;
            }
            if (dlgData.m_hasStartExternalApplication != btnExternalApplication.Checked)
            {
                dlgData.m_hasStartExternalApplication = btnExternalApplication.Checked;
                dlgData.IsModified = true;
            }
            if (dlgData.m_startProject != m_strStartProject)
            {
                dlgData.m_startProject = m_strStartProject;
                dlgData.IsModified = true;
            }
            if (dlgData.m_startApplication != m_strExternalApplication)
            {
                dlgData.m_startApplication = m_strExternalApplication;
                dlgData.IsModified = true;
            }
            return true;

        }

        /// <summary>
        /// The three radio buttons follow the master check box. The project path can be edited for
        /// either runtime choice, and the program path only for the external application.
        /// </summary>
        public override void RecalcControls()
        {
            bool enable = cbStartApplication.Checked;
            btnJVER.Enabled = enable;
            btnBrowser.Enabled = enable;
            btnExternalApplication.Enabled = enable;

            if (cbStartApplication.Checked)
            {
                if (btnJVER.Checked || btnBrowser.Checked)  // JVER
                {
                    edStartProject.Enabled = true;
                    btnStartProject.Enabled = true;
                    lblStartProject.Enabled = true;
                }
                else
                {
                    edStartProject.Enabled = false;
                    btnStartProject.Enabled = false;
                    lblStartProject.Enabled = false;
                }

                if (btnExternalApplication.Checked)
                {
                    btnApplication.Enabled = true;
                    edExternalApplication.Enabled = true;
                }
                else
                {
                    btnApplication.Enabled = false;
                    edExternalApplication.Enabled = false;
                }
            }
            else
            {
                // With the check box cleared, the path controls are disabled if any kind is
                // selected. If none is selected, the embedded runtime button is checked to set a
                // default, and the path controls' enabled state is left unchanged in this pass.
                if (btnJVER.Checked || btnBrowser.Checked || btnExternalApplication.Checked)
                {
                    btnStartProject.Enabled = false;
                    edStartProject.Enabled = false;
                    btnApplication.Enabled = false;
                    edExternalApplication.Enabled = false;
                    lblStartProject.Enabled = false;
                }
                else
                {
                    btnJVER.Checked = true;
                }
            }
        }

        private void OnCheckedChanged(object sender, EventArgs e)
        {
            RecalcControls();
        }


        private void OnSelectStartProject(object sender, EventArgs e)
        {
            JVOpenFileDialog od = new JVOpenFileDialog();
            od.SetParentForm(this);
            // The file filter follows the selected startup kind: project files for the embedded
            // runtime, html pages for the browser runtime, and all files otherwise.
            if (btnJVER.Checked)  // JVER
            {
                od.Filter = "JVER project (*.jrp)|*.jrp|JVER-STX project (*.jor)|*.jor|All Files (*.*)|*.*";
            }
            else if (btnBrowser.Checked)  // Browser
            {
                od.Filter = "html page (*.htm)|*.htm|All Files (*.*)|*.*";
            }
            else
            {
                od.Filter = "All files (*.*)|*.*";
            }
            // When the stored path is null or empty it is passed as the initial directory
            // unchanged; otherwise only its directory part is used, and its file name part
            // preselects the file.
            od.InitialDirectory = String.IsNullOrEmpty(m_strStartProject) ? m_strStartProject : Path.GetDirectoryName(m_strStartProject);
            od.FileName = Path.GetFileName(m_strStartProject);

            DialogResult r = od.ShowDialog();
            // Brings this form back to the front after the modal dialog closes, whatever the
            // result.
            this.Activate();
            if (r == DialogResult.OK)
            {
                // On OK the full chosen path is stored and then shortened for display; on cancel
                // the stored path is kept.
                m_strStartProject = od.FileName;
                SetShortProjectPathName();
            }

        }

        private void OnSelectApplication(object sender, EventArgs e)
        {
            JVOpenFileDialog od = new JVOpenFileDialog();
            od.SetParentForm(this);
            od.Filter = "Executable Programs (*.exe)|*.exe|All Files (*.*)|*.*";
            od.InitialDirectory = String.IsNullOrEmpty(m_strExternalApplication) ? m_strExternalApplication : Path.GetDirectoryName(m_strExternalApplication);
            od.FileName = Path.GetFileName(m_strExternalApplication);

            DialogResult r = od.ShowDialog();
            this.Activate();
            if (r == DialogResult.OK)
            {
                m_strExternalApplication = od.FileName;
                SetShortExternalApplicationPathName();
            }

        }

    }
}

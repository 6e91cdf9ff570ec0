using System;
using System.Drawing;
using System.Windows.Forms;

namespace JVDeviceManager
{
	/// <summary>
	/// Splash window shown on its own UI thread while MainForm loads: the title, the version and
	/// copyright, and the current step with a bar of the given number of steps. Updated and closed
	/// from the loading thread through dUpdateStatus and CloseSplashscreen.
	/// </summary>
	public class SplashForm : Form
	{
		private Label lblTitle;
		private Label lblCopyright;
		private Label lblStatus;
		private ProgressBar progressBar;
		internal DelegateUpdateStatus dUpdateStatus;

		public SplashForm(string title, string copyright, int steps)
		{
			InitializeComponent();
			this.lblTitle.Text = title;
			this.lblCopyright.Text = copyright;
			this.progressBar.Maximum = steps;
			this.dUpdateStatus = new DelegateUpdateStatus(this.UpdateStatus);
			this.Location = new Point(Screen.PrimaryScreen.WorkingArea.Width / 2 - this.Width / 2, Screen.PrimaryScreen.WorkingArea.Height / 2 - this.Height / 2);
			// The loading thread invokes this form as soon as it exists, so the handle is made here.
			this.CreateHandle();
		}

		private void InitializeComponent()
		{
			this.lblTitle = new Label();
			this.lblCopyright = new Label();
			this.lblStatus = new Label();
			this.progressBar = new ProgressBar();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new Font(FontFamily.GenericSansSerif, 14F, FontStyle.Bold);
			this.lblTitle.Location = new Point(8, 12);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new Size(240, 28);
			// 
			// lblCopyright
			// 
			this.lblCopyright.Location = new Point(8, 44);
			this.lblCopyright.Name = "lblCopyright";
			this.lblCopyright.Size = new Size(240, 36);
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new Point(8, 86);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new Size(240, 20);
			// 
			// progressBar
			// 
			this.progressBar.Location = new Point(8, 110);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new Size(240, 20);
			this.progressBar.Step = 1;
			// 
			// SplashForm
			// 
			this.BackColor = Color.White;
			this.ClientSize = new Size(256, 140);
			this.ControlBox = false;
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.lblCopyright);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.progressBar);
			this.FormBorderStyle = FormBorderStyle.None;
			this.Name = "SplashForm";
			this.StartPosition = FormStartPosition.Manual;
			this.TopMost = true;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Shows the text of the next step and advances the bar by one.
		/// </summary>
		private void UpdateStatus(string status)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(this.dUpdateStatus, new object[] { status });
			}
			else
			{
				this.lblStatus.Text = status;
				this.progressBar.PerformStep();
				this.Refresh();
			}
		}

		/// <summary>
		/// Matches the EventHandler signature so it can be passed to Invoke.
		/// </summary>
		public void CloseSplashscreen(object sender, EventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new EventHandler(CloseSplashscreen));
			}
			else
			{
				this.Close();
			}
		}

		internal delegate void DelegateUpdateStatus(string status);
	}
}

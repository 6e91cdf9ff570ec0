/*
 * Shows a small, always-on-top "Install ..." window whose progress bar cycles continuously while
 * an install runs. A timer drives the bar on the form's own thread. Other threads can set the bar
 * through UpdateStatus or close the form through CloseProgressForm, and both hop onto the form's
 * thread first.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace AutoRun
{
    public class FormProgress: System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label labelInstallation;
        internal DelegateUpdateStatus dUpdateStatus;
 		
	    //Methods
	    protected override void Dispose(bool disposing) 
	    {  
		    if(disposing && components != null)
		    {  
			    components.Dispose();
		    }
		    base.Dispose(disposing);
	    }

        private System.Windows.Forms.Timer timer;

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.labelInstallation = new System.Windows.Forms.Label();
            this.timer = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.progressBar.Location = new System.Drawing.Point(4, 70);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(196, 20);
            // 
            // labelInstallation
            // 
            this.labelInstallation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInstallation.Location = new System.Drawing.Point(4, 9);
            this.labelInstallation.Name = "labelInstallation";
            this.labelInstallation.Size = new System.Drawing.Size(196, 51);
            this.labelInstallation.Text = "Installation of this Software could take a few minutes!";
            // 
            // timer
            // 
            this.timer.Enabled = true;
            this.timer.Interval = 200;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // FormProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(203, 106);
            this.ControlBox = false;
            this.Controls.Add(this.labelInstallation);
            this.Controls.Add(this.progressBar);
            this.MinimizeBox = false;
            this.Name = "FormProgress";
            this.Text = "Install ...";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
 
        public FormProgress()
        {
            InitializeComponent();
            this.progressBar.Value = 0;
            this.dUpdateStatus = new DelegateUpdateStatus(this.UpdateStatus);
            // Centres the form in the primary working area using integer division. For example, a
            // 240-wide area and a 203-wide form give x = 120 - 101 = 19.
            this.Location = new System.Drawing.Point(Screen.PrimaryScreen.WorkingArea.Width / 2 - this.Width / 2, Screen.PrimaryScreen.WorkingArea.Height / 2 - this.Height / 2);
            this.LostFocus += new EventHandler(this.FormProgress_LostFocus);
        }
        
        /// <summary>
        /// Pulls the form back on top whenever it loses focus, so the installer's own windows
        /// cannot hide it.
        /// </summary>
        private void FormProgress_LostFocus(object sender, System.EventArgs e)
        {
            this.BringToFront();
            this.Activate();
        }


        /// <summary>
        /// Fires every 200 ms and wraps from 100 back to 0, so one full sweep takes 101 ticks,
        /// about 20 seconds. It shows activity, not real progress.
        /// </summary>
        private void timer_Tick(object sender, System.EventArgs e)
        {
            if(this.progressBar.Value < 100)
            {
                this.progressBar.Value += 1;
            }
            else
            {
                this.progressBar.Value = 0;                
            }
        }

        /// <summary>
        /// If called off the UI thread, it re-invokes itself through dUpdateStatus so the bar is
        /// only changed on its owning thread.
        /// </summary>
        private void UpdateStatus(int value)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(this.dUpdateStatus, new object[] { value });
            }
            else
	        {
                this.progressBar.Value = value; 
	        }
        }

        /// <summary>
        /// Uses the same marshalling pattern, re-invoking itself on the form's thread before Close
        /// ends that thread's Application.Run loop.
        /// </summary>
        public void CloseProgressForm(object sender, System.EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new System.EventHandler(CloseProgressForm));
            }
            else
            {
                this.Close();
            }

        }

        internal delegate void DelegateUpdateStatus(int value);

    }
}

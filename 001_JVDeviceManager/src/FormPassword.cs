/*
 * Changes the FTP administrator password through SetJVPassword in JVSystem.dll. Typing in any of
 * the three boxes re-evaluates whether the change button is enabled; clicking it stores the new
 * and old passwords in the DialogDataPassword, sends them lowercased to the device and, on
 * success, marks the page modified and saves the dialog data. SaveConfigToDevice later sends the
 * stored pair again before the base save. RecalcControls empties all three boxes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.Runtime.InteropServices;

namespace JVDeviceManager
{
	public class FormPassword: FormBase 
	{
		
		private Label lblOldPassword;
		private Label lblNewPassword;
		private Label lblRetypePassword;
		private JVTextBox edOldPassword;
		private JVTextBox edNewPassword;	
		private JVTextBox edRetypePassword;
		private JVButton btnChangePassword;
		private Label lblDescription;

		public FormPassword() :
			base()
		{
			InitializeComponent();
			InternalInitializeComponent();
		}

		private void InitializeComponent() 
		{
			this.lblDescription = new Label();
			this.lblOldPassword = new Label();
			this.lblNewPassword = new Label();
			this.lblRetypePassword = new Label();
			this.edOldPassword = new JVTextBox();
			this.edNewPassword = new JVTextBox();
			this.edRetypePassword = new JVTextBox();
			this.btnChangePassword = new JVButton();
			this.SuspendLayout();

			// 
			// lblDescription
			// 
			this.lblDescription.Location = new Point(4, 4);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new Size(314, 35);
			this.lblDescription.Text = "Set the administrator password for the FTP-Server." +
				"Default is User: admin and Password: admin";

			// 
			// lblOldPassword
			// 
			this.lblOldPassword.Location = new Point(4, 54);
			this.lblOldPassword.Name = "lblOldPassword";
			this.lblOldPassword.Size = new Size(166, 20);
			this.lblOldPassword.Text = "&Old Password:";

			// 
			// lblNewPassword
			// 
			this.lblNewPassword.Location = new Point(4, 85);
			this.lblNewPassword.Name = "lblNewPassword";
			this.lblNewPassword.Size = new Size(166, 20);
			this.lblNewPassword.Text = "&New Password:";

			// 
			// lblRetypePassword
			// 
			this.lblRetypePassword.Location = new Point(4, 116);
			this.lblRetypePassword.Name = "lblRetypePassword";
			this.lblRetypePassword.Size = new Size(166, 20);
			this.lblRetypePassword.Text = "&Retype new Password:";

			// 
			// edOldPassword
			// 
			this.edOldPassword.Location = new Point(166, 51);
			this.edOldPassword.Name = "edOldPassword";
			this.edOldPassword.PasswordChar = '*';
			this.edOldPassword.Size = new Size(149, 23);
			this.edOldPassword.TabIndex = 2;
			this.edOldPassword.TextChanged += new EventHandler(this.Password_TextChanged);

			// 
			// edNewPassword
			// 
			this.edNewPassword.Location = new Point(166, 82);
			this.edNewPassword.Name = "edNewPassword";
			this.edNewPassword.PasswordChar = '*';
			this.edNewPassword.Size = new Size(149, 23);
			this.edNewPassword.TabIndex = 3;
			this.edNewPassword.TextChanged += new EventHandler(this.Password_TextChanged);

			// 
			// edRetypePassword
			// 
			this.edRetypePassword.Location = new Point(166, 113);
			this.edRetypePassword.Name = "edRetypePassword";
			this.edRetypePassword.PasswordChar = '*';
			this.edRetypePassword.Size = new Size(149, 23);
			this.edRetypePassword.TabIndex = 4;
			this.edRetypePassword.TextChanged += new EventHandler(this.Password_TextChanged);

			// 
			// btnChangePassword
			// 
			this.btnChangePassword.Location = new Point(79, 151);
			this.btnChangePassword.Name = "btnChangePassword";
			this.btnChangePassword.Size = new Size(161, 20);
			this.btnChangePassword.TabIndex = 5;
			this.btnChangePassword.Text = "&Change Password";
			this.btnChangePassword.Click += new EventHandler(this.btnChangePassword_Click);
			this.btnChangePassword.Enabled = false;

			// 
			// FormPassword
			// 
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.ClientSize = new Size(318, 215);
			this.Controls.Add(this.btnChangePassword);
			this.Controls.Add(this.edRetypePassword);
			this.Controls.Add(this.edNewPassword);
			this.Controls.Add(this.edOldPassword);
			this.Controls.Add(this.lblRetypePassword);
			this.Controls.Add(this.lblNewPassword);
			this.Controls.Add(this.lblOldPassword);
			this.Controls.Add(this.lblDescription);

			this.Name = "FormPassword";
			this.Text = "Password";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// A mismatch between new and retyped text disables the button; a match enables it only
		/// when at least one of the three boxes has text. The comparison is case-sensitive.
		/// </summary>
		private void Password_TextChanged(object sender, EventArgs e)
		{
			if (edRetypePassword.Text.Equals(edNewPassword.Text))
			{
				if ((edRetypePassword.TextLength > 0) || (edNewPassword.TextLength > 0)
					|| (edOldPassword.TextLength > 0))
				{
					btnChangePassword.Enabled = true;
				}
			}
			else
			{
				btnChangePassword.Enabled = false;
			}
		}

		public override bool SaveConfigToDevice()
		{
			bool bChanged = false;

			// Lowercased here as in the click handler, so the device gets the same lowercase pair
			// both times.
			string pwd = ((DialogDataPassword)dialogData).m_passWord.ToLower();
			string oldPwd = ((DialogDataPassword)dialogData).m_oldPassWord;
			// The device is called again with the stored pair; a device that holds the new password
			// already, as the button leaves it, takes it as its own old one. The base save and the
			// IsModified reset happen only if one of the calls succeeds.
			if (SetJVPassword(pwd, oldPwd) || SetJVPassword(pwd, pwd))
			{
				// Passwort gesetzt
				bChanged = base.SaveConfigToDevice();
				IsModified = false;
			}
			return bChanged;
		}

		[DllImportAttribute("JVSystem.dll")]
		private static extern bool SetJVPassword(string newPassword, string oldPassword);

		private void InternalInitializeComponent() 
		{
		}

		public override DialogData CreateDialogData()
		{
			return new DialogDataPassword();
		}

		public override bool SetVisibilityInApp(XmlDocument configDoc)
		{
			VisibleInList = true;

			return base.SetVisibilityInApp(configDoc);
		}

		public override void RecalcControls()
		{
			edOldPassword.Text = "";
			edNewPassword.Text = "";
			edRetypePassword.Text = "";
		}

		private void btnChangePassword_Click(object sender, EventArgs e)
		{
			if (edRetypePassword.Text.Equals(edNewPassword.Text))
			{

				((DialogDataPassword)dialogData).m_passWord = edNewPassword.Text;
				((DialogDataPassword)dialogData).m_oldPassWord = edOldPassword.Text.ToLower();

				string pwd = ((DialogDataPassword)dialogData).m_passWord.ToLower();
				string oldPwd = ((DialogDataPassword)dialogData).m_oldPassWord;
				try
				{
					if (SetJVPassword(pwd, oldPwd) == false)
					{
						JVMessageBox.Show("Old Password not identical", "Password", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					else
					{
						btnChangePassword.Enabled = false;
						// set this to store the configuration     
						IsModified = true;
						((DialogDataPassword)dialogData).SaveConfigToDevice();
						JVMessageBox.Show("New Password is set", "Password", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}

				}
				catch (Exception)
				{
					JVMessageBox.Show("Couldn't find SetJVPassword() in JVSystem.dll", "Password", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}

			}
			else
			{
				JVMessageBox.Show("New Passwords not identical", "Password", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			// Clearing runs in every outcome; the resulting TextChanged calls see three matching
			// empty boxes, so after a success the button stays disabled.
			RecalcControls();

		}
	}
}

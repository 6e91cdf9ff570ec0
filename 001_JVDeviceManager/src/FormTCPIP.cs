/*
 * Edits a device's TCP/IP settings, offering either a server-assigned address or a fixed IP
 * address, subnet mask and default gateway. The form works on a DialogDataTCPIP object that it
 * creates itself. ReloadFromDialogData copies that object into the controls; after the user edits
 * them, SaveToDialogData writes back each changed value and sets IsModified. RecalcControls greys
 * out the fixed-address fields while the server-assigned option is checked, and it runs each time
 * that option changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;

namespace JVDeviceManager
{
	/// <summary>
	/// Summary description for FormTCPIP.
	/// </summary>
	class FormTCPIP : FormBase
	{
		private JVRadioButton	btnDHCP;
		private System.Windows.Forms.Label lblIPAddress;
		private System.Windows.Forms.Label lblSubnetMask;
		private System.Windows.Forms.Label lblGateway;
		private JVTextBox	edIPAddress;
		private JVTextBox	edSubnetMask;
		private JVTextBox	edDefaultGateway;
		private JVRadioButton btnNoDHCP;

		/// <summary>
		/// The designer-built controls are created first, so the hand-written setup that follows
		/// can use them.
		/// </summary>
		public FormTCPIP()
		{
			InitializeComponent();

			InternalInitializeComponent();
		}

		#region Windows Form Designer generated code

		//-----------------------------------------------------------------------------

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnDHCP = new JVRadioButton();
			this.btnNoDHCP = new JVRadioButton();
			this.lblIPAddress = new System.Windows.Forms.Label();
			this.lblSubnetMask = new System.Windows.Forms.Label();
			this.lblGateway = new System.Windows.Forms.Label();
			this.edIPAddress = new JVTextBox();
			this.edSubnetMask = new JVTextBox();
			this.edDefaultGateway = new JVTextBox();
			this.SuspendLayout();
			// 
			// btnDHCP
			// 
			this.btnDHCP.Location = new Point(12, 25);
			this.btnDHCP.Name = "btnDHCP";
			this.btnDHCP.Size = new Size(276, 20);
			this.btnDHCP.TabIndex = 2;
			this.btnDHCP.Text = "Use server &assigned IP address";
			this.btnDHCP.CheckedChanged += new System.EventHandler(this.OnDHCPEnabledChanged);
			// 
			// btnNoDHCP
			// 
			this.btnNoDHCP.Location = new Point(12, 59);
			this.btnNoDHCP.Name = "btnNoDHCP";
			this.btnNoDHCP.Size = new Size(276, 20);
			this.btnNoDHCP.TabIndex = 3;
			this.btnNoDHCP.Text = "Use &specific IP address";
			// 
			// lblIPAddress
			// 
			this.lblIPAddress.Location = new Point(32, 92);
			this.lblIPAddress.Name = "lblIPAddress";
			this.lblIPAddress.Size = new Size(115, 20);
			this.lblIPAddress.Text = "&IP Address:";
			// 
			// lblSubnetMask
			// 
			this.lblSubnetMask.Location = new Point(32, 122);
			this.lblSubnetMask.Name = "lblSubnetMask";
			this.lblSubnetMask.Size = new Size(115, 20);
			this.lblSubnetMask.Text = "Sub&net Mask:";
			// 
			// lblGateway
			// 
			this.lblGateway.Location = new Point(32, 151);
			this.lblGateway.Name = "lblGateway";
			this.lblGateway.Size = new Size(115, 20);
			this.lblGateway.Text = "Default &Gateway:";
			// 
			// edIPAddress
			// 
			this.edIPAddress.Location = new Point(170, 92);
			this.edIPAddress.Name = "edIPAddress";
			this.edIPAddress.Size = new Size(145, 23);
			this.edIPAddress.TabIndex = 4;
			this.edIPAddress.Text = "192.168.1.1";
			// 
			// edSubnetMask
			// 
			this.edSubnetMask.Location = new Point(170, 122);
			this.edSubnetMask.Name = "edSubnetMask";
			this.edSubnetMask.Size = new Size(145, 23);
			this.edSubnetMask.TabIndex = 5;
			this.edSubnetMask.Text = "255.255.255.0";
			// 
			// edDefaultGateway
			// 
			this.edDefaultGateway.Location = new Point(170, 151);
			this.edDefaultGateway.Name = "edDefaultGateway";
			this.edDefaultGateway.Size = new Size(145, 23);
			this.edDefaultGateway.TabIndex = 6;
			// 
			// FormTCPIP
			// 
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.ClientSize = new Size(318, 215);
			this.Controls.Add(this.edDefaultGateway);
			this.Controls.Add(this.edSubnetMask);
			this.Controls.Add(this.edIPAddress);
			this.Controls.Add(this.lblGateway);
			this.Controls.Add(this.lblSubnetMask);
			this.Controls.Add(this.lblIPAddress);
			this.Controls.Add(this.btnNoDHCP);
			this.Controls.Add(this.btnDHCP);
			this.Name = "FormTCPIP";
			this.Text = "TCP/IP";
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Manual added init routines. Better use a separate method because if you modify
		/// the VSNET IDE windows designer code, you can destroy the special style here :-).
		/// </summary>
		private void InternalInitializeComponent()
		{
		}

		#endregion
	
		//-----------------------------------------------------------------------------
		
		public override DialogData CreateDialogData()
		{
			// The reload and save methods cast dialogData to DialogDataTCPIP, so they rely on this
			// type being the one created here.
			return new DialogDataTCPIP();
		}

		//-----------------------------------------------------------------------------

		public override bool SetVisibilityInApp(System.Xml.XmlDocument configDoc)
		{
			// The page is always listed. The flag is set before the base call, which returns the
			// final answer.
			base.VisibleInList = true;
			return base.SetVisibilityInApp (configDoc);
		}

		//-----------------------------------------------------------------------------

		private void OnDHCPEnabledChanged(object sender, System.EventArgs e)
		{
			// Only the server-assigned button is wired to this handler. The two radio buttons
			// switch each other, so its CheckedChanged fires whichever one the user picks.
			RecalcControls();
		}

		//-----------------------------------------------------------------------------

		public override void RecalcControls()
		{
			bool enable = !btnDHCP.Checked;
			edIPAddress.Enabled				= enable;
			edSubnetMask.Enabled			= enable;
			edDefaultGateway.Enabled		= enable;
			lblIPAddress.Enabled			= enable;
			lblSubnetMask.Enabled			= enable;
			lblGateway.Enabled				= enable;
		}

		//-----------------------------------------------------------------------------

		public override bool ReloadFromDialogData()
		{
			DialogDataTCPIP tcpDialogData	= (DialogDataTCPIP)dialogData;

			btnDHCP.Checked					= tcpDialogData.m_useDHCP;
			btnNoDHCP.Checked				= !tcpDialogData.m_useDHCP;
			edIPAddress.Text				= tcpDialogData.m_ipAddress.ToString();
			edSubnetMask.Text				= tcpDialogData.m_subNet.ToString();
			if(tcpDialogData.m_gateWay.Address != 0)
			{
				edDefaultGateway.Text		= tcpDialogData.m_gateWay.ToString();
			}
			else
			{
				edDefaultGateway.Text		= "";
			}

			return true;
		}

		//-----------------------------------------------------------------------------

		public override bool SaveToDialogData()
		{
			DialogDataTCPIP tcpDialogData = (DialogDataTCPIP)dialogData;

			// Each field is written back, and IsModified set, only when it differs from the stored
			// value. Saving unchanged controls leaves IsModified as it was.
			if(tcpDialogData.m_useDHCP != this.btnDHCP.Checked)
			{
				tcpDialogData.m_useDHCP = this.btnDHCP.Checked;
				tcpDialogData.IsModified = true;
			}

			// IPAddress.Parse throws a FormatException on text that is not an address. That leaves
			// this method early, with any earlier fields already saved.
			if(tcpDialogData.m_ipAddress.Address != IPAddress.Parse(edIPAddress.Text).Address)
			{
				tcpDialogData.m_ipAddress = IPAddress.Parse(edIPAddress.Text);
				tcpDialogData.IsModified = true;
			}

			if(tcpDialogData.m_subNet.Address != IPAddress.Parse(edSubnetMask.Text).Address)
			{
				tcpDialogData.m_subNet = IPAddress.Parse(edSubnetMask.Text);
				tcpDialogData.IsModified = true;
			}

			IPAddress gateWay = (edDefaultGateway.Text.Length != 0) ? IPAddress.Parse(edDefaultGateway.Text) : IPAddress.Any;
			if(tcpDialogData.m_gateWay.Address != gateWay.Address)
			{
				tcpDialogData.m_gateWay = gateWay;
				tcpDialogData.IsModified = true;
			}

			return true;
		}

	}
}

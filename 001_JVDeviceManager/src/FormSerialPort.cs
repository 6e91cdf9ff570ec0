/*
 * Shows the serial port settings (mode, baud rate, parity, stop bits and data bits) as five
 * drop-down lists, and writes changes back to the DialogDataSerialPort held by the base form. The
 * constructor first builds the controls, then loads the device configuration and preselects each
 * list from its stored string. Each selection change stores the chosen item text in a matching
 * m_Serial field. SaveToDialogData compares those fields with the dialog data, copies any
 * difference and flags the data as modified and needing a reboot.
 */
using System;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.Xml;

namespace JVDeviceManager
{
    public class FormSerialPort : FormBase
    {
        private Label lblCOMMode;
        private ComboBox cbCOMBaud;
        private Label lblCOMBaud;
        private ComboBox cbCOMParity;
        private Label lblCOMParity;
        private ComboBox cbCOMStopBit;
        private Label lblCOMStopBit;
        private Label lblCOMBitsByte;
        private ComboBox cbCOMBitsByte;
        private ComboBox cbCOMMode;
        private string m_SerialMode;
        private string m_SerialBaud;
        private string m_SerialParity;
        private string m_SerialStopBit;
        private string m_SerialBitsByte;

        public FormSerialPort() : base()
        {
            InitializeComponent();
            InternalInitializeComponent();
        }

        /// <summary>
        /// Must run after InitializeComponent, because it indexes into the Items lists built there,
        /// and each index here must match that Items.Add order. Setting SelectedItem raises
        /// SelectedIndexChanged, so the OnChange handlers rewrite the m_Serial fields with the same
        /// text. A value that matches no entry leaves that list unselected, and its field keeps the
        /// loaded string.
        /// </summary>
        private void InternalInitializeComponent()
        {
            DialogDataSerialPort dialogDataSerialPort = (DialogDataSerialPort)this.dialogData;
            dialogDataSerialPort.LoadConfigFromDevice();

            // Mode
            m_SerialMode = dialogDataSerialPort.m_SerialPortMode;
            if (m_SerialMode.CompareTo("RS-232") == 0)
            {
                cbCOMMode.SelectedItem = cbCOMMode.Items[0];
            }
            else if (m_SerialMode.CompareTo("RS-422") == 0)
            {
                cbCOMMode.SelectedItem = cbCOMMode.Items[1];
            }
            else if (m_SerialMode.CompareTo("RS-485") == 0)
            {
                cbCOMMode.SelectedItem = cbCOMMode.Items[2];
            }

            // Baud
            m_SerialBaud = dialogDataSerialPort.m_SerialPortBaud;
            if (m_SerialBaud.CompareTo("1200") == 0)
            {
                cbCOMBaud.SelectedItem = cbCOMBaud.Items[0];
            }
            else if (m_SerialBaud.CompareTo("2400") == 0)
            {
                cbCOMBaud.SelectedItem = cbCOMBaud.Items[1];
            }
            else if (m_SerialBaud.CompareTo("4800") == 0)
            {
                cbCOMBaud.SelectedItem = cbCOMBaud.Items[2];
            }
            else if (m_SerialBaud.CompareTo("9600") == 0)
            {
                cbCOMBaud.SelectedItem = cbCOMBaud.Items[3];
            }
            else if (m_SerialBaud.CompareTo("14400") == 0)
            {
                cbCOMBaud.SelectedItem = cbCOMBaud.Items[4];
            }
            else if (m_SerialBaud.CompareTo("19200") == 0)
            {
                cbCOMBaud.SelectedItem = cbCOMBaud.Items[5];
            }
            else if (m_SerialBaud.CompareTo("38400") == 0)
            {
                cbCOMBaud.SelectedItem = cbCOMBaud.Items[6];
            }
            else if (m_SerialBaud.CompareTo("57600") == 0)
            {
                cbCOMBaud.SelectedItem = cbCOMBaud.Items[7];
            }
            else if (m_SerialBaud.CompareTo("115200") == 0)
            {
                cbCOMBaud.SelectedItem = cbCOMBaud.Items[8];
            }
            // Parity
            m_SerialParity = dialogDataSerialPort.m_SerialPortParity;
            if (m_SerialParity.CompareTo("NOPARITY") == 0)
            {
                cbCOMParity.SelectedItem = cbCOMParity.Items[0];
            }
            else if (m_SerialParity.CompareTo("ODDPARITY") == 0)
            {
                cbCOMParity.SelectedItem = cbCOMParity.Items[1];
            }
            else if (m_SerialParity.CompareTo("EVENPARITY") == 0)
            {
                cbCOMParity.SelectedItem = cbCOMParity.Items[2];
            }
            else if (m_SerialParity.CompareTo("MARKPARITY") == 0)
            {
                cbCOMParity.SelectedItem = cbCOMParity.Items[3];
            }
            else if (m_SerialParity.CompareTo("SPACEPARITY") == 0)
            {
                cbCOMParity.SelectedItem = cbCOMParity.Items[4];
            }

            // Stopbit
            m_SerialStopBit = dialogDataSerialPort.m_SerialPortStopBit;
            if (m_SerialStopBit.CompareTo("ONESTOPBIT") == 0)
            {
                cbCOMStopBit.SelectedItem = cbCOMStopBit.Items[0];
            }
            else if (m_SerialStopBit.CompareTo("TWOSTOPBITS") == 0)
            {
                cbCOMStopBit.SelectedItem = cbCOMStopBit.Items[1];
            }

            // Bitsbyte
            m_SerialBitsByte = dialogDataSerialPort.m_SerialPortBitsByte;
            if (m_SerialBitsByte.CompareTo("5") == 0)
            {
                cbCOMBitsByte.SelectedItem = cbCOMBitsByte.Items[0];
            }
            else if (m_SerialBitsByte.CompareTo("6") == 0)
            {
                cbCOMBitsByte.SelectedItem = cbCOMBitsByte.Items[1];
            }
            else if (m_SerialBitsByte.CompareTo("7") == 0)
            {
                cbCOMBitsByte.SelectedItem = cbCOMBitsByte.Items[2];
            }
            else if (m_SerialBitsByte.CompareTo("8") == 0)
            {
                cbCOMBitsByte.SelectedItem = cbCOMBitsByte.Items[3];
            }

        }

        private void InitializeComponent()
        {
            this.lblCOMMode = new System.Windows.Forms.Label();
            this.cbCOMMode = new System.Windows.Forms.ComboBox();
            this.cbCOMBaud = new System.Windows.Forms.ComboBox();
            this.lblCOMBaud = new System.Windows.Forms.Label();
            this.cbCOMParity = new System.Windows.Forms.ComboBox();
            this.lblCOMParity = new System.Windows.Forms.Label();
            this.cbCOMStopBit = new System.Windows.Forms.ComboBox();
            this.lblCOMStopBit = new System.Windows.Forms.Label();
            this.lblCOMBitsByte = new System.Windows.Forms.Label();
            this.cbCOMBitsByte = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // lblCOMMode
            // 
            this.lblCOMMode.Location = new System.Drawing.Point(16, 10);
            this.lblCOMMode.Name = "lblCOMMode";
            this.lblCOMMode.Size = new System.Drawing.Size(113, 24);
            this.lblCOMMode.Text = "SerialPort Mode:";
            // 
            // cbCOMMode
            // 
            this.cbCOMMode.Items.Add("RS-232");
            this.cbCOMMode.Items.Add("RS-422");
            this.cbCOMMode.Items.Add("RS-485");
            this.cbCOMMode.Location = new System.Drawing.Point(151, 10);
            this.cbCOMMode.Name = "cbCOMMode";
            this.cbCOMMode.Size = new System.Drawing.Size(146, 23);
            this.cbCOMMode.TabIndex = 1;
            this.cbCOMMode.SelectedIndexChanged += new System.EventHandler(this.OnChangeMode);
            // 
            // cbCOMBaud
            // 
            this.cbCOMBaud.Items.Add("1200");
            this.cbCOMBaud.Items.Add("2400");
            this.cbCOMBaud.Items.Add("4800");
            this.cbCOMBaud.Items.Add("9600");
            this.cbCOMBaud.Items.Add("14400");
            this.cbCOMBaud.Items.Add("19200");
            this.cbCOMBaud.Items.Add("38400");
            this.cbCOMBaud.Items.Add("57600");
            this.cbCOMBaud.Items.Add("115200");
            this.cbCOMBaud.Location = new System.Drawing.Point(151, 46);
            this.cbCOMBaud.Name = "cbCOMBaud";
            this.cbCOMBaud.Size = new System.Drawing.Size(146, 23);
            this.cbCOMBaud.TabIndex = 3;
            this.cbCOMBaud.SelectedIndexChanged += new System.EventHandler(this.OnChangeBaud);
            // 
            // lblCOMBaud
            // 
            this.lblCOMBaud.Location = new System.Drawing.Point(16, 46);
            this.lblCOMBaud.Name = "lblCOMBaud";
            this.lblCOMBaud.Size = new System.Drawing.Size(114, 23);
            this.lblCOMBaud.Text = "Baudrate:";
            // 
            // cbCOMParity
            // 
            this.cbCOMParity.Items.Add("NOPARITY");
            this.cbCOMParity.Items.Add("ODDPARITY");
            this.cbCOMParity.Items.Add("EVENPARITY");
            this.cbCOMParity.Items.Add("MARKPARITY");
            this.cbCOMParity.Items.Add("SPACEPARITY");
            this.cbCOMParity.Location = new System.Drawing.Point(151, 82);
            this.cbCOMParity.Name = "cbCOMParity";
            this.cbCOMParity.Size = new System.Drawing.Size(146, 23);
            this.cbCOMParity.TabIndex = 5;
            this.cbCOMParity.SelectedIndexChanged += new System.EventHandler(this.OnChangeParity);
            // 
            // lblCOMParity
            // 
            this.lblCOMParity.Location = new System.Drawing.Point(16, 81);
            this.lblCOMParity.Name = "lblCOMParity";
            this.lblCOMParity.Size = new System.Drawing.Size(114, 23);
            this.lblCOMParity.Text = "Parity:";
            // 
            // cbCOMStopBit
            // 
            this.cbCOMStopBit.Items.Add("ONESTOPBIT");
            this.cbCOMStopBit.Items.Add("TWOSTOPBITS");
            this.cbCOMStopBit.Location = new System.Drawing.Point(151, 118);
            this.cbCOMStopBit.Name = "cbCOMStopBit";
            this.cbCOMStopBit.Size = new System.Drawing.Size(146, 23);
            this.cbCOMStopBit.TabIndex = 7;
            this.cbCOMStopBit.SelectedIndexChanged += new System.EventHandler(this.OnChangeStopBit);
            // 
            // lblCOMStopBit
            // 
            this.lblCOMStopBit.Location = new System.Drawing.Point(16, 116);
            this.lblCOMStopBit.Name = "lblCOMStopBit";
            this.lblCOMStopBit.Size = new System.Drawing.Size(114, 23);
            this.lblCOMStopBit.Text = "StopBit(s):";
            // 
            // lblCOMBitsByte
            // 
            this.lblCOMBitsByte.Location = new System.Drawing.Point(16, 151);
            this.lblCOMBitsByte.Name = "lblCOMBitsByte";
            this.lblCOMBitsByte.Size = new System.Drawing.Size(114, 23);
            this.lblCOMBitsByte.Text = "Bits/Byte:";
            // 
            // cbCOMBitsByte
            // 
            this.cbCOMBitsByte.Items.Add("5");
            this.cbCOMBitsByte.Items.Add("6");
            this.cbCOMBitsByte.Items.Add("7");
            this.cbCOMBitsByte.Items.Add("8");
            this.cbCOMBitsByte.Location = new System.Drawing.Point(151, 154);
            this.cbCOMBitsByte.Name = "cbCOMBitsByte";
            this.cbCOMBitsByte.Size = new System.Drawing.Size(146, 23);
            this.cbCOMBitsByte.TabIndex = 10;
            this.cbCOMBitsByte.SelectedIndexChanged += new System.EventHandler(this.OnChangeBitsByte);
            // 
            // FormSerialPort
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(318, 215);
            this.Controls.Add(this.cbCOMBitsByte);
            this.Controls.Add(this.lblCOMBitsByte);
            this.Controls.Add(this.lblCOMStopBit);
            this.Controls.Add(this.cbCOMStopBit);
            this.Controls.Add(this.lblCOMParity);
            this.Controls.Add(this.cbCOMParity);
            this.Controls.Add(this.lblCOMBaud);
            this.Controls.Add(this.cbCOMBaud);
            this.Controls.Add(this.cbCOMMode);
            this.Controls.Add(this.lblCOMMode);
            this.Name = "FormSerialPort";
            this.Text = "SerialPort";
            this.ResumeLayout(false);
        }

        public override DialogData CreateDialogData()
        {
            return (new DialogDataSerialPort());
        }

        public override bool SetVisibilityInApp(XmlDocument configDoc)
        {
            // Parse all configured features:
            XmlNodeList nodeFeatures = configDoc.SelectNodes("JVDeviceInfo/Features/Feature");
            if (nodeFeatures != null)
            {
                foreach (XmlNode node in nodeFeatures)
                {
                    // Compares the attribute text with the SERIAL_PORT enum value written as a
                    // decimal string. The first matching node decides visibility; if no node
                    // matches, VisibleInList keeps its previous value.
                    if (node.Attributes["Index"].InnerText == ((int)JVDeviceFeature.SERIAL_PORT).ToString())
                    {
                        if (int.Parse(node.Attributes["Enabled"].InnerText) == 1)
                        {
                            VisibleInList = true;
                        }
                        else
                        {
                            VisibleInList = false;
                        }
                        break;
                    }
                }
            }

            return base.SetVisibilityInApp(configDoc);
        }

        /// <summary>
        /// Every field that differs also sets MustReboot, and the method returns true whatever
        /// changed.
        /// </summary>
        public override bool SaveToDialogData()
        {
            DialogDataSerialPort sp = (DialogDataSerialPort)dialogData;

            if (sp.m_SerialPortMode.CompareTo(m_SerialMode) != 0)
            {
                sp.m_SerialPortMode = m_SerialMode;
                sp.IsModified = true;
                sp.MustReboot = true;
            }

            if (sp.m_SerialPortBaud.CompareTo(m_SerialBaud) != 0)
            {
                sp.m_SerialPortBaud = m_SerialBaud;
                sp.IsModified = true;
                sp.MustReboot = true;
            }

            if (sp.m_SerialPortParity.CompareTo(m_SerialParity) != 0)
            {
                sp.m_SerialPortParity = m_SerialParity;
                sp.IsModified = true;
                sp.MustReboot = true;
            }

            if (sp.m_SerialPortStopBit.CompareTo(m_SerialStopBit) != 0)
            {
                sp.m_SerialPortStopBit = m_SerialStopBit;
                sp.IsModified = true;
                sp.MustReboot = true;
            }

            if (sp.m_SerialPortBitsByte.CompareTo(m_SerialBitsByte) != 0)
            {
                sp.m_SerialPortBitsByte = m_SerialBitsByte;
                sp.IsModified = true;
                sp.MustReboot = true;
            }

            return true;
        }

        // EventHandler
        private void OnChangeMode(object sender, EventArgs e)
        {
            m_SerialMode = (string)((ComboBox)sender).SelectedItem;
        }

        private void OnChangeBaud(object sender, EventArgs e)
        {
            m_SerialBaud = (string)((ComboBox)sender).SelectedItem;
        }

        private void OnChangeParity(object sender, EventArgs e)
        {
            m_SerialParity = (string)((ComboBox)sender).SelectedItem;
        }

        private void OnChangeStopBit(object sender, EventArgs e)
        {
            m_SerialStopBit = (string)((ComboBox)sender).SelectedItem;
        }

        private void OnChangeBitsByte(object sender, EventArgs e)
        {
            m_SerialBitsByte = (string)((ComboBox)sender).SelectedItem;
        }

    }
}

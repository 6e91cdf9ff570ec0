/*
 * Shows a fixed-size dialog with a message label and OK and Cancel buttons, and returns OK or
 * Cancel as its DialogResult. Callers set Caption and Message before showing it. On load the form
 * is sized to screen-based limits, SetOptimumSize shrinks it around the label and the measured
 * caption width, and CenterForm places it in the working area. The caption font comes from the
 * system non-client metrics through SystemParametersInfo in coredll.dll, with Arial 10 as the
 * fallback. The Escape and Cancel keys behave like the Cancel button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace JVDeviceManager
{
    public class JVMessageBoxForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private JVButton btnOK;
        private JVButton btnCancel;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.MainMenu mainMenu1;

        private const int LEFT_PADDING = 12;
        private const int RIGHT_PADDING = 12;
        private const int TOP_PADDING = 12;
        private const int BOTTOM_PADDING = 12;

        private const int BUTTON_LEFT_PADDING = 4;
        private const int BUTTON_RIGHT_PADDING = 4;
        private const int BUTTON_TOP_PADDING = 4;
        private const int BUTTON_BOTTOM_PADDING = 4;

        private const int MIN_BUTTON_HEIGHT = 23;
        private const int MIN_BUTTON_WIDTH = 74;

        private const int ITEM_PADDING = 10;
        private const int ICON_MESSAGE_PADDING = 15;
        private const int BUTTON_PADDING = 5;

        private const int IMAGE_INDEX_EXCLAMATION = 0;
        private const int IMAGE_INDEX_QUESTION = 1;
        private const int IMAGE_INDEX_STOP = 2;
        private const int IMAGE_INDEX_INFORMATION = 3;

        private const int SPI_GETNONCLIENTMETRICS = 41;     // Requests sizes and handles 
                                                            // of non-client areas such as 
                                                            // caption buttons or menus. 
        private const int LF_FACESIZE = 32;                 // Maximum font facename length.
        private const int SC_CLOSE = 0xF060;
        private const int MF_BYCOMMAND = 0x00000000;
        private const int MF_GRAYED = 0x00000001;
        private const int MF_ENABLED = 0x00000000;


        /// <summary>
        /// SetLastError allows Marshal.GetLastWin32Error to read the failure code after a false
        /// return.
        /// </summary>
        [DllImport("coredll.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool SystemParametersInfo(int uiAction, int uiParam,
            ref NONCLIENTMETRICS ncMetrics, int fWinIni);

        [DllImport("coredll.dll", CharSet = CharSet.Auto)]
        static extern IntPtr GetSystemMenu(
            IntPtr hWnd,
            bool bRevert
        );

        [DllImport("coredll.dll", CharSet = CharSet.Auto)]
        static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem,
            uint uEnable);


        /// <summary>
        /// The Message and Caption setters keep these fields alongside lblMessage.Text and
        /// Form.Text.
        /// </summary>
        private string m_message;
        private string m_caption;


        private int m_maxLayoutWidth;
        private int m_maxLayoutHeight;
        /// <summary>
        /// Limits set in the constructor: OnLoad uses both as the starting form size, and
        /// SetOptimumSize clamps to them.
        /// </summary>
        private int m_maxWidth;
        private int m_maxHeight;

        #region Windows Form Designer generated code
        public JVMessageBoxForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // KeyPreview sends keys to the form's KeyDown handler before the focused button gets
            // them, so Escape works from any control.
            this.KeyPreview = true;
            this.KeyDown += new KeyEventHandler(JVMessageBoxForm_KeyDown);

            // Example: a 480-pixel-wide working area gives 432, and an 800-pixel one gives 720,
            // which is then capped at 500; the height gets no cap.
            m_maxWidth = (int)(Screen.PrimaryScreen.WorkingArea.Width * 0.9); // 90%

            if (m_maxWidth > 500)
                m_maxWidth = 500;

            m_maxHeight = (int)(Screen.PrimaryScreen.WorkingArea.Height * 0.9); // 90%

            // Need not set MessageBox.Icon properties
            // because we're not showing system icon.
        }

        private void JVMessageBoxForm_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                case Keys.Cancel:
                    // Closes the dialog exactly as the Cancel button does, so ShowDialog returns
                    // DialogResult.Cancel.
                    this.btnCancel_Click(sender, e);
                    e.Handled = true;
                    break;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Starting at the maximum size lets SetOptimumSize measure the border and title bar
            // before it shrinks the form.
            this.Size = new Size(m_maxWidth, m_maxHeight);

            m_maxLayoutWidth = this.ClientSize.Width - LEFT_PADDING - RIGHT_PADDING;
            m_maxLayoutHeight = this.ClientSize.Height - TOP_PADDING - BOTTOM_PADDING;

            SetOptimumSize();
            LayoutControls();

            // Runs after sizing because the centring uses the final Width and Height.
            CenterForm();
            base.OnLoad(e);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // ShowDialog returns this value once Close ends the modal loop.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }



        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }


        #endregion



        private void SetOptimumSize()
        {
            // 원하는 메시지 박스의 크기를 구합니다.    
            // The size of the border and title bar around the client area.
            int nonClientWidth = this.Width - this.ClientSize.Width;
            int nonClientHeight = this.Height - this.ClientSize.Height;

            // Set optimal Client size.    
            int messageWidth = this.lblMessage.Width;

            // 177 equals the Cancel button's right edge, 91 + 74 = 165, plus the 12-pixel right
            // padding.
            int minMsgGroupWidth = 177; // 아이콘 + 여백 (11px 이상)    

            //원하는 폭을 길이가 긴 문자로 정의 합니다.    
            int captionWidth = GetCaptionSize().Width;
            int optimalWidth = Math.Max(messageWidth, minMsgGroupWidth);
            // Example: a label width of 273 and a 6-pixel border give 12 + 273 + 12 + 6 = 303; a
            // wider measured caption replaces this value.
            int optimalClientWidth = LEFT_PADDING + optimalWidth + RIGHT_PADDING + nonClientWidth;
            if (optimalClientWidth < captionWidth)
                optimalClientWidth = captionWidth;

            //원하는 높이를 문자 높이로 합니다.    
            int optimalClientHeight = TOP_PADDING + this.lblMessage.Height + MIN_BUTTON_HEIGHT + BOTTOM_PADDING + nonClientHeight;

            //실제로 윈도우에 출력되는 높이가 최대의 높이를 넘어셨다면 글에ㅏ스를 잘라냄    
            if (optimalClientHeight > m_maxHeight)
            {
                //텍스트 박스의 폭을 초과한 부분만큼 줄인다.    
                this.lblMessage.Height = this.lblMessage.Height - (optimalClientHeight - m_maxHeight);
            }

            // 최종적으로 구한 클라이언트 사이즈를 보정해 최대 높이, 폭을 구함.    
            int maxHeight = Math.Min(optimalClientHeight, m_maxHeight);
            // Example: a label height of 50 and a 26-pixel border give a height of 12 + 50 + 23 +
            // 12 + 26 = 123, which stays under a 432 limit; when the sum goes over the limit, the
            // label is first shortened by the excess.
            int maxWidth = Math.Min(optimalClientWidth, m_maxWidth);
            // Only the width set here lasts, because the next statement fixes the height at 130.
            this.Size = new Size(maxWidth, maxHeight);

            // If the form has close button, change the form size
            // to a bit bigger because otherwise form height is too small to conatin all control
            // due to caption bar of the form.
            this.Size = new Size(this.Size.Width, 130);
        }

        private void LayoutControls()
        {
        }

        private Size GetCaptionSize()
        {
            // A null font from a failed system query falls back to Arial 10, and the using block
            // disposes either font after measuring.
            Font font = GetCaptionFont();
            if (font == null)
                font = new Font("Arial", 10, FontStyle.Regular);
            SizeF size;
            using (Graphics graphics = CreateGraphics())
            using (font)
                size = graphics.MeasureString(this.Text, font);
            // To include left and right button size
            size.Width += 12 + 12;
            // Example: a caption measuring 150.6 pixels becomes 174.6 with the 24 pixels of
            // margin, and ToSize truncates that to 174.
            return size.ToSize();
        }


        /// <summary>
        /// Get the caption(title) font by calling platform API.
        /// </summary>
        private Font GetCaptionFont()
        {
            NONCLIENTMETRICS ncm = new NONCLIENTMETRICS();

            // cbSize must hold the marshalled structure size before the call, because
            // SystemParametersInfo checks it for this request.
            ncm.cbSize = Marshal.SizeOf(typeof(NONCLIENTMETRICS));

            try
            {
                bool bFlag = SystemParametersInfo
                    (SPI_GETNONCLIENTMETRICS, ncm.cbSize,
                    ref ncm, 0);
                // A false return and any exception both give null, which GetCaptionSize replaces
                // with its fallback font.
                if (bFlag == true)
                {
                    LOGFONT lf = ncm.lfCaptionFont;
                    return Font.FromLogFont(lf);
                }
                else
                {
                    Marshal.GetLastWin32Error();
                    return null;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        private void CenterForm()
        {
            int x, y;

            Rectangle screenRect = Screen.PrimaryScreen.WorkingArea;

            // Centred within the working area, which need not start at 0,0.
            x = screenRect.X + (screenRect.Width - this.Width) / 2;
            y = screenRect.Y + (screenRect.Height - this.Height) / 2;
            this.Location = new Point(x, y);
        }

        /// <summary>
        /// Sequential layout must follow the native LOGFONT field order, because
        /// SystemParametersInfo fills the structure in place; lfFaceName is marshalled as an inline
        /// buffer of LF_FACESIZE characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct LOGFONT
        {
            public int lfHeight;
            public int lfWidth;
            public int lfEscapement;
            public int lfOrientation;
            public int lfWeight;
            public byte lfItalic;
            public byte lfUnderline;
            public byte lfStrikeOut;
            public byte lfCharSet;
            public byte lfOutPrecision;
            public byte lfClipPrecision;
            public byte lfQuality;
            public byte lfPitchAndFamily;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = LF_FACESIZE)]
            public string lfFaceName;
        }

        /// <summary>
        /// Holds five LOGFONT values inline, so the size reported by Marshal.SizeOf depends on
        /// LOGFONT's layout and CharSet.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct NONCLIENTMETRICS
        {
            public int cbSize; //size of the structure in bytes    
            public int iBorderWidth; // border thickness    
            public int iScrollWidth; // scroll-bar arrow width    
            public int iScrollHeight; // scroll-bar arrow height    
            public int iCaptionWidth; // width of caption-bar buttons    
            public int iCaptionHeight; // height of caption-bar buttons    
            public LOGFONT lfCaptionFont; // caption-bar font    
            public int iSmCaptionWidth; // width of small caption-bar buttons    
            public int iSmCaptionHeight; // height of small caption-bar buttons    
            public LOGFONT lfSmCaptionFont; // small caption-bar font 
            public int iMenuWidth; // menu button width    
            public int iMenuHeight; // menu button height    
            public LOGFONT lfMenuFont; // menu font    
            public LOGFONT lfStatusFont; // status-bar font    
            public LOGFONT lfMessageFont; // message-box font
        }


        /// <summary>
        /// Both buttons sit at y 74 in a client area 100 high, so 74 + 23 = 97 leaves 3 pixels
        /// below them; Bottom and Left anchoring keeps that gap when the form is resized.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.btnOK = new JVButton();
            this.btnCancel = new JVButton();
            this.lblMessage = new System.Windows.Forms.Label();
 

            this.SuspendLayout();

            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Bottom|AnchorStyles.Left;
            this.btnOK.Location = new System.Drawing.Point(12, 74);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(74, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "&OK";
            this.btnOK.Click += new EventHandler(btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnCancel.Location = new System.Drawing.Point(91, 74);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(74, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.Click += new EventHandler(btnCancel_Click);

            this.lblMessage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lblMessage.Location = new System.Drawing.Point(12, 12);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(273, 50);


            //
            // JVMessageBoxForm
            //
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(298, 100);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "JVMessageBoxForm";

            this.ResumeLayout(false);
        }

        #region Control Properties

        public string Message
        {
            get
            {
                return m_message;
            }
            set
            {
                m_message = value;
                // Copies the text into lblMessage, which is what the dialog displays.
                lblMessage.Text = value;
            }
        }

        public string Caption
        {
            get
            {
                return m_caption;
            }
            set
            {
                m_caption = value;
                // Form.Text is the title text that GetCaptionSize measures, so Caption must be set
                // before the form loads for the width to account for it.
                this.Text = m_caption;
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // Disposes the designer container if one exists, then lets Form dispose its child
                // controls.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }

}

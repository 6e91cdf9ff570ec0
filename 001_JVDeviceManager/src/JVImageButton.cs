/*
 * Draws a small image button, 21 by 21 by default, through an off-screen bitmap. Mouse down and up
 * set a pushed flag that changes the fill colour, shifts the image one pixel and swaps the raised
 * bevel for a sunken one. The Enabled state chooses between two images, and focus adds a dotted
 * rectangle. Each of these state changes calls Invalidate so that OnPaint redraws from the current
 * state. Enter or Space raises Click, and an Enter action from the rotary encoder manager becomes
 * Space key events.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml.Serialization;

namespace JVDeviceManager
{
    public class JVImageButton : Control
    {
        /// <summary>
        /// Drawn centred while the control is enabled, with its top-left pixel colour made
        /// transparent.
        /// </summary>
        private Image image; 
	    /// <summary>
	    /// Drawn instead of image while disabled, with the same centring and colour key.
	    /// </summary>
	    private Image greyImage; 
        /// <summary>
        /// True from OnMouseDown until OnMouseUp; OnPaint reads it for the fill colour, the image
        /// offset and the bevel style.
        /// </summary>
        private bool bPushed;
        /// <summary>
        /// Kept between paints and recreated only when ClientSize changes; each frame is built here
        /// and copied to the screen in one DrawImage call.
        /// </summary>
        private Bitmap m_bmpOffscreen;

        /// <summary> 
        /// 로터리 이벤트 관리자 참조 
        /// </summary> 
        protected RotaryEncoderManager m_rotMgr;
        /// <summary> 
        /// Constructor 
        /// </summary> 
        public JVImageButton()
        {
            // The manager receives this control and null, and processRotaryEncoder is hooked to
            // its event, so its actions reach the handler below.
            m_rotMgr = new RotaryEncoderManager(this, null);
            m_rotMgr.processRotaryEncoder += new RotaryEncoderManager.ProcessRotaryEncoderEventHandler(processRotaryEncoder);

            // 이 호출은 Windows Form Designer에 필요합니다. 
            InitializeComponent();
            bPushed = false;

            this.Size = new System.Drawing.Size(21, 21);



        }

        /// <summary> 
        /// Initialize component 
        /// </summary> 
        private void InitializeComponent()
        {
        }

        public Image Image { get { return image; } set { image = value; } }
        public Image GreyImage { get { return greyImage; } set { greyImage = value; } }


        /// <summary> 
        /// 로터리 입력을 처리합니다. 
        /// </summary> 
        /// <param name="sender">RotaryEncoderManager 형태의 발신자</param> 
        /// <param name="e">로터리 이벤트 파라메터</param> 
        protected virtual bool processRotaryEncoder(object sender, ProcessRotaryEncoderEventArgs e)
        {
            // 회전식 투척 동작에 따라 업무를 수행합니다. 
            switch (e.Action)
            {
                // Enter sends two Space key events through RotaryEncoderManager.keybd_event and
                // returns true to mark the action handled; Space is one of the keys OnKeyDown
                // turns into a Click.
                case RotaryEncoderManager.action.Enter:

                    // 처리 다운 
                    RotaryEncoderManager.keybd_event((byte)Keys.Space, 0, 4, 0);

                    // 처리 
                    RotaryEncoderManager.keybd_event((byte)Keys.Space, 0, 6, 0);

                    return true;

                default:

                    break;
            }

            return false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The buffer is made at the first paint's client size and made again after a resize.
            if (m_bmpOffscreen == null || m_bmpOffscreen.Size != ClientSize)
            {
                if (m_bmpOffscreen != null)
                    m_bmpOffscreen.Dispose();
                m_bmpOffscreen = new Bitmap(ClientSize.Width, ClientSize.Height);
            }

            Graphics offScreenGraphic = Graphics.FromImage(m_bmpOffscreen);
            offScreenGraphic.Clear(this.BackColor);

            Rectangle imageRect;

            Brush brush;

            if (!bPushed)
            {
                // When not pushed, the face takes the parent's background colour, so the control
                // needs a Parent at paint time.
                brush = new SolidBrush(this.Parent.BackColor);
            }
            else brush = new SolidBrush(Color.LightGray);
            offScreenGraphic.FillRectangle(brush, this.ClientRectangle);//윈도우바탕 칠하기
            brush.Dispose();
            if (this.Enabled)
            {
                if (image != null)
                {
                    // Integer centring: a 21-pixel control with a 16-pixel image gives left = (21
                    // - 16) / 2 = 2, or 3 when pushed.
                    int left = (this.Width - image.Width) / 2;
                    int top = (this.Height - image.Height) / 2;

                    if (!bPushed)
                        imageRect = new Rectangle(left, top, image.Width, image.Height);
                    else imageRect = new Rectangle(left + 1, top + 1, image.Width, image.Height);
					ImageAttributes ia = new ImageAttributes();
					// The colour of the image's top-left pixel is keyed out as transparent;
					// BackgroundImageColor copies the image on each of these two calls.
					ia.SetColorKey(BackgroundImageColor(image), BackgroundImageColor(image));
                    offScreenGraphic.DrawImage(image, imageRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, ia);
                    ia.Dispose();
                }
            }
            else
            {
				if (greyImage != null)
				{
					int left = (this.Width - greyImage.Width) / 2;
					int top = (this.Height - greyImage.Height) / 2;

					if (!bPushed)
						imageRect = new Rectangle(left, top, greyImage.Width, greyImage.Height);
					else imageRect = new Rectangle(left + 1, top + 1, greyImage.Width, greyImage.Height);
                    ImageAttributes ia = new ImageAttributes();
                    ia.SetColorKey(BackgroundImageColor(greyImage), BackgroundImageColor(greyImage));
                    offScreenGraphic.DrawImage(greyImage, imageRect, 0, 0, greyImage.Width, greyImage.Height, GraphicsUnit.Pixel, ia);
                    ia.Dispose();
				}
            }

            Rectangle r = this.ClientRectangle;
            // Shrinking by one puts Right and Bottom on the last pixel: for a 21 by 21 control
            // r.Right becomes 20, because 21 lies outside the client area.
            r.Width -= 1;
            r.Height -= 1;

            if (!bPushed)
            {
                // Raised look: a black right edge, a dark gray frame one pixel narrower and light
                // gray highlights inside the top and left.
                offScreenGraphic.DrawLine(Pens.Black, r.Right, r.Top, r.Right, r.Bottom);
                r.Width -= 1;
                offScreenGraphic.DrawRectangle(Pens.DarkGray, r);
                offScreenGraphic.DrawLine(Pens.LightGray, r.Left + 1, r.Top + 1, r.Left + 1, r.Bottom - 1);
                offScreenGraphic.DrawLine(Pens.LightGray, r.Left + 1, r.Top + 1, r.Right - 1, r.Top + 1);



            }
            else
            {
                // Sunken look: doubled black top and left edges, a white right edge and light gray
                // inner bottom and right edges.
                offScreenGraphic.DrawLine(Pens.Black, r.Left, r.Top, r.Right, r.Top);
                offScreenGraphic.DrawLine(Pens.Black, r.Left, r.Top + 1, r.Right - 1, r.Top + 1);
                offScreenGraphic.DrawLine(Pens.Black, r.Left, r.Top, r.Left, r.Bottom);
                offScreenGraphic.DrawLine(Pens.Black, r.Left + 1, r.Top, r.Left + 1, r.Bottom - 1);
                offScreenGraphic.DrawLine(Pens.White, r.Right, r.Top, r.Right, r.Bottom);
                offScreenGraphic.DrawLine(Pens.LightGray, r.Left + 1, r.Bottom, r.Right - 1, r.Bottom);
                offScreenGraphic.DrawLine(Pens.LightGray, r.Right - 1, r.Top + 1, r.Right - 1, r.Bottom);
            }

            if (this.Focused)
            {
                // The focus rectangle depends on the state: unpushed 21 by 21 gives r = (0, 0, 19,
                // 20), and after Inflate that becomes (3, 3, 13, 14).
                r.Inflate(-3, -3);
                Pen focusPen = new Pen(Color.Black);
                focusPen.DashStyle = DashStyle.Dot;
                offScreenGraphic.DrawRectangle(focusPen, r);
                focusPen.Dispose();
            }



            e.Graphics.DrawImage(m_bmpOffscreen, 0, 0);
            offScreenGraphic.Dispose();
            // Runs after the buffer is copied, so Paint handlers draw on top of the button.
            base.OnPaint(e);
        }

        /// <summary>
        /// Left empty so the background is not erased separately; OnPaint covers every pixel from
        /// the buffer.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {

        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            bPushed = true;
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            bPushed = false;
            Invalidate();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);

            // Repaints to add or remove the focus rectangle.
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);

            Invalidate();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);

            // Repaints to switch between image and greyImage.
            Invalidate();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            Keys key = e.KeyCode;
            if (key == Keys.Enter || key == Keys.Space)
            {
                // Enter and Space raise Click and are marked handled before the base handler runs.
                OnClick(e);
                e.Handled = true;
            }

            base.OnKeyDown(e);
        }

        private Color BackgroundImageColor(Image image)
        {
            // Copying into a Bitmap allows GetPixel on any Image; the copy is disposed as soon as
            // the colour is read.
            using (Bitmap bitmap = new Bitmap(image))
                return bitmap.GetPixel(0, 0);
        }


    }
}

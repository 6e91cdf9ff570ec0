/*
 * Applies the button's scheme to a check box: Enter typed on the keyboard or the encoder's Enter
 * action injects Space key events through keybd_event, and Space is the key a check box toggles on
 * by default. A RotaryEncoderManager bound to this control is created in the constructor and
 * reports actions to processRotaryEncoder.
 */
using System;
using System.Windows.Forms;

namespace JVDeviceManager
{
    public class JVCheckBox : CheckBox
    {
        protected RotaryEncoderManager m_rotMgr;

        public JVCheckBox()
        {
            m_rotMgr = new RotaryEncoderManager(this, null);
            m_rotMgr.processRotaryEncoder += new RotaryEncoderManager.ProcessRotaryEncoderEventHandler(processRotaryEncoder);
        }

        /// <summary>
        /// Injects the Space events before passing Enter on to the base handler, so the base class
        /// still sees the original key.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                RotaryEncoderManager.keybd_event((byte)Keys.Space, 0, 4, 0);
                RotaryEncoderManager.keybd_event((byte)Keys.Space, 0, 6, 0);
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Only Enter is acted on and reported with true; the remaining actions return false
        /// without touching the check box.
        /// </summary>
        protected virtual bool processRotaryEncoder(object sender, ProcessRotaryEncoderEventArgs e)
        {
            switch (e.Action)
            {
                case RotaryEncoderManager.action.Enter:
                    RotaryEncoderManager.keybd_event((byte)Keys.Space, 0, 4, 0);
                    RotaryEncoderManager.keybd_event((byte)Keys.Space, 0, 6, 0);
                    return true;
                case RotaryEncoderManager.action.Left:
                    break;
                case RotaryEncoderManager.action.Right:
                    break;
                case RotaryEncoderManager.action.EnterInput:
                    break;
                case RotaryEncoderManager.action.ValueDown:
                    break;
                case RotaryEncoderManager.action.ValueUp:
                    break;
                case RotaryEncoderManager.action.OK:
                    break;
                case RotaryEncoderManager.action.Cancel:
                    break;
                case RotaryEncoderManager.action.TimeOut:
                    break;
                default:
                    break;
            }
            return false;
        }
    }
}

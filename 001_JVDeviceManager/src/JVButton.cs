/*
 * Gives a Windows Forms button two ways to be pressed without a mouse: an Enter key press and the
 * Enter action from a RotaryEncoderManager both inject Space key events through keybd_event. The
 * manager is created in the constructor, bound to this control, and calls processRotaryEncoder
 * back for each action.
 */
using System;
using System.Windows.Forms;

namespace JVDeviceManager
{
    public class JVButton : Button
    {
        protected RotaryEncoderManager m_rotMgr;

        public JVButton()
        {
            // The pages' buttons are 20 pixels high, in which Mono draws no text in its default font.
            Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8F);
            // Each button owns its own manager, and processRotaryEncoder is reached only through
            // the subscription on the next line.
            m_rotMgr = new RotaryEncoderManager(this, null);
            m_rotMgr.processRotaryEncoder += new RotaryEncoderManager.ProcessRotaryEncoderEventHandler(processRotaryEncoder);
        }

        /// <summary>
        /// Acts only on Enter, by sending two Space events and returning true; every other action,
        /// listed or not, falls through to return false.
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

        /// <summary>
        /// Enter is not swallowed: the two Space events are sent and then the base class still
        /// receives the original Enter key down.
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

    }
}

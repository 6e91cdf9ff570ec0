/*
 * Lets the rotary encoder move between radio buttons by injecting arrow-key events with
 * keybd_event. Input mode is marked with a salmon background, which LeaveInput replaces with the
 * parent's colour. A RotaryEncoderManager created in the constructor reports actions to
 * processRotaryEncoder.
 */
using System;
using System.Windows.Forms;

namespace JVDeviceManager
{
    public class JVRadioButton : RadioButton
    {
        protected RotaryEncoderManager m_rotMgr;

        public JVRadioButton()
        {
            m_rotMgr = new RotaryEncoderManager(this, null);
            m_rotMgr.processRotaryEncoder += new RotaryEncoderManager.ProcessRotaryEncoderEventHandler(processRotaryEncoder);
        }

        /// <summary>
        /// Returns true only for ValueDown and ValueUp, after sending the arrow key; every other
        /// action returns false.
        /// </summary>
        protected virtual bool processRotaryEncoder(object sender,ProcessRotaryEncoderEventArgs e)
        {
            switch (e.Action)
            {
                case RotaryEncoderManager.action.EnterInput:
                    BackColor = System.Drawing.Color.Salmon;
                    break;
                case RotaryEncoderManager.action.LeaveInput:
                    // Needs a Parent when LeaveInput arrives; the button then takes its
                    // container's colour.
                    BackColor = Parent.BackColor;
                    break;
                case RotaryEncoderManager.action.ValueDown:
                    // ValueDown sends the up arrow and ValueUp the down arrow, so turning down
                    // selects the button above.
                    RotaryEncoderManager.keybd_event((byte)Keys.Up, 0, 4, 0);
                    RotaryEncoderManager.keybd_event((byte)Keys.Up, 0, 6, 0);
                    return true;
                case RotaryEncoderManager.action.ValueUp:
                    RotaryEncoderManager.keybd_event((byte)Keys.Down, 0, 4, 0);
                    RotaryEncoderManager.keybd_event((byte)Keys.Down, 0, 6, 0);
                    return true;
                case RotaryEncoderManager.action.Left:
                    break;
                case RotaryEncoderManager.action.Right:
                    break;
                case RotaryEncoderManager.action.Enter:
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

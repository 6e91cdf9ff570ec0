/*
 * Lets a combo box be edited with the rotary encoder. Entering input mode tints it salmon and
 * remembers its Text, value steps send Left or Right arrow events to the focused control, and
 * Cancel puts the remembered Text back. A RotaryEncoderManager created in the constructor delivers
 * the actions to processRotaryEncoder, which subclasses can override.
 */
using System;
using System.Windows.Forms;

namespace JVDeviceManager
{
    public class JVComboBox : ComboBox
    {
        protected RotaryEncoderManager m_rotMgr;
        /// <summary>
        /// Snapshot of Text taken at EnterInput and written back on Cancel; it stays null until the
        /// first EnterInput.
        /// </summary>
        protected string m_oldValue;

        public JVComboBox()
        {
            m_rotMgr = new RotaryEncoderManager(this, null);
            m_rotMgr.processRotaryEncoder += new RotaryEncoderManager.ProcessRotaryEncoderEventHandler(processRotaryEncoder);
        }

        /// <summary>
        /// Returns false for every action, including those it handles. LeaveInput only resets the
        /// colour and leaves Text alone, so the edited value is kept.
        /// </summary>
        protected virtual bool processRotaryEncoder(object sender, ProcessRotaryEncoderEventArgs e)
        {
            switch (e.Action)
            {
                case RotaryEncoderManager.action.EnterInput:
                    BackColor = System.Drawing.Color.Salmon;
                    m_oldValue = Text;
                    break;
                case RotaryEncoderManager.action.LeaveInput:
                    BackColor = System.Drawing.Color.Empty;
                    break;
                case RotaryEncoderManager.action.ValueDown:
                    // ValueDown sends the left arrow and ValueUp the right arrow.
                    RotaryEncoderManager.keybd_event((byte)Keys.Left, 0, 4, 0);
                    RotaryEncoderManager.keybd_event((byte)Keys.Left, 0, 6, 0);
                    break;
                case RotaryEncoderManager.action.ValueUp:
                    RotaryEncoderManager.keybd_event((byte)Keys.Right, 0, 4, 0);
                    RotaryEncoderManager.keybd_event((byte)Keys.Right, 0, 6, 0);
                    break;
                // Restores the Text captured at the last EnterInput; BackColor is not changed
                // here.
                case RotaryEncoderManager.action.Cancel:
                    Text = m_oldValue;
                    break;
                case RotaryEncoderManager.action.Left:
                    break;
                case RotaryEncoderManager.action.Right:
                    break;
                case RotaryEncoderManager.action.Enter:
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

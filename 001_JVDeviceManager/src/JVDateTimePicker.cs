/*
 * Adapts a date-time picker to the rotary encoder: each ValueDown or ValueUp moves Value back or
 * forward by CurrentSpeed minutes, and an optional caption label is tinted salmon while input is
 * active. CurrentSpeed is not taken from the event arguments. It is written by subclasser_Message,
 * which watches the window's WM_KEYDOWN messages through a Subclasser that both constructors
 * attach to Handle. The speed used for a step is therefore the one carried by the most recent key
 * message with a matching code.
 */
using System;
using System.Windows.Forms;
using Common;

namespace JVDeviceManager
{
    public class JVDateTimePicker : DateTimePicker
    {
        protected RotaryEncoderManager m_rotMgr;
        private Label m_label;
        private Subclasser subclasser = new Subclasser();

        /// <summary>
        /// Leaves m_label null, so EnterInput and LeaveInput change no colours. Reading Handle here
        /// makes the control create its window during construction so the subclasser can attach to
        /// it.
        /// </summary>
        public JVDateTimePicker()
        {
            m_label = null;

            m_rotMgr = new RotaryEncoderManager(this, null);
            m_rotMgr.processRotaryEncoder += new RotaryEncoderManager.ProcessRotaryEncoderEventHandler(processRotaryEncoder);
            if (subclasser != null)
            {
                subclasser.AddWindow(Handle);
                subclasser.Message += new MessageEventHandler(subclasser_Message);
            }
        }
        /// <summary>
        /// For key codes 0x84 and 0x85, reads bits 16 to 23 of LParam as the speed; for example,
        /// LParam 0x00030000 gives 3. A value outside 1 to 5, such as 0 or 9, becomes 1. Other
        /// messages and key codes leave the speed unchanged.
        /// </summary>
        private void subclasser_Message(object source, MessageEventArgs args)
        {
            switch (args.Msg)
            {
                case WindowsMessages.WM_KEYDOWN:
                    switch ((int)args.WParam)
                    {
                        case 0x84:
                             m_rotMgr.CurrentSpeed = ((int)args.LParam >> 16) & 0xff;
                             if (m_rotMgr.CurrentSpeed < 1 || m_rotMgr.CurrentSpeed > 5)
                             {
                                 m_rotMgr.CurrentSpeed = 1;
                                 return;
                             }
                        break;
                        case 0x85:
                             m_rotMgr.CurrentSpeed = ((int)args.LParam >> 16) & 0xff;
                             if (m_rotMgr.CurrentSpeed < 1 || m_rotMgr.CurrentSpeed > 5)
                             {
                                 m_rotMgr.CurrentSpeed = 1;
                             }
                        break;
                    }
                    break;
            }
        }
        /// <summary>
        /// Same setup as the parameterless constructor, but keeps the label whose background marks
        /// input mode.
        /// </summary>
        public JVDateTimePicker(Label label)
        {
            m_label = label;

            m_rotMgr = new RotaryEncoderManager(this, null);
            m_rotMgr.processRotaryEncoder += new RotaryEncoderManager.ProcessRotaryEncoderEventHandler(processRotaryEncoder);
            if (subclasser != null)
            {
                subclasser.AddWindow(Handle);
                subclasser.Message += new MessageEventHandler(subclasser_Message);
            }
        }

        protected virtual bool processRotaryEncoder(object sender, ProcessRotaryEncoderEventArgs e)
        {
            switch (e.Action)
            {
                case RotaryEncoderManager.action.EnterInput:
                    if (m_label != null)
                    {
                        m_label.BackColor = System.Drawing.Color.Salmon;
                    }
                    break;
                case RotaryEncoderManager.action.LeaveInput:
                    if (m_label != null)
                    {
                        // Restores the label to its parent's colour, so the label needs a Parent
                        // by the time LeaveInput arrives.
                        m_label.BackColor = m_label.Parent.BackColor;
                    }
                    break;
                case RotaryEncoderManager.action.ValueDown:
                    // Example: with CurrentSpeed 5, a time of 10:30 becomes 10:25.
                    this.Value = this.Value.AddMinutes(-1 * m_rotMgr.CurrentSpeed);
                    break;
                case RotaryEncoderManager.action.ValueUp:
                    this.Value = this.Value.AddMinutes(m_rotMgr.CurrentSpeed);
                    break;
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

/*
 * Connects a NumericUpDown to the rotary encoder. EnterInput tints it and remembers the value,
 * ValueDown and ValueUp set Value from RotaryEncoderManager.CalculateNewValue, and Cancel restores
 * the remembered value. The manager's limits start at 0 and 255 and are replaced with the
 * control's Minimum and Maximum each time the control gets focus. CurrentSpeed is fed from
 * WM_KEYDOWN messages through a Subclasser attached to the window handle.
 */
using System;
using System.Windows.Forms;
using Common;

namespace JVDeviceManager
{
    public class JVNumericUpDown : NumericUpDown
    {
        protected RotaryEncoderManager m_rotMgr;
        /// <summary>
        /// Stored as a whole number, so a fractional value is cut toward zero: 12.7 is kept as 12.
        /// </summary>
        private long m_oldValue;
        private Subclasser subclasser = new Subclasser();

        public JVNumericUpDown()
        {
            m_rotMgr = new RotaryEncoderManager(this, null);
            m_rotMgr.processRotaryEncoder += new RotaryEncoderManager.ProcessRotaryEncoderEventHandler(processRotaryEncoder);
            // Initial limits that stand until the first OnGotFocus copies Minimum and Maximum.
            m_rotMgr.MinValue = 0;
            m_rotMgr.MaxValue = 255;
            if (subclasser != null)
            {
                subclasser.AddWindow(Handle);
                subclasser.Message += new MessageEventHandler(subclasser_Message);
            }
        }

        /// <summary>
        /// Takes bits 16 to 23 of LParam as the speed for key codes 0x84 and 0x85, and uses 1 for
        /// any result outside 1 to 5.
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
        /// Value is cast to long before CalculateNewValue, so each step works on the whole-number
        /// part. The result goes back through the NumericUpDown Value setter, which throws
        /// ArgumentOutOfRangeException for values outside Minimum..Maximum.
        /// </summary>
        protected virtual bool processRotaryEncoder(object sender, ProcessRotaryEncoderEventArgs e)
        {
            switch (e.Action)
            {
                case RotaryEncoderManager.action.EnterInput:
                    BackColor = System.Drawing.Color.Salmon;
                    m_oldValue = (long)Value;
                    break;
                case RotaryEncoderManager.action.LeaveInput:
                    BackColor = System.Drawing.Color.Empty;
                    break;
                case RotaryEncoderManager.action.ValueDown:
                    Value = m_rotMgr.CalculateNewValue(false, (long)Value, e.Speed);
                    break;
                case RotaryEncoderManager.action.ValueUp:
                    Value = m_rotMgr.CalculateNewValue(true, (long)Value, e.Speed);
                    break;
                case RotaryEncoderManager.action.Cancel:
                    Value = m_oldValue;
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

        /// <summary>
        /// Because the limits are refreshed only here, a change to Minimum or Maximum made while
        /// the control has focus reaches the manager at the next focus.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            m_rotMgr.MinValue = (long)Minimum;
            m_rotMgr.MaxValue = (long)Maximum;
            base.OnGotFocus(e);
        }

    }
}

/*
 * Lets a month calendar be stepped day by day with the rotary encoder. Each ValueDown or ValueUp
 * moves the selection by CurrentSpeed days, collapses it to a single day and bolds that day, so
 * the bold date marks the current position. CurrentSpeed is set by subclasser_Message from
 * WM_KEYDOWN messages, which a Subclasser attached to Handle in the constructor reports.
 * EnterInput bolds the current day and LeaveInput clears every bolded date.
 */
using System;
using System.Windows.Forms;
using Common;

namespace JVDeviceManager
{
    public class JVMonthCalendar : MonthCalendar
    {
        protected RotaryEncoderManager m_rotMgr;
        private Subclasser subclasser = new Subclasser();

        public JVMonthCalendar()
        {
            m_rotMgr = new RotaryEncoderManager(this, null);
            m_rotMgr.processRotaryEncoder += new RotaryEncoderManager.ProcessRotaryEncoderEventHandler(processRotaryEncoder);

            if (subclasser != null)
            {
                subclasser.AddWindow(Handle);
                subclasser.Message += new MessageEventHandler(subclasser_Message);
            }
        }

        /// <summary>
        /// Reads bits 16 to 23 of LParam for key codes 0x84 and 0x85. A byte of 2 gives two days
        /// per step, while anything outside 1 to 5 falls back to 1.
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
        /// Always returns false. Each assignment of a new array to BoldedDates replaces the earlier
        /// bolded dates, so at most one date is bold while input is active.
        /// </summary>
        protected virtual bool processRotaryEncoder(object sender, ProcessRotaryEncoderEventArgs e)
        {
            switch (e.Action)
            {
                case RotaryEncoderManager.action.EnterInput:
                    BoldedDates = new DateTime[1] { SelectionStart };
                    break;
                case RotaryEncoderManager.action.LeaveInput:
                    // An empty array removes all bolding, including dates bolded elsewhere.
                    BoldedDates = new DateTime[0];
                    break;
                case RotaryEncoderManager.action.ValueDown:
                    // Example: with CurrentSpeed 3, a selection starting on day 10 moves to day 7.
                    // SelectionEnd is then set to the same day, so no range survives a step.
                    SelectionStart = SelectionStart.AddDays(-1 * m_rotMgr.CurrentSpeed);
                    SelectionEnd = SelectionStart;
                    BoldedDates = new DateTime[1] { SelectionStart };
                    break;
                case RotaryEncoderManager.action.ValueUp:
                    SelectionStart = SelectionStart.AddDays(m_rotMgr.CurrentSpeed);
                    SelectionEnd = SelectionStart;
                    BoldedDates = new DateTime[1] { SelectionStart };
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

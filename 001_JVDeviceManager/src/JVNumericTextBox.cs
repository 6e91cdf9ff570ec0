/*
 * Turns a text box into a whole-number field bounded by Minimum and Maximum. Keyboard input is
 * filtered in two steps: OnKeyDown sets a flag for keys that are not digits, and OnKeyPress
 * discards the following character when the flag is set. The rotary encoder changes Value through
 * RotaryEncoderManager.CalculateNewValue and reports each step's speed through
 * CurrentSpeedChanged. A Subclasser on the window also feeds CurrentSpeed from WM_KEYDOWN
 * messages. Value and Text are kept in step: setting Value rewrites Text, and OnTextChanged parses
 * Text back into the stored value when it is in range.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Common;

namespace JVDeviceManager
{
    public class JVNumericTextBox : TextBox
    {
        /// <summary>
        /// Set by OnKeyDown and read by the OnKeyPress that follows it, so it only describes the
        /// latest key.
        /// </summary>
        private bool nonNumberEntered = false;
        protected RotaryEncoderManager m_rotMgr;
        /// <summary>
        /// Value at the last EnterInput, restored on Cancel.
        /// </summary>
        private long m_oldValue;
        private Subclasser subclasser = new Subclasser();

        /// <summary>
        /// Minimum and Maximum are set before m_rotMgr exists, which is why their setters check for
        /// null. Value = 0 passes the 0 to 100 check and writes "0" into Text.
        /// </summary>
        public JVNumericTextBox()
        {
            Minimum = 0;
            Maximum = 100;
            Value = 0;

            AcceptsReturn = false;
            AcceptsTab = false;
            Multiline = false;
            WordWrap = false;

            m_rotMgr = new RotaryEncoderManager(this, null);
            m_rotMgr.processRotaryEncoder += new RotaryEncoderManager.ProcessRotaryEncoderEventHandler(processRotaryEncoder);

            if (subclasser != null)
            {
                subclasser.AddWindow(Handle);
                subclasser.Message += new MessageEventHandler(subclasser_Message);
            }
        }

        /// <summary>
        /// For key codes 0x84 and 0x85, the speed is bits 16 to 23 of LParam; for example,
        /// 0x00040000 gives 4. A value outside 1 to 5 is replaced by 1.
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
        /// Flags every key outside the top-row and keypad digits except Backspace, then exempts F21
        /// to F23. Example: the letter A is flagged, NumPad7 is not.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            nonNumberEntered = false;

            if ((e.KeyCode < Keys.D0 || e.KeyCode > Keys.D9) &&
            // Handle non-numeric numberpad entries
                (e.KeyCode < Keys.NumPad0 || e.KeyCode > Keys.NumPad9) && e.KeyCode != Keys.Back)
            {
                nonNumberEntered = true;
            }

            if (e.KeyCode >= Keys.F21 && e.KeyCode <= Keys.F23)
            {
                nonNumberEntered = false;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Marking the event handled keeps the character out of the text; the base call still
        /// raises KeyPress to subscribers, who see Handled already set.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (nonNumberEntered == true)
            {
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }

        /// <summary>
        /// ValueDown and ValueUp pass the current Value and the step's speed to CalculateNewValue.
        /// The result is stored through the Value setter, which keeps it only inside
        /// Minimum..Maximum, and CurrentSpeedChanged is then raised with the same speed. Returns
        /// false for all actions.
        /// </summary>
        protected virtual bool processRotaryEncoder(object sender, ProcessRotaryEncoderEventArgs e)
        {
            switch (e.Action)
            {
                case RotaryEncoderManager.action.EnterInput:
                    BackColor = System.Drawing.Color.Salmon;
                    m_oldValue = Value;
                    break;
                case RotaryEncoderManager.action.LeaveInput:
                    BackColor = System.Drawing.Color.Empty;
                    break;
                case RotaryEncoderManager.action.ValueDown:
                    Value = m_rotMgr.CalculateNewValue(false, Value, e.Speed);
                    OnCurrentSpeedChanged(e.Speed);

                    break;
                case RotaryEncoderManager.action.ValueUp:
                    Value = m_rotMgr.CalculateNewValue(true, Value, e.Speed);
                    OnCurrentSpeedChanged(e.Speed);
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
        /// Assigns _Value rather than Value so that Text is not rewritten while the user types;
        /// going through Value would reformat the text, for example 007 to 7.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            try
            {
                // Text that does not parse, such as an empty box, or a number outside
                // Minimum..Maximum leaves _Value as it was.
                long value = long.Parse(Text);
                if (value >= Minimum && value <= Maximum)
                    _Value = value;
            }
            catch (Exception)
            {}
            base.OnTextChanged(e);
        }

        public delegate void OnCurrentSpeedChangedEventHandler(object sender,int speed);

        public event OnCurrentSpeedChangedEventHandler CurrentSpeedChanged;
        /// <summary>
        /// Raises CurrentSpeedChanged only when there are subscribers.
        /// </summary>
        public void OnCurrentSpeedChanged(int speed)
        {
            if (CurrentSpeedChanged != null)
            {
                CurrentSpeedChanged(this,speed);
            }
        }

        private long _Minimum;
        /// <summary>
        /// Also copied to the manager's MinValue once the manager exists.
        /// </summary>
        public long Minimum
        {
            get { return _Minimum; }
            set
            {
                _Minimum = value;
                if (m_rotMgr != null)
                {
                    m_rotMgr.MinValue = value;
                }
            }
        }
        private long _Maximum;
        /// <summary>
        /// Also copied to the manager's MaxValue once the manager exists.
        /// </summary>
        public long Maximum
        {
            get { return _Maximum; }
            set
            {
                _Maximum = value;
                if (m_rotMgr != null)
                {
                    m_rotMgr.MaxValue = value;
                }
            }
        }

        private long _Value;
        /// <summary>
        /// An out-of-range value is dropped, but Text is still rewritten from the stored value.
        /// Example: with Maximum 100 and a stored 42, assigning 150 keeps 42 and resets Text to 42.
        /// </summary>
        public long Value
        {
            get { return _Value; }
            set
            {
                if (value >= Minimum && value <= Maximum)
                {
                    _Value = value;
                }
                this.Text = _Value.ToString();
            }
        }
    }
}

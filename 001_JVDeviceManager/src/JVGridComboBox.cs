/*
 * Extends the encoder-driven combo box for use as an in-grid editor. When editing ends through
 * LeaveInput, OK or Cancel, it clears the tint and raises OnEndEditing, then lets the base handler
 * run as well.
 */
using System;

namespace JVDeviceManager
{
    // Delegate to inform about a end of editing.

    public class JVGridComboBox : JVComboBox
    {
        /// <summary>
        /// cancel is true only for the Cancel action; focusLost is true when the encoder's old
        /// state was NotFocused.
        /// </summary>
        public delegate bool OnEndEditingEventHandler(object sender, bool cancel, bool focusLost);

        public event OnEndEditingEventHandler OnEndEditing;

        public JVGridComboBox()
        {
        }

        /// <summary>
        /// OnEndEditing is raised before the base call, so on Cancel subscribers run while Text
        /// still holds the edited value, and the base handler restores the old Text afterwards. The
        /// subscribers' bool result is discarded, and the base result, false, is returned.
        /// </summary>
        protected override bool processRotaryEncoder(object sender, ProcessRotaryEncoderEventArgs e)
        {
            switch (e.Action)
            {
                case RotaryEncoderManager.action.LeaveInput:
                    BackColor = System.Drawing.Color.Empty;
                    if (OnEndEditing!=null)
                    {
                        OnEndEditing(this, false,(e.OldState == RotaryEncoderManager.state.NotFocused));
                    }
                    break;
                case RotaryEncoderManager.action.OK:
                    BackColor = System.Drawing.Color.Empty;
                    if (OnEndEditing!=null)
                    {
                        OnEndEditing(this, false,(e.OldState == RotaryEncoderManager.state.NotFocused));
                    }
                    break;
                case RotaryEncoderManager.action.Cancel:
                    BackColor = System.Drawing.Color.Empty;
                    if (OnEndEditing!=null)
                    {
                        OnEndEditing(this, true, (e.OldState == RotaryEncoderManager.state.NotFocused));
                    }
                    break;
                case RotaryEncoderManager.action.Left:
                    break;
                case RotaryEncoderManager.action.Right:
                    break;
                case RotaryEncoderManager.action.Enter:
                    break;
                case RotaryEncoderManager.action.EnterInput:
                    break;
                case RotaryEncoderManager.action.TimeOut:
                    break;
                default:
                    break;
            }
            return base.processRotaryEncoder(sender,e);
        }
    }
}

/*
 * A track bar that a rotary encoder can drive. The manager created in the constructor reports knob
 * actions to the handler below. The handler highlights the bar while it takes input and moves its
 * value by one for each turn.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace JVDeviceManager
{
	/// <summary>
	/// Summary description for JVTrackBar.
	/// </summary>
	public class JVTrackBar : TrackBar
	{
		protected RotaryEncoderManager m_rotMgr;


		public JVTrackBar()
		{
			m_rotMgr = new RotaryEncoderManager(this, null);
			m_rotMgr.processRotaryEncoder += new RotaryEncoderManager.ProcessRotaryEncoderEventHandler(processRotaryEncoder);
		}

		protected virtual bool processRotaryEncoder(object sender,
			ProcessRotaryEncoderEventArgs e)
		{

			switch (e.Action)
			{
				case RotaryEncoderManager.action.EnterInput:
					BackColor = Color.Salmon;
					break;
				case RotaryEncoderManager.action.LeaveInput:
					BackColor = Parent.BackColor;
					break;
				case RotaryEncoderManager.action.ValueDown:
					// Steps stay in range. With Value equal to Minimum, a down turn does nothing,
					// so Value never leaves Minimum..Maximum.
					if (Minimum < this.Value)
						this.Value -= 1;
					break;
				case RotaryEncoderManager.action.ValueUp:
					if (Maximum > Value)
						this.Value += 1;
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
			}

			// Every action, including those handled above, returns false.
			return false;
		}
	}
}

using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace JVDeviceManager
{
	/// <summary>
	/// Drives one control by the device's rotary knob. The keypad driver sends the knob to the
	/// focused control as key messages: VK 0x84 turn down, VK 0x85 turn up, VK 0x86 press.
	/// Turning while focused moves to the previous/next control (Left/Right); a press raises Enter,
	/// and when no handler takes it the control goes into input mode (EnterInput). In input mode
	/// turning raises ValueDown/ValueUp, a press raises OK, Escape raises Cancel and a few idle
	/// seconds raise TimeOut; each of these leaves input mode (LeaveInput), as losing the focus
	/// does. A control with an input control (a grid's cell editor) hands a press in input mode
	/// to that editor (EnterControlInput) and takes input back when it gets the focus again
	/// (LeaveControlInput).
	/// </summary>
	public class RotaryEncoderManager
	{
		public enum state
		{
			/// <summary>The control does not have the focus.</summary>
			NotFocused,
			/// <summary>The control has the focus; turning moves to another control.</summary>
			Focused,
			/// <summary>The knob changes the control's value.</summary>
			Input,
			/// <summary>The control's input control (cell editor) has the knob.</summary>
			ControlInput
		}

		public enum action
		{
			Left, Right, Enter, EnterInput, LeaveInput, ValueDown, ValueUp, OK, Cancel, TimeOut,
			EnterControlInput, LeaveControlInput
		}

		public delegate bool ProcessRotaryEncoderEventHandler(object sender, ProcessRotaryEncoderEventArgs e);

		public event ProcessRotaryEncoderEventHandler processRotaryEncoder;

		private const int VK_TURN_DOWN = 0x84;
		private const int VK_TURN_UP = 0x85;
		private const int VK_PRESS = 0x86;

		private const int INPUT_TIMEOUT = 5000;

		[DllImport("coredll.dll")]
		public static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

		private Control m_control;
		private Control m_inputControl;
		private state m_state;
		private Timer m_timer;

		public long MinValue;
		public long MaxValue;
		public int CurrentSpeed;

		/// <summary>
		/// inputControl is the editor that takes the knob in ControlInput, or null.
		/// </summary>
		public RotaryEncoderManager(Control control, Control inputControl)
		{
			m_control = control;
			m_inputControl = inputControl;
			m_state = state.NotFocused;
			MinValue = 0;
			MaxValue = 100;
			CurrentSpeed = 1;

			m_timer = new Timer();
			m_timer.Interval = INPUT_TIMEOUT;
			m_timer.Tick += new EventHandler(timer_Tick);

			control.KeyDown += new KeyEventHandler(control_KeyDown);
			control.GotFocus += new EventHandler(control_GotFocus);
			control.LostFocus += new EventHandler(control_LostFocus);
		}

		/// <summary>
		/// Steps the value by the speed, kept inside MinValue..MaxValue.
		/// </summary>
		public long CalculateNewValue(bool up, long value, int speed)
		{
			long newValue = up ? value + speed : value - speed;
			if (newValue < MinValue)
				newValue = MinValue;
			if (newValue > MaxValue)
				newValue = MaxValue;
			return newValue;
		}

		/// <summary>
		/// Leaves every mode as a press of the knob does.
		/// </summary>
		public void ExitModesWithOK()
		{
			if (m_state == state.ControlInput)
			{
				m_state = state.Input;
				Raise(action.LeaveControlInput);
			}
			if (m_state == state.Input)
			{
				LeaveInput(action.OK);
			}
		}

		private bool Raise(action act)
		{
			if (processRotaryEncoder == null)
				return false;
			return processRotaryEncoder(this, new ProcessRotaryEncoderEventArgs(act, m_state, CurrentSpeed));
		}

		private void LeaveInput(action reason)
		{
			m_timer.Enabled = false;
			Raise(reason);
			// a handler may have moved the focus away, which already left input mode
			if (m_state == state.Input)
			{
				m_state = m_control.Focused ? state.Focused : state.NotFocused;
				Raise(action.LeaveInput);
			}
		}

		private void control_KeyDown(object sender, KeyEventArgs e)
		{
			int key = (int)e.KeyCode;
			if (key == VK_TURN_DOWN || key == VK_TURN_UP)
			{
				e.Handled = true;
				Turn(key == VK_TURN_UP);
			}
			else if (key == VK_PRESS)
			{
				e.Handled = true;
				Press();
			}
			else if (e.KeyCode == Keys.Escape && m_state == state.Input)
			{
				e.Handled = true;
				LeaveInput(action.Cancel);
			}
		}

		private void Turn(bool up)
		{
			if (m_state == state.Input)
			{
				m_timer.Enabled = false;
				m_timer.Enabled = true;
				Raise(up ? action.ValueUp : action.ValueDown);
			}
			else if (m_state != state.ControlInput)
			{
				m_state = state.Focused;
				if (!Raise(up ? action.Right : action.Left))
				{
					Control parent = m_control.Parent;
					if (parent != null)
						parent.SelectNextControl(m_control, up, true, true, true);
				}
			}
		}

		private void Press()
		{
			if (m_state == state.Input)
			{
				if (m_inputControl != null)
				{
					m_timer.Enabled = false;
					m_state = state.ControlInput;
					Raise(action.EnterControlInput);
				}
				else
				{
					LeaveInput(action.OK);
				}
			}
			else if (m_state != state.ControlInput)
			{
				m_state = state.Focused;
				if (!Raise(action.Enter))
				{
					m_state = state.Input;
					m_timer.Enabled = true;
					Raise(action.EnterInput);
				}
			}
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			if (m_state == state.Input)
				LeaveInput(action.TimeOut);
			m_timer.Enabled = false;
		}

		private void control_GotFocus(object sender, EventArgs e)
		{
			if (m_state == state.ControlInput)
			{
				m_state = state.Input;
				m_timer.Enabled = true;
				Raise(action.LeaveControlInput);
			}
			else if (m_state == state.NotFocused)
			{
				m_state = state.Focused;
			}
		}

		/// <summary>
		/// Losing the focus leaves input, with the state already NotFocused: a cell editor opened
		/// by touch ends so too. In ControlInput the focus has gone to the input control and the
		/// mode stays.
		/// </summary>
		private void control_LostFocus(object sender, EventArgs e)
		{
			if (m_state == state.Input || m_state == state.Focused)
			{
				m_timer.Enabled = false;
				m_state = state.NotFocused;
				Raise(action.LeaveInput);
			}
		}
	}

	/// <summary>
	/// One knob action; OldState is the manager's state when the action is raised.
	/// </summary>
	public class ProcessRotaryEncoderEventArgs : EventArgs
	{
		private RotaryEncoderManager.action m_action;
		private RotaryEncoderManager.state m_oldState;
		private int m_speed;

		public ProcessRotaryEncoderEventArgs(RotaryEncoderManager.action action, RotaryEncoderManager.state oldState, int speed)
		{
			m_action = action;
			m_oldState = oldState;
			m_speed = speed;
		}

		public RotaryEncoderManager.action Action { get { return m_action; } }
		public RotaryEncoderManager.state OldState { get { return m_oldState; } }
		public int Speed { get { return m_speed; } }
	}

	/// <summary>
	/// Virtual key codes the knob handlers send.
	/// </summary>
	public enum VK
	{
		RETURN = 0x0D
	}
}

/*
 * A text box that registers with RotaryEncoderManager, passing no combo, and receives encoder
 * actions in processRotaryEncoder. The manager is created in the constructor, so every instance
 * handles encoder input from the start.
 */
using System;
using System.Windows.Forms;

namespace JVDeviceManager
{
	public class JVTextBox :  TextBox 
	{
		protected RotaryEncoderManager m_rotMgr;

		public JVTextBox()
		{
			m_rotMgr = new RotaryEncoderManager( this, null );
			m_rotMgr.processRotaryEncoder += new RotaryEncoderManager.ProcessRotaryEncoderEventHandler( processRotaryEncoder );
		}

		/// <summary>
		/// Every listed action is accepted but does nothing, and false is returned. The method is
		/// virtual, so a derived box can override it to react to the encoder.
		/// </summary>
		protected virtual bool processRotaryEncoder( Object sender, ProcessRotaryEncoderEventArgs e )
		{
			switch ( e.Action )
			{
				case RotaryEncoderManager.action.Left:
				{
				}break;
				case RotaryEncoderManager.action.Right:
				{
				}break;
				case RotaryEncoderManager.action.Enter:
				{
				}break;
				case RotaryEncoderManager.action.EnterInput:
				{
				}break;
				case RotaryEncoderManager.action.LeaveInput:
				{
				}break;
				case RotaryEncoderManager.action.ValueDown:
				{
				}break;
				case RotaryEncoderManager.action.ValueUp:
				{
				}break;
				case RotaryEncoderManager.action.OK:
				{
				}break;
				case RotaryEncoderManager.action.Cancel:
				{
				}break;
				case RotaryEncoderManager.action.TimeOut:
				{
				}break;
			}
			return false;
		}
	}
}

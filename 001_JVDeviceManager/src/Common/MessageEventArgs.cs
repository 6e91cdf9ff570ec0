/*
 * Copies the four fields of a window message for event handlers. Every field is writable, so a
 * handler can change the message and the raiser can copy the values back.
 */
namespace Common
{
	using System;
	using Microsoft.WindowsCE.Forms;

	public class MessageEventArgs : EventArgs
	{
		private IntPtr result;
		private int    msg;
		private IntPtr wParam;
		private IntPtr lParam;

		public MessageEventArgs (Message msg)
		{
			this.msg   = msg.Msg;
			this.wParam = msg.WParam;
			this.lParam = msg.LParam;
			this.result = msg.Result;
		}

		public int Msg 
		{ 
			get { return msg; }
			set { msg = value; }
		}

		public IntPtr WParam
		{ 
			get { return wParam; }
			set { wParam = value; }
		}

		public IntPtr LParam
		{ 
			get { return lParam; }
			set { lParam = value; }
		}

		public IntPtr Result
		{
			get { return result; }
			set { result = value; }
		}
	}
}

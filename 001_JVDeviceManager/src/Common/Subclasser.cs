/*
 * Redirects the messages of other windows to one hidden message window by calling the native
 * Subclass with each window handle. That window's WndProc then raises the Message event. The
 * handle list records every subclassed window so that Dispose, which the finalizer also runs, can
 * undo each one. Changes a handler makes to the event arguments are written back into the message.
 */
namespace Common
{
	using System;
	using System.Collections;
	using System.Runtime.InteropServices;
	using Microsoft.WindowsCE.Forms;

	/// <summary>
	/// Subclasser that wraps calls to the native JVSystem.dll.
	/// </summary>
	public class Subclasser : IDisposable
	{
		private ArrayList windowHandles = new ArrayList();
		SubclasserMessageWindow messageWindow;

		public Subclasser()
		{
			messageWindow = new SubclasserMessageWindow(this);
		}

		public Subclasser(IntPtr hWindow) : this()
		{
			AddWindow(hWindow);
		}

		public void Dispose()
		{
			// RemoveWindow takes the handle out of the list before unsubclassing, so this loop
			// shrinks the list even if the native call fails.
			while (windowHandles.Count > 0)
				RemoveWindow((IntPtr)windowHandles[0]);
		}

		~Subclasser()
		{
			Dispose();
		}

		[DllImport("JVSystem.dll")]
		private static extern void Subclass(IntPtr subclassWindow, IntPtr messageWindow);

		[DllImport("JVSystem.dll")]
		private static extern void Unsubclass(IntPtr subclassWindow);

		public event MessageEventHandler Message;

		public IntPtr Hwnd
		{
			get
			{
				return messageWindow.Hwnd;
			}
		}

		public void AddWindow(IntPtr hWindow)
		{
			try
			{
				// The handle is listed before the native call, so it stays listed even when that
				// call throws and the exception is swallowed.
				windowHandles.Add(hWindow);
				Subclass(hWindow, messageWindow.Hwnd);
			}
			catch (Exception)
			{
				// Ignore
			}
		}

		public void RemoveWindow(IntPtr hWindow)
		{
			try
			{
				windowHandles.Remove(hWindow);
				Unsubclass(hWindow);
			}
			catch (Exception)
			{
				// Ignore
			}
		}

		private class SubclasserMessageWindow : MessageWindow
		{
			Subclasser subclasser;

			public SubclasserMessageWindow(Subclasser subclasser)
			{
				this.subclasser = subclasser;
			}

			protected override void WndProc(ref Message msg)
			{
				if (subclasser.Message != null)
				{
					MessageEventArgs args = new MessageEventArgs(msg);

					subclasser.Message(subclasser, args);

					msg.Msg = args.Msg;
					msg.WParam = args.WParam;
					msg.LParam = args.LParam;
					msg.Result = args.Result;
				}
			}
		}
	}
}

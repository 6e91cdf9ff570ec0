// Stand-in for the .NET Compact Framework assembly Microsoft.WindowsCE.Forms (part of the device's
// runtime, not of this project): a hidden window that hands each message it receives to WndProc,
// and the message it carries.
using System;

namespace Microsoft.WindowsCE.Forms
{
    public struct Message
    {
        public IntPtr HWnd { get; set; }
        public int Msg { get; set; }
        public IntPtr WParam { get; set; }
        public IntPtr LParam { get; set; }
        public IntPtr Result { get; set; }
    }

    public class MessageWindow : IDisposable
    {
        private readonly Window window;
        private bool created;

        public MessageWindow()
        {
            window = new Window(this);
            window.CreateHandle(new System.Windows.Forms.CreateParams { Caption = "" });
            // the messages of the window's creation are not handed on: the subclass is not built yet
            created = true;
        }

        public IntPtr Hwnd
        {
            get { return window.Handle; }
        }

        protected virtual void WndProc(ref Message m)
        {
        }

        public void Dispose()
        {
            window.DestroyHandle();
        }

        private class Window : System.Windows.Forms.NativeWindow
        {
            private readonly MessageWindow owner;

            public Window(MessageWindow owner)
            {
                this.owner = owner;
            }

            protected override void WndProc(ref System.Windows.Forms.Message m)
            {
                if (!owner.created)
                {
                    base.WndProc(ref m);
                    return;
                }
                Message message = new Message { HWnd = m.HWnd, Msg = m.Msg, WParam = m.WParam, LParam = m.LParam, Result = m.Result };
                owner.WndProc(ref message);
                m.Result = message.Result;
                base.WndProc(ref m);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using JVDeviceManager;

namespace Tests
{
    /// <summary>
    /// Drives the device manager as a user does: through MainForm, its list and the pages it opens.
    /// </summary>
    static class UI
    {
        /// <summary>
        /// Runs a test on a UI thread of its own: what Application.Exit leaves in the thread's
        /// message queue ends with it.
        /// </summary>
        public static void Run(Action body)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try { body(); }
                catch (Exception e) { error = e; }
                finally
                {
                    foreach (Form form in new List<Form>(Dialogs.OpenForms()))
                        form.Dispose();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            if (!thread.Join(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("the test's window did not close");
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true)[0];
        }

        public static void Click(Control root, string name)
        {
            Find<Button>(root, name).PerformClick();
        }

        public static ListView List(MainForm main)
        {
            return Find<ListView>(main, "mainListView");
        }

        public static T Page<T>() where T : FormBase
        {
            foreach (FormBase form in MainForm.m_forms)
                if (form is T)
                    return (T)form;
            return null;
        }

        public static T Data<T>(FormBase page) where T : DialogData
        {
            return (T)typeof(FormBase).GetField("dialogData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
        }

        /// <summary>
        /// Activates the item of a list as a double-click or Enter does.
        /// </summary>
        public static void Activate(ListView list, string item)
        {
            foreach (ListViewItem listItem in list.Items)
                listItem.Selected = listItem.Text == item;
            typeof(ListView).GetMethod("OnItemActivate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Opens a page from the main list; steps work on the page and the boxes it shows.
        /// </summary>
        public static List<string> Open(MainForm main, string page, DialogResult answer, params Action<Form>[] steps)
        {
            return Dialogs.Run(() => Activate(List(main), page), answer, steps);
        }

        /// <summary>
        /// The main OK "Save/Reboot", its question answered with OK.
        /// </summary>
        public static List<string> SaveReboot(MainForm main)
        {
            return Dialogs.Answer(DialogResult.OK, () => Click(main, "buttonOK"));
        }

        /// <summary>
        /// Sends a key message of the knob (VK 0x84 turn down, 0x85 turn up, 0x86 press) to the
        /// control itself, as the device's keypad driver does.
        /// </summary>
        public static void Knob(Control control, int vk, int speed = 1)
        {
            Key(control, vk, speed << 16);
        }

        /// <summary>
        /// Sends a key down message to the control itself.
        /// </summary>
        public static void Key(Control control, int vk, int lParam = 0)
        {
            Message message = Message.Create(control.Handle, Common.WindowsMessages.WM_KEYDOWN, (IntPtr)vk, (IntPtr)lParam);
            typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { message });
        }
    }
}

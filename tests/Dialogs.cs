using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Works on the modal windows that the code under test shows: a timer on the calling thread
    /// ticks inside their modal loop. Message boxes are noted as "caption: text" and answered;
    /// each other window that comes up is handed to the next step, which closes it. A step runs
    /// from the window's own message loop, so that the windows it opens are worked on in turn.
    /// </summary>
    static class Dialogs
    {
        public static List<string> Answer(DialogResult answer, Action action)
        {
            return Run(action, answer);
        }

        public static List<string> Run(Action action, DialogResult answer, params Action<Form>[] steps)
        {
            List<string> seen = new List<string>();
            Queue<Action<Form>> pending = new Queue<Action<Form>>(steps);
            HashSet<Form> handled = new HashSet<Form>();
            Exception failure = null;
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                handled.RemoveWhere(form => !form.Visible);
                foreach (Form form in new List<Form>(OpenForms()))
                {
                    if (!form.Visible || !form.Modal || handled.Contains(form))
                        continue;
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)
                        ?? form.GetType().GetField("m_message", BindingFlags.NonPublic | BindingFlags.Instance);
                    handled.Add(form);
                    if (text != null)
                    {
                        seen.Add(form.Text + ": " + text.GetValue(form));
                        form.DialogResult = answer;
                    }
                    else if (pending.Count > 0)
                    {
                        Action<Form> step = pending.Dequeue();
                        form.BeginInvoke(new Action(() =>
                        {
                            try { step(form); }
                            catch (Exception e)
                            {
                                failure = failure ?? e;
                                form.DialogResult = DialogResult.Cancel;
                            }
                        }));
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
            if (failure != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
            if (pending.Count > 0)
                throw new InvalidOperationException(pending.Count + " step(s) found no window");
            return seen;
        }

        public static IEnumerable<Form> OpenForms()
        {
            foreach (Form form in Application.OpenForms)
                yield return form;
        }
    }
}

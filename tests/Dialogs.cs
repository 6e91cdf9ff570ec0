using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Answers the modal boxes that the code under test shows: a timer on the calling thread
    /// ticks inside their modal loop, notes each box as "caption: text" and closes it.
    /// </summary>
    static class Dialogs
    {
        public static List<string> Answer(DialogResult answer, Action action)
        {
            List<string> seen = new List<string>();
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                foreach (Form form in new List<Form>(EnumerateForms()))
                {
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)
                        ?? form.GetType().GetField("m_message", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text == null || !form.Visible)
                        continue;
                    seen.Add(form.Text + ": " + text.GetValue(form));
                    form.DialogResult = answer;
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
            return seen;
        }

        static IEnumerable<Form> EnumerateForms()
        {
            foreach (Form form in Application.OpenForms)
                yield return form;
        }
    }
}

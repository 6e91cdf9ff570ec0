/*
 * Static Show overloads build a JVMessageBoxForm, set its caption and message, and return the
 * result of ShowDialog, which is OK or Cancel. The first overload uses a fixed caption.
 */
using System.Windows.Forms;

namespace JVDeviceManager
{
    class JVMessageBox
    {
        public static DialogResult Show(string text)
        {
            JVMessageBoxForm msg = new JVMessageBoxForm();
            msg.Caption = "JVDeviceManager";
            msg.Message = text;
            // The using block disposes the form after ShowDialog returns its result.
            using (msg)
                return msg.ShowDialog();
        }
        public static DialogResult Show(string text, string caption)
        {
            JVMessageBoxForm msg = new JVMessageBoxForm();
            msg.Caption = caption;
            msg.Message = text;
            using (msg)
                return msg.ShowDialog();

        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            JVMessageBoxForm msg = new JVMessageBoxForm();
            msg.Caption = caption;
            msg.Message = text;
            using (msg)
                return msg.ShowDialog();
        }

    }
}

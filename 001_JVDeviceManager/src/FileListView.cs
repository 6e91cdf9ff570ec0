/*
 * Provides a file-browser list view whose small icons come from embedded resources. ResetImageList
 * builds a 16×16 image list in a fixed order, and that order gives the positions named by the ICO_
 * constants. GetIcon loads each icon by resource name and falls back to the File icon when one
 * fails. The rotary-encoder handler turns an OK action into a Return key press and passes every
 * other action to JVListView.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace JVDeviceManager
{
    public class FileListView : JVListView
    {
        /// <summary>
        /// Each constant is a position in the image list built by ResetImageList. The order of the
        /// Add calls there must stay the same as these values.
        /// </summary>
        public const int ICO_FILE = 0;
        public const int ICO_DIR = 1;
        public const int ICO_NETWORKDIR = 2;
        public const int ICO_STORAGE = 3;
        public const int ICO_FOLDERSEARCH = 4;
        public const int ICO_FOLDERUP = 5;
        public const int ICO_FOLDERNEW = 6;


        public FileListView()
            : base()
        {
            // An item is activated only by two clicks.
            base.Activation = ItemActivation.TwoClick;
        }



        //*****************************************************************************
        public int ResetImageList()
        {        
            // The old list's images are cleared before the control gets a new list.
            if (base.SmallImageList != null)
            {
                base.SmallImageList.Images.Clear();
            }

            ImageList imgList = new ImageList();
            imgList.Images.Clear();
            imgList.ImageSize = new Size(16, 16);

            // If an icon fails, the icons after it are not added and only a message is shown. The
            // list then ends early, and the higher ICO_ indices have no image.
            try
            {
                using (Icon icon = GetIcon("File")) imgList.Images.Add(icon);          //0
                using (Icon icon = GetIcon("Directory")) imgList.Images.Add(icon);     //1
                using (Icon icon = GetIcon("NetworkDirectory")) imgList.Images.Add(icon);  //2
                using (Icon icon = GetIcon("Storage")) imgList.Images.Add(icon);           //3
                using (Icon icon = GetIcon("FolderSearch")) imgList.Images.Add(icon);      //4
                using (Icon icon = GetIcon("FolderUp")) imgList.Images.Add(icon);          //5
                using (Icon icon = GetIcon("FolderNew")) imgList.Images.Add(icon);         //6
            }
            catch (Exception ex)
            {
                JVMessageBox.Show(ex.Message);
            }

            base.SmallImageList = imgList;
            // Returns 7 whatever the number of icons actually added.
            return 7;
        }



        //*****************************************************************************
        private System.Drawing.Icon GetIcon(string IconName)
        {
            // For example, GetIcon("FolderUp") looks for "<assembly
            // name>.FileOpenSave.Icons.FolderUp.ico".
            String iconLocation = Assembly.GetExecutingAssembly().GetName().Name + ".FileOpenSave.Icons." + IconName + ".ico";
            System.Drawing.Icon anicon = null;
            try
            {
                // A missing resource gives a null stream, so constructing the Icon throws and the
                // File icon is tried instead. If that also fails, the exception goes to
                // ResetImageList's catch.
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(iconLocation))
                    anicon = new Icon(stream, 16, 16);
            }
            catch (Exception)
            {
                iconLocation = Assembly.GetExecutingAssembly().GetName().Name + ".FileOpenSave.Icons.File.ico";
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(iconLocation))
                    anicon = new Icon(stream, 16, 16);
            }
            return anicon;
        }



        //*****************************************************************************
        protected override bool processRotaryEncoder(object sender, ProcessRotaryEncoderEventArgs e)
        {
            switch (e.Action)
            {
                case RotaryEncoderManager.action.OK:
                    // Outside the ControlInput state, a Return key press and release are
                    // synthesized to activate the item. In both states the action is reported as
                    // handled by returning true.
                    if (e.OldState != RotaryEncoderManager.state.ControlInput)
                    {
                        RotaryEncoderManager.keybd_event((byte)VK.RETURN, 0, KEYEVENTF_SILENT, 0);
                        RotaryEncoderManager.keybd_event((byte)VK.RETURN, 0, KEYEVENTF_SILENT | KEYEVENTF_KEYUP, 0);
                    }
                    return true;

                // All other actions, including Right through default, get the base list
                // navigation.
                case RotaryEncoderManager.action.Left:
                case RotaryEncoderManager.action.Enter:
                case RotaryEncoderManager.action.EnterInput:
                case RotaryEncoderManager.action.LeaveInput:
                case RotaryEncoderManager.action.ValueDown:
                case RotaryEncoderManager.action.ValueUp:
                case RotaryEncoderManager.action.Cancel:
                case RotaryEncoderManager.action.TimeOut:
                default:
                    return base.processRotaryEncoder(sender, e);
            }
        }
    }
}

using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace JVDeviceManager
{
    public class FileListView : JVListView
    {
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
            base.Activation = ItemActivation.TwoClick;
        }



        //*****************************************************************************
        public int ResetImageList()
        {        
            if (base.SmallImageList != null)
            {
                base.SmallImageList.Images.Clear();
            }

            ImageList imgList = new ImageList();
            imgList.Images.Clear();
            imgList.ImageSize = new Size(16, 16);

            try
            {
                imgList.Images.Add(GetIcon("File"));          //0
                imgList.Images.Add(GetIcon("Directory"));     //1
                imgList.Images.Add(GetIcon("NetworkDirectory"));  //2
                imgList.Images.Add(GetIcon("Storage"));           //3
                imgList.Images.Add(GetIcon("FolderSearch"));      //4
                imgList.Images.Add(GetIcon("FolderUp"));          //5
                imgList.Images.Add(GetIcon("FolderNew"));         //6
            }
            catch (Exception ex)
            {
                JVMessageBox.Show(ex.Message);
            }

            base.SmallImageList = imgList;
            return 7;
        }



        //*****************************************************************************
        private System.Drawing.Icon GetIcon(string IconName)
        {
            String iconLocation = Assembly.GetExecutingAssembly().GetName().Name + ".FileOpenSave.Icons." + IconName + ".ico";
            System.Drawing.Icon anicon = null;
            try
            {
                anicon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(iconLocation), 16, 16);
            }
            catch (Exception)
            {
                iconLocation = Assembly.GetExecutingAssembly().GetName().Name + ".FileOpenSave.Icons.File.ico";
                anicon = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(iconLocation), 16, 16);
            }
            return anicon;
        }



        //*****************************************************************************
        protected override bool processRotaryEncoder(object sender, ProcessRotaryEncoderEventArgs e)
        {
            switch (e.Action)
            {
                case RotaryEncoderManager.action.OK:
                    if (e.OldState != RotaryEncoderManager.state.ControlInput)
                    {
                        RotaryEncoderManager.keybd_event((byte)0x0D, (byte)0x00, 0x04, (int)0x00);
                        RotaryEncoderManager.keybd_event((byte)0x0D, (byte)0x00, 0x06, (int)0x00);
                    }
                    return true;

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

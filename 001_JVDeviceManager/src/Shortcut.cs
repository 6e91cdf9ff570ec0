using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;

namespace JVDeviceManager
{
    class Shortcut
    {
        public enum SpecialFolder
        {
            CSIDL_FILESYSTEM    =  -1,    // no case switch
            CSIDL_DESKTOP		= 0,
            CSIDL_PROGRAMS      = 0x0002,// \Windows\Start Menu\Programs
            CSIDL_PERSONAL		= 0x0005,        // My Documents
            CSIDL_FAVORITES		= 0x0006,        // \Windows\Favorites
            CSIDL_STARTUP		= 0x0007,       // \Windows\Start Menu\Programs\StartUp
            CSIDL_FONTS         = 0x0014, //Windows\Fonts
            CSIDL_APPDATA       = 0x001a, //Windows\Application Data
            CSIDL_WINDOWS       = 0x0024, //Windows Folder
            CSIDL_PROGRAM_FILES = 0x0026, //Program Files for WinCE 4.2
        }

        /// <summary>
        /// obtains the path for a special folder
        /// </summary>
        [DllImport("coredll.dll")]
        private static extern bool SHGetSpecialFolderPath(
          IntPtr hwndOwner,       // handle to owner window
          StringBuilder lpszPath, // address of buffer for folder path
          int nFolder,            // CSIDL of folder
          int fCreate             // create flag
          );

        /// <summary>
        /// creates a shortcut
        /// </summary>
        [DllImport("coredll.dll")]
        private static extern Int32 SHCreateShortcut( StringBuilder szShortcut, StringBuilder szTarget);

        /// <summary>
        /// this function creates a shortcut to the specified file in the specified folder
        /// you can't pass an arbitrary path for folder, so you have to use one of the
        /// values of the SpecialFolder enum
        /// this function checks if a shortcut already exists, and won't create a shortcut
        /// if it does. this prevents annoying hang ups in the double-shortcut error
        /// </summary>
        /// <param name="folder">specified folder to create shortcut in</param>
        /// <param name="ShortCut">name of shortcut to create in the folder</param>
        /// <param name="ShortCutTo">full path to point the shortcut to</param>
        /// <param name="ForceNew">if true force the application to use the new create options</param>
        /// <returns>true if successful, false if not</returns>
        public static bool CreateShortCut( SpecialFolder folder, string ShortCut, string ShortCutTo, bool ForceNew)
        {
            //StringBuilder for capturing the path of special folder
            StringBuilder sbFolder = null;

            //if a special folder  is specified
            if( folder != SpecialFolder.CSIDL_FILESYSTEM )
            {
                // Buffers hold 255 characters for the folder path returned by the shell.
                sbFolder = new StringBuilder( 255 );
                // The desktop is built as the Windows folder plus "Desktop" instead of asking the
                // shell for CSIDL_DESKTOP.
                if( folder == SpecialFolder.CSIDL_DESKTOP ) //Look for it in the Windows folder
                {
                    StringBuilder sbRoot = new StringBuilder( 255 );
                    if( !SHGetSpecialFolderPath(IntPtr.Zero,sbRoot,(int)SpecialFolder.CSIDL_WINDOWS,0) )
                    {
                        return false;
                    }
                    sbFolder.Append( Path.Combine(sbRoot.ToString(), "Desktop") );
                }
                // Retrieve path to the special folder specified by folder
                else if( !SHGetSpecialFolderPath(
                    IntPtr.Zero,
                    sbFolder,
                    (int) folder,
                    0) )
                {
                    return false;
                }
            }
            else //file system
            {
                // An empty folder means ShortCut is used as given, so it should then be a full
                // path.
                sbFolder = new StringBuilder( 255 );
                //we don't need to modify anything
            }

            StringBuilder sbPath = null;

            sbPath = new StringBuilder(Path.Combine(sbFolder.ToString(),ShortCut ) );

            //when forcing a new shortcut, remove the existing one first
            if(ForceNew)
            {
                // Deleting first lets the existence check below pass, so the shortcut is
                // recreated.
                DeleteShortcut(sbPath.ToString());
            }


            //check for the existence of the shortcut before creating
            //it prevents double shortcuts and hang ups on startup
            //which happens in some version of PocketPC and CE .NET
            if( !File.Exists( sbPath.ToString() ))
            {
                // The target is quoted so paths containing spaces survive inside the shortcut
                // file.
                StringBuilder sbTarget = new StringBuilder("\"" + ShortCutTo + "\"");

                // Create the shortcut
                if( SHCreateShortcut( sbPath, sbTarget ) == 1 )
                {
                    return true;
                }
            }

            //our work is in vain
            return false;
        }

        public static void DeleteShortcut(string ShortCut)
        {
            //double check the shortcut file exists
            if( File.Exists( ShortCut ) )
            {
                File.Delete( ShortCut );
            }
        }

        public static bool CreateDir( SpecialFolder folder, string Dir)
        {
            //StringBuilder for capturing the path of special folder
            StringBuilder sbFolder = null;

            //if a special folder  is specified
            if (folder != SpecialFolder.CSIDL_FILESYSTEM)
            {
                sbFolder = new StringBuilder(255);

                // Retrieve path to the special folder specified by folder
                if (!SHGetSpecialFolderPath(
                    IntPtr.Zero,
                    sbFolder,
                    (int)folder,
                    0))
                {
                    return false;
                }
            }
            else //file system
            {
                sbFolder = new StringBuilder(255);
                //we don't need to modify anything
            }

            StringBuilder sbPath = null;

            sbPath = new StringBuilder(Path.Combine(sbFolder.ToString(), Dir));

            //only create the directory if it does not exist yet
            if (!Directory.Exists(sbPath.ToString()))
            {
                // Exceptions from CreateDirectory, such as an invalid path, are not caught and
                // reach the caller.
                DirectoryInfo di = Directory.CreateDirectory(sbPath.ToString());
                if (di.Exists)
                {
                    return true;
                }
            }

            //our work is in vain
            return false;
        }
    }
}

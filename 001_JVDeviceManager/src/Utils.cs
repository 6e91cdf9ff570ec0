/*
 * Static helpers for the device manager. They run the ConfigWriter program with a time limit, wrap
 * the native start and stop calls from JVSystem.dll so that failures become false instead of
 * exceptions, convert between int and bool, and shorten a backslash path until it fits a pixel
 * width when drawn.
 */
using System.Runtime.InteropServices;
using System;
using System.Windows.Forms;
using System.Drawing;

namespace JVDeviceManager
{
    /// <summary>
    /// class Utils
    /// </summary>
    internal class Utils
    {
        [DllImport("JVSystem.dll")]
        static extern bool JVStopProcess(string process);
        
        [DllImport("JVSystem.dll")]
        static extern bool JVStartProcess(string process, string processPath);
        
        /// <summary>
        /// Method ExecuteConfigWriter
        /// </summary>
        public static void ExecuteConfigWriter()
        {
            // Time limit for ConfigWriter, in milliseconds (10 seconds).
            const int mSecondsToWait = 10000;
            // The program file is looked for in the directory from Program.GetFullPathName, joined
            // with a backslash.
            string fullProgramPath = Program.GetFullPathName();
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.FileName = fullProgramPath + @"\ConfigWriter.exe";
            if (System.IO.File.Exists(startInfo.FileName))
            {
                try
                {
                    System.Diagnostics.Process process = System.Diagnostics.Process.Start(startInfo);
                    // Returns either when the process exits or after the time limit, whichever
                    // comes first.
                    process.WaitForExit(mSecondsToWait);
                    if (process.HasExited == false)
                    {
                        // A responding process only gets a close request, which is not waited for.
                        // A hung process is killed outright.
                        if (process.Responding == true)
                        {
                            process.CloseMainWindow();
                        }
                        else
                        {
                            process.Kill();
                        }
                    }
                    process.Dispose();
                }
                catch (Exception)
                {
                    // Rethrowing leaves the error handling to the caller.
                    throw;
                }
            }
            else
            {
                // A missing program is reported to the user here, not thrown.
                JVMessageBox.Show("Program " + startInfo.FileName + " doesn't exist!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Method StopProcess
        /// </summary>
        public static bool StopProcess(string Process)
        {
            bool result = false;
            try
            {
                // Any exception from the native call, including a failure to load the DLL or find
                // its entry point, is turned into false.
                result = Utils.JVStopProcess(Process);
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Method StartProcess
        /// </summary>
        public static bool StartProcess(string Process, string ProcessPath, bool StartOnce)
        {
            bool result = false;
            try
            {
                result = Utils.JVStartProcess(Process, ProcessPath);
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Method GetBoolValFromInt
        /// </summary>
        public static bool GetBoolValFromInt(int val)
        {
            // Only positive numbers map to true: 0 and -1 both give false.
            if (val > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Method GetIntValFromBool
        /// </summary>
        public static int GetIntValFromBool(bool val)
        {
            if (val == true)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Method FitFullNameToWidth
        /// fitFullNameToWidth method
        /// Changing the text so that it fits the Width
        /// </summary>
        /// <returns>string</returns>
        public static string FitFullNameToWidth(Graphics graphics, string fullname, int width, Font font)
        {
            string returnString = fullname;
            // The first measurement checks the full name; if it fits within width, it is returned
            // unchanged.
            SizeF size = graphics.MeasureString(returnString, font);
            if (size.Width > width)
            {
                //full path with last directory
                string[] parts = fullname.Split('\\');
                int count = parts.Length;
                // For a name without any backslash, this still produces "\...\" plus the whole
                // name.
                string lastDirFullName = "\\...\\" + parts[count - 1];
                size = graphics.MeasureString(lastDirFullName, font);
                if (size.Width > width)
                {
                    // still too long, so just return (\...\lastdir) might be cut off otherwise
                    return lastDirFullName;
                }
                else
                {
                    int i = 0;
                    string leadingDirs = "";
                    string previousReturnString = lastDirFullName;
                    // Leading parts are added one at a time in front of "\...\C": first
                    // "\A\...\C", then "\A\B\...\C". The loop stops at the first result that is
                    // too wide or once every part except the last has been tried, so the kept
                    // result can still include the "\...\" marker.
                    while ((size.Width <= width) && (i < (count - 1)))
                    {
                        // Empty parts, from a leading or doubled backslash, are skipped without
                        // being measured.
                        if (parts[i].Length > 0)
                        {
                            leadingDirs += ("\\" + parts[i++]);
                            returnString = leadingDirs + lastDirFullName;
                            size = graphics.MeasureString(returnString, font);
                            if (size.Width <= width)
                            {
                                previousReturnString = returnString;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            i++;
                        }
                    }
                    // This is the longest form that fit; if even "\A\...\C" was too wide, it stays
                    // "\...\C".
                    returnString = previousReturnString; //last good value
                }
            }
            return returnString;
        }
    }
}

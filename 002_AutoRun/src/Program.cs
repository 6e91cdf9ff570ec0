/*
 * Installs the CAB files listed in AutoRun.dat, which sits next to the executable. Each line names
 * a CAB and may add a silent option. Non-silent entries are confirmed by the user before they run.
 * For each approved entry, a progress form starts on its own thread and wceload.exe runs and is
 * given up to five minutes. The form is then closed and the exit code is counted. The static
 * fields carry the form and its thread between Main and ProgressThread, one entry at a time.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace AutoRun
{
    class Program
    {
        static string g_ExecutingPath;
        static Thread progressThread;
        static FormProgress formProgress;
        // Set by the progress thread once its form is loaded, so that it can be closed.
        static ManualResetEvent progressLoaded = new ManualResetEvent(false);

        static void Main(string[] args)
        {
            // Main-Installationszweig

            if (args.Length>0)
            {
                // An "uninstall" argument makes the program exit at once without doing anything.
                if (args[0].Equals("uninstall"))
                {
                    return;
                }
            }

            // Starts true and becomes false as soon as one entry without -silent is seen. The
            // error boxes in the catch blocks are shown only once that has happened.
            bool Quiet=true;

            try
            {
                // Directory of the running module; AutoRun.dat and every CAB name are resolved
                // against it.
                g_ExecutingPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

                // Ausführung

                if(!File.Exists(g_ExecutingPath + "\\AutoRun.dat"))
                {
                    MessageBox.Show("Couldn't find 'AutoRun.dat' for the Installation!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    return;
                }
                // Read File
                StreamReader sr = new StreamReader(File.Open(g_ExecutingPath + "\\AutoRun.dat", FileMode.Open));            
                string line;
                List<string> CABFiles = new List<string>();

                // Add entries to List
                while ((line = sr.ReadLine()) != null)
                {
                    CABFiles.Add(line);
                }
                sr.Close();

                try
                {
                    // Installation of CABFiles
                    int CABInstallCount=0;
                    string CABName;
                    string CABOption;
                    bool isSilent;
                    foreach (string CABEntry in CABFiles)
                    {
                        isSilent = false;
                        CABOption = "";
                        // Splits on single spaces, so "app.cab -silent" gives name "app.cab" and
                        // option "-silent". Any later tokens are ignored, and the option is
                        // compared case-insensitively.
                        string[] CAB = CABEntry.Split(' ');
                        CABName = CAB[0];
                        if(CAB.Length > 1)
                        {
                            CABOption = CAB[1];
                        }

                        if (CABOption.ToLower().CompareTo("-silent") == 0)
                        {
                            isSilent = true;
                        }
                        else
                        {
                            Quiet = false;
                        }

                        // Short-circuit: silent entries skip the question, and pressing Cancel
                        // skips the entry without counting it.
                        if (isSilent || (MessageBox.Show("Install " + CABName + "? This could take a few minutes!", "Installation", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.OK))
                        {
                            // For a folder "\Storage Card" and "app.cab", this gives /delete 0
                            // /noui "\Storage Card\app.cab". The quotes keep paths with spaces as
                            // one argument.
                            string argument = "/delete 0 /noui \""+ g_ExecutingPath + @"\" + CABName + "\"";

                            progressThread = new Thread(new ThreadStart(ProgressThread));
                            progressThread.IsBackground = true;
                            // Reset before starting the thread, so that WaitOne below waits for
                            // this entry's form rather than seeing the Set from an earlier entry.
                            progressLoaded.Reset();
                            progressThread.Start();

                            Process install = Process.Start(new ProcessStartInfo(@"\Windows\wceload.exe",argument));

                            // 300000 ms is five minutes; an installer still running after that is
                            // killed.
                            install.WaitForExit(300000);
                            if (!install.HasExited)
                            {
                                install.Kill();
                            }

                            try
                            {
                                // Waits until the progress thread has assigned formProgress and
                                // loaded it, however fast the installer ended.
                                progressLoaded.WaitOne();
                                // Runs CloseProgressForm on the form's thread. Closing the form
                                // ends Application.Run, which lets the thread finish, and Join
                                // gives it up to one second.
                                formProgress.Invoke(new EventHandler(formProgress.CloseProgressForm));
                                progressThread.Join(1000);
                            }
                            catch (ThreadStateException)
                            {
                                progressThread.Abort();
                            }
                            finally
                            {
                                formProgress = null;
                            }
                            
                            // Waits without limit, so the thread has ended before the next entry
                            // reuses the static fields.
                            progressThread.Join();
                            progressThread = null;

                            // Only exit code 0 counts as success, and the failure box appears only
                            // for entries that were not silent.
                            if (install.ExitCode == 0)
            	            {
                                CABInstallCount++;
            	            }
                            else if(!isSilent)
                            {
                                MessageBox.Show("Installation of " + CABName + " failed!", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            	            }
                            install.Dispose();
                        }
                    }


                    if(CABInstallCount > 0)
            	    {
                        MessageBox.Show("Installation of " + CABInstallCount + " CAB-Files was successfull!", "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            	    }
                }
                catch (Exception e)
                {
                    if (!Quiet)
                    {
                        MessageBox.Show("Error in Installation: " + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    }
                }
            }
            catch (IOException e)
            {

                if (!Quiet)
                {
                    MessageBox.Show("Error while reading 'AutoRun.dat': " + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                }
            }

        }

        /// <summary>
        /// Runs on the background thread. It creates the form and its message loop there and
        /// signals progressLoaded once the form has loaded, which is what Main waits on before
        /// closing it.
        /// </summary>
        private static void ProgressThread()
        {
            formProgress = new FormProgress();
            formProgress.Load += delegate { progressLoaded.Set(); };
            Application.Run(formProgress);
        }

    }
}

using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace JVDeviceManager
{
	static class Program
	{
		/// <summary>
		/// MainForm loads everything in its constructor; it closes itself when the config file
		/// cannot be read, and is then not run.
		/// </summary>
		[STAThread]
		static void Main()
		{
			MainForm mainForm = new MainForm();
			if (!mainForm.IsDisposed)
			{
				Application.Run(mainForm);
			}
		}

		/// <summary>
		/// True when the device reports the platform type "SmartPhone".
		/// </summary>
		public static bool IsSmartPhone
		{
			get { return Globals.GetPlatformType().CompareTo("SmartPhone") == 0; }
		}

		/// <summary>
		/// The folder of the exe, without a trailing separator.
		/// </summary>
		public static string GetFullPathName()
		{
			return Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
		}
	}
}

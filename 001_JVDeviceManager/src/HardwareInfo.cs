/*
 * Wraps native Windows CE calls that reboot the device through a HAL I/O control and load or
 * unload a driver. All members are static. CTL_CODE builds the reboot control code from the
 * device-type, function, method and access fields defined below. The driver methods report a zero
 * handle or an interop exception as false, and they write exception stack traces to the debug
 * output.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;
using System.Diagnostics;

namespace JVDeviceManager
{
	/// <summary>
	/// The HardwareInfo class.
	/// </summary>
	class HardwareInfo
	{
		//-----------------------------------------------------------------------------

		private const uint FILE_DEVICE_HAL = 0x00000101;
		private const uint METHOD_BUFFERED = 0;
		private const uint FILE_ANY_ACCESS = 0;

		private const uint SPI_GETPLATFORMTYPE= 0x0101;
		private const uint SPI_GETOEMINFO     = 0x0102;  

		private const uint SIPF_OFF			= 0x0; 
		private const uint SIPF_ON			= 0x1;

		//-----------------------------------------------------------------------------

		[DllImport("Coredll.dll")]
		private extern static uint KernelIoControl(uint dwIoControlCode, IntPtr lpInBuf, uint nInBufSize, 
			IntPtr lpOutBuf, uint nOutBufSize, ref uint lpBytesReturned);
		
		[DllImport("coredll.dll")]
		private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, StringBuilder pvParam, uint fWinIni);

		[DllImport("coredll.dll")]
		private extern static void SipShowIM(uint dwFlag);
		
		[DllImport("coredll.dll")]
		private extern static IntPtr ActivateDevice(string lpszDevKey, int dwClientInfo);
		
		[DllImport("coredll.dll")]
		private extern static bool DeactivateDevice(IntPtr handle);

		[DllImport("coredll.dll")]
		private extern static bool CloseHandle(IntPtr handle);

		[DllImport("JVSystem.dll", CharSet=CharSet.Unicode)]
		private extern static IntPtr FindDevice(string DeviceName);
		
		//-----------------------------------------------------------------------------
				
		private static uint CTL_CODE(uint DeviceType, uint Function, uint Method, uint Access)
		{ 
			// Packs the fields into one 32-bit code: device type from bit 16 up, access at bits
			// 14–15, function at bits 2–13 and method at bits 0–1. For the reboot, 0x101 << 16
			// gives 0x01010000 and 15 << 2 gives 0x3C, so the code is 0x0101003C.
			return (((DeviceType) << 16) | ((Access) << 14) | ((Function) << 2) | (Method)); 
		}

		//-----------------------------------------------------------------------------

		public static uint RebootDevice()
		{
			uint bytesReturned = 0;
			uint IOCTL_HAL_REBOOT = CTL_CODE(FILE_DEVICE_HAL, 15, METHOD_BUFFERED, FILE_ANY_ACCESS);
			// No buffers are passed in or out. The native return value goes to the caller
			// unchanged.
			return KernelIoControl(IOCTL_HAL_REBOOT, IntPtr.Zero, 0, IntPtr.Zero, 0, ref bytesReturned);
		}

		//-----------------------------------------------------------------------------

		public static bool ActivateDriverOnDevice(string DriverPath)
		{
			IntPtr ret = new IntPtr(0);

			try
			{
				// The path is passed as ActivateDevice's device key. An exception from the call is
				// logged and leaves ret at zero, so the method returns false.
				ret = ActivateDevice(DriverPath, 0);
			}
			catch(Exception ex)
			{
				Debug.WriteLine(ex.StackTrace);
			}

			// A non-zero handle counts as success. The handle itself is not kept or returned.
			if (ret.ToInt32() != 0)
			{
				return true;
			}
			
			return false;
		}

		//-----------------------------------------------------------------------------

		public static bool DeactivateDriverOnDevice(string DriverName)
		{
		
			try
			{
				// A zero handle from FindDevice skips deactivation and yields false.
				IntPtr handle = FindDevice(DriverName);
				if (handle.ToInt32() != 0)
				{
					// The result of DeactivateDevice is not checked. Once a handle is found, it is
					// closed and true is returned.
					DeactivateDevice(handle);
					CloseHandle(handle);
					return true;
				}
			
			}
			catch(Exception ex)
			{
				Debug.WriteLine(ex.StackTrace);
			}

			return false;

		}

		//-----------------------------------------------------------------------------

	} // class HardwareInfo
}

/*
 * Takes a one-time snapshot of storage and memory sizes when the object is constructed, using
 * Windows CE core library calls. The constructor fills in figures for the root drive, for physical
 * RAM and for up to two storage cards. Each KB and MB field comes from its byte count by integer
 * division. Storage cards are found by scanning the root folder for entries marked both Directory
 * and Temporary, leaving out three named system folders. Nothing is refreshed afterwards, so
 * current numbers need a new instance.
 */
using System;
using System.Runtime.InteropServices;

namespace Common
{
	class Memory
	{
		/// <summary>
		/// Sequential layout keeps the field order fixed. The native free-space call fills the
		/// first three fields through ref arguments, and the other six are derived from them.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct DRIVEINFO
		{        
			public long AvailableFreeSpace;  
			public long TotalSize;     		 
			public long TotalFreeSpace; 
			public long AvailableFreeSpaceKB;  
			public long TotalSizeKB;     		 
			public long TotalFreeSpaceKB;
			public long AvailableFreeSpaceMB;  
			public long TotalSizeMB;     		 
			public long TotalFreeSpaceMB;
		}                       

		[StructLayout(LayoutKind.Sequential)]
		public struct MEMINFO
		{        
			public long AvailableFreeSpace;  
			public long TotalSize;     		 
			public long TotalFreeSpace; 
			public long AvailableFreeSpaceKB;  
			public long TotalSizeKB;     		 
			public long TotalFreeSpaceKB;
			public long AvailableFreeSpaceMB;  
			public long TotalSizeMB;     		 
			public long TotalFreeSpaceMB;
		} 	

		/// <summary>
		/// Mirrors the native memory status block field by field, so the field order and the 32-bit
		/// widths must not change.
		/// </summary>
		private struct MEMORYSTATUS
		{        
			public UInt32 dwLength;  
			public UInt32 dwMemoryLoad;     		 
			public UInt32 dwTotalPhys;       
			public UInt32 dwAvailPhys;     		  
			public UInt32 dwTotalPageFile;       
			public UInt32 dwAvailPageFile;       
			public UInt32 dwTotalVirtual;       
			public UInt32 dwAvailVirtual;       
		}                       
		[DllImport("CoreDll.dll")]
		private static extern  Boolean GetDiskFreeSpaceEx (string directoryName,
			ref long availableFreeSpace,
			ref long totalSize,
			ref long totalFreeSpace) ;
		[DllImport("CoreDll.dll")]
		private static extern  void GlobalMemoryStatus(ref MEMORYSTATUS lpBuffer);
		[DllImport("CoreDll.dll")]
		private static extern  int GetSystemMemoryDivision(
			ref uint lpdwStorePages,
			ref uint lpdwRamPages,
			ref uint lpdwPageSize
			);

		public Memory.DRIVEINFO DriveInfo;
		public Memory.MEMINFO MemoryInfo;

		public Memory.DRIVEINFO StorageCard1;
		public Memory.DRIVEINFO StorageCard2;

		public string strStorageCard1;
		public string strStorageCard2;

		/// <summary>
		/// Counts the storage card folders the constructor finds. It can exceed two, although only
		/// two sets of figures are kept.
		/// </summary>
		public int currentStorageCards;

		public Memory ()
		{
			string DriveName="\\";
			currentStorageCards=0;
			DriveInfo = new Memory.DRIVEINFO();
			GetDiskFreeSpaceEx(DriveName, ref DriveInfo.AvailableFreeSpace, ref DriveInfo.TotalSize, ref DriveInfo.TotalFreeSpace);
			// Units are truncated: 1,572,864 bytes gives 1536 KB and 1 MB, because 1536 / 1024
			// drops the half.
			DriveInfo.AvailableFreeSpaceKB = (DriveInfo.AvailableFreeSpace / 1024);
			DriveInfo.AvailableFreeSpaceMB = (DriveInfo.AvailableFreeSpace / 1024 / 1024);
			DriveInfo.TotalFreeSpaceKB = (DriveInfo.TotalFreeSpace / 1024);
			DriveInfo.TotalFreeSpaceMB = (DriveInfo.TotalFreeSpace / 1024 / 1024);
			DriveInfo.TotalSizeKB = (DriveInfo.TotalSize / 1024);
			DriveInfo.TotalSizeMB = (DriveInfo.TotalSize / 1024 / 1024);
			MemoryInfo = new Memory.MEMINFO();
			uint storePages=0;
			uint ramPages=0;
			uint pageSize=0;
			GetSystemMemoryDivision(ref storePages,ref ramPages,ref pageSize);
			Memory.MEMORYSTATUS lpBuffer=new MEMORYSTATUS();
			GlobalMemoryStatus(ref lpBuffer);
			// The 32-bit native counts are widened to long here, so the KB and MB divisions below
			// use the same type as the drive figures.
			MemoryInfo.TotalSize=lpBuffer.dwTotalPhys;
			MemoryInfo.AvailableFreeSpace=lpBuffer.dwAvailPhys;
			// Free and available RAM both take the available physical count, so their KB and MB
			// values always match.
			MemoryInfo.TotalFreeSpace=lpBuffer.dwAvailPhys;
			MemoryInfo.AvailableFreeSpaceKB = (MemoryInfo.AvailableFreeSpace / 1024);
			MemoryInfo.AvailableFreeSpaceMB = (MemoryInfo.AvailableFreeSpace / 1024 / 1024);
			MemoryInfo.TotalFreeSpaceKB = (MemoryInfo.TotalFreeSpace / 1024);
			MemoryInfo.TotalFreeSpaceMB = (MemoryInfo.TotalFreeSpace / 1024 / 1024);
			MemoryInfo.TotalSizeKB = (MemoryInfo.TotalSize / 1024);
			MemoryInfo.TotalSizeMB = (MemoryInfo.TotalSize / 1024 / 1024);

			StorageCard1 = new Memory.DRIVEINFO();
			StorageCard2 = new Memory.DRIVEINFO();

			System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo("\\");
			System.IO.FileAttributes fileAttrs = System.IO.FileAttributes.Directory | System.IO.FileAttributes.Temporary;
			foreach (System.IO.FileSystemInfo fsInfo in dirInfo.GetFileSystemInfos())
			{
				// Both flags must be set, so an entry marked only Directory fails this mask test.
				if ((fsInfo.Attributes & fileAttrs) == fileAttrs) 
				{
					// These three root folders are excluded by exact name, so they are never
					// counted as cards.
					if ( (fsInfo.FullName.CompareTo("\\Network") !=0)
						&& (fsInfo.FullName.CompareTo("\\SramDisk") !=0)
						&& (fsInfo.FullName.CompareTo("\\Temp") !=0)
						)
					{
						currentStorageCards=currentStorageCards +1;
						// The first match fills StorageCard1 and every later match writes
						// StorageCard2. With three cards, the last one listed is what remains
						// there.
						if (currentStorageCards==1)
						{
							strStorageCard1 = fsInfo.FullName;
							GetDiskFreeSpaceEx(fsInfo.FullName, ref StorageCard1.AvailableFreeSpace, ref StorageCard1.TotalSize, ref StorageCard1.TotalFreeSpace);
							StorageCard1.AvailableFreeSpaceKB = (StorageCard1.AvailableFreeSpace / 1024);
							StorageCard1.AvailableFreeSpaceMB = (StorageCard1.AvailableFreeSpace / 1024 / 1024);
							StorageCard1.TotalFreeSpaceKB = (StorageCard1.TotalFreeSpace / 1024);
							StorageCard1.TotalFreeSpaceMB = (StorageCard1.TotalFreeSpace / 1024 / 1024);
							StorageCard1.TotalSizeKB = (StorageCard1.TotalSize / 1024);
							StorageCard1.TotalSizeMB = (StorageCard1.TotalSize / 1024 / 1024);
						}
						else
						{
							strStorageCard2 = fsInfo.FullName;
							GetDiskFreeSpaceEx(fsInfo.FullName, ref StorageCard2.AvailableFreeSpace, ref StorageCard2.TotalSize, ref StorageCard2.TotalFreeSpace);
							StorageCard2.AvailableFreeSpaceKB = (StorageCard2.AvailableFreeSpace / 1024);
							StorageCard2.AvailableFreeSpaceMB = (StorageCard2.AvailableFreeSpace / 1024 / 1024);
							StorageCard2.TotalFreeSpaceKB = (StorageCard2.TotalFreeSpace / 1024);
							StorageCard2.TotalFreeSpaceMB = (StorageCard2.TotalFreeSpace / 1024 / 1024);
							StorageCard2.TotalSizeKB = (StorageCard2.TotalSize / 1024);
							StorageCard2.TotalSizeMB = (StorageCard2.TotalSize / 1024 / 1024);
						}
					}
				}
			}
		}
	}
}

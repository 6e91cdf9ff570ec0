namespace Common
{
	using Microsoft.Win32;

	/// <summary>
	/// Commits a registry hive of the device to its store.
	/// </summary>
	public class JVRegistry
	{
		public enum RootKey
		{
			HKEY_LOCAL_MACHINE,
			HKEY_CURRENT_USER
		}

		public static void SaveRegistryKey(RootKey rootKey)
		{
			if (rootKey == RootKey.HKEY_LOCAL_MACHINE)
				Registry.LocalMachine.Flush();
			else
				Registry.CurrentUser.Flush();
		}
	}
}

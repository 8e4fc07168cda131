/*
 * Stand-in for the outside FennelinLib registry-link library, which links a device key across the
 * 32-bit and 64-bit registry views on Windows. Mono's registry has a single view, so the key in
 * the "other view" already is the same key: creating or deleting the link has nothing to do.
 */
using System;

namespace FennelinLib
{
	public static class fennelinRegistry
	{
		/// <summary>
		/// Registry view flags (KEY_WOW64_64KEY, KEY_WOW64_32KEY).
		/// </summary>
		public enum RegSAM : int
		{
			WOW64_64Key = 0x0100,
			WOW64_32Key = 0x0200
		}

		public static readonly UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);

		public static bool is64BitProcess { get { return Environment.Is64BitProcess; } }

		public static bool is64BitOperatingSystem { get { return Environment.Is64BitOperatingSystem; } }

		public static void RegCreateLink(UIntPtr linkRoot, string linkKey, UIntPtr targetRoot, string targetKey, RegSAM linkView, RegSAM targetView)
		{
		}

		public static void RegDeleteLink(UIntPtr root, string key, RegSAM view)
		{
		}
	}
}

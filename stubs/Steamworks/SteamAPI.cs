// Stand-in for Steamworks.NET's SteamAPI and SteamApps: the client starts, and no DLC is installed.
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamAPI
	{
		/// <summary>The stand-in client always starts.</summary>
		public static bool Init() { return true; }
		public static void RunCallbacks() { }
		public static void Shutdown() { }
	}

	public static class SteamApps
	{
		/// <summary>
		/// Test hook: the DLC app ids that count as installed. Empty unless a test adds ids; the
		/// game's own calls (InstallDLC, UninstallDLC) never change it.
		/// </summary>
		public static readonly HashSet<uint> InstalledDlcForTests = new HashSet<uint>();

		public static bool BIsDlcInstalled(AppId_t appID) { return InstalledDlcForTests.Contains(appID.m_AppId); }

		/// <summary>Asks the store to download the DLC: nothing is bought or installed here.</summary>
		public static void InstallDLC(AppId_t nAppID) { }
		public static void UninstallDLC(AppId_t nAppID) { }
	}
}

// Stand-in for Steamworks.NET: no Steam client runs here, so Init refuses (ownership cannot be checked) and the rest does nothing.
using System.Text;

namespace Steamworks
{
	public struct AppId_t
	{
		public uint m_AppId;
		public AppId_t(uint value) { m_AppId = value; }
	}

	public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

	// This wrapper and its (absent) native side cannot disagree, so the version checks pass.
	public static class Packsize { public static bool Test() { return true; } }

	public static class DllCheck { public static bool Test() { return true; } }

	public static class SteamAPI
	{
		public static bool RestartAppIfNecessary(AppId_t unOwnAppID) { return false; }
		public static bool Init() { return false; }
		public static void RunCallbacks() { }
		public static void Shutdown() { }
	}

	public static class SteamClient { public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction) { } }

	public static class SteamUser { public static bool BLoggedOn() { return false; } }

	public static class SteamUserStats { public static bool RequestCurrentStats() { return false; } }
}

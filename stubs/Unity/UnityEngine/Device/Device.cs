// Stand-in for the Unity engine (UnityEngine): screen, device info, quality, gizmos and the bundle cache (configurable values).
namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen
	{
		// Settable so the host can pick the device's screen; a portrait phone by default.
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static float dpi { get; set; } = 420f;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static Resolution currentResolution => new Resolution { width = width, height = height };
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public enum DeviceType
	{
		Unknown,
		Handheld,
		Console,
		Desktop
	}

	public static class SystemInfo
	{
		public static string deviceModel { get; set; } = "StandIn Phone";
		public static string deviceName { get; set; } = "stand-in";
		public static string operatingSystem { get; set; } = "Android OS 7.0 / API-24";
		public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
		public static int systemMemorySize { get; set; } = 2048;
		public static int graphicsMemorySize { get; set; } = 512;
		public static int maxTextureSize { get; set; } = 4096;
		public static int processorCount { get; set; } = 4;
		public static string processorType { get; set; } = "ARMv7";
		public static string graphicsDeviceName { get; set; } = "StandIn GPU";
		public static string graphicsDeviceVendor { get; set; } = "StandIn";
	}

	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
	}

	public static class Gizmos
	{
		/// <summary>
		/// Draws nothing, while Unity's Gizmos.DrawGUITexture draws the texture in the Scene view.
		/// </summary>
		public static void DrawGUITexture(Rect screenRect, Texture texture) { }
	}

	public static class Caching
	{
		public static bool ready => true;
		public static int expirationDelay { get; set; } = 150 * 24 * 3600;
		/// <summary>
		/// Clears nothing and always reports success.
		/// </summary>
		public static bool CleanCache() => true;
		/// <summary>
		/// Always false here, whatever was loaded before, while Unity checks its bundle cache.
		/// </summary>
		public static bool IsVersionCached(string url, int version) => false;
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Mouse0 = 323
	}
}

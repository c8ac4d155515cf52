/// <summary>
/// Settings of the build: frame rate, platform and store ids (this build is the Android one of Google Play).
/// </summary>
public static class ApplicationSettings
{
	/// <summary>
	/// Platform_iOS is declared, but GetPlatform only ever returns Platform_Android in this build.
	/// </summary>
	public enum Platform
	{
		Platform_iOS,
		Platform_Android,
	}

	/// <summary>
	/// This build has a single store type, and GetPlatformType always returns it.
	/// </summary>
	public enum PlatformType
	{
		Type_Android_Google,
	}

	#region Members
	/// <summary>
	/// ApplicationManager.Awake passes this to Application.targetFrameRate.
	/// </summary>
	private const int TARGET_FRAME_RATE = 60;
	private const string BUNDLE_ID = "com.galdavo.seaanimalshow";
	/// <summary>The store's key of the app (Google Play licence key): a placeholder.</summary>
	private const string MARKET_ID = "GOOGLE_PLAY_LICENSE_KEY";
	#endregion

	#region Settings
	public static int GetTargetFrameRate()
	{
		return TARGET_FRAME_RATE;
	}

	public static Platform GetPlatform()
	{
		return Platform.Platform_Android;
	}

	public static PlatformType GetPlatformType()
	{
		return PlatformType.Type_Android_Google;
	}

	public static string GetMarketID()
	{
		return MARKET_ID;
	}

	public static string GetBundleID()
	{
		return BUNDLE_ID;
	}

	public static string GetGenericPlatformName()
	{
		return "Android";
	}
	#endregion
}

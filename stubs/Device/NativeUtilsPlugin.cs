// Stand-in for the device plug-in that reads the app's version: the version is a setting.
public static class NativeUtilsPlugin
{
	public static string VersionName = "1.0.0";

	public static string GetVersionName() => VersionName;
}

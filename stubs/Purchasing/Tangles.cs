// Stand-in for the classes the store plug-in generates to hold its keys: plain placeholder bytes, no key.
namespace UnityEngine.Purchasing.Security
{
	public static class GooglePlayTangle
	{
		public static byte[] Data() => new byte[] { 0 };
	}

	public static class AppleTangle
	{
		public static byte[] Data() => new byte[] { 0 };
	}
}

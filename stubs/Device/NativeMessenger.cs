// Stand-in for the device plug-in that shows native alerts: the alert is logged.
namespace Soltenix.Utils
{
	public static class NativeMessenger
	{
		public static void ShowAlert(string message) => UnityEngine.Debug.Log("Alert: " + message);
	}
}

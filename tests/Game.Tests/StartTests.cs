/*
 * Checks that a boot shows the loading scene while page bundles load, then opens the event scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void BootLoadsThePageBundlesThenOpensThePageScene ()
	{
		Boot (0.1f);
		Assert.NotNull (FindScene<LoadingScene> ());
		Run (3);
		Assert.Null (FindScene<LoadingScene> ());
		Assert.NotNull (FindScene<EventScene> ());
		Assert.True (AssetBundleManager.IsLoaded ("talent01", "ui_event"));
		Assert.Equal ("ひかり", TextOf ("NameText"));
	}
}

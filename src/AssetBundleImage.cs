/*
 * Shows a texture from an asset bundle on this object's Image, but only once that bundle is
 * loaded, and never starts a load itself. SetImage stores the bundle and asset names, adds the
 * component to a static list shared by every instance and tries to show the image at once.
 * RefreshAllImage retries each listed image that has not been shown yet, so images whose bundles
 * finished loading since then appear when it is called. OnDestroy takes the component off the
 * list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// アセットバンドルの画像をImageに表示する。ロードは行わず、ロード済みのときだけ表示する
/// </summary>
public class AssetBundleImage : MonoBehaviour
{
	private static List<AssetBundleImage> instances = new List<AssetBundleImage> ();

	public string AssetName { get; private set; }

	private string assetBundleName;
	private bool setNativeSize;
	private bool isShown;

	public void SetImage (string assetBundleName, string assetName, bool setNativeSize = false)
	{
		this.assetBundleName = assetBundleName;
		this.AssetName = assetName;
		this.setNativeSize = setNativeSize;
		isShown = false;
		if (!instances.Contains (this)) {
			instances.Add (this);
		}
		show ();
	}

	/// <summary>
	/// あとからロードされたバンドルの画像を表示する
	/// </summary>
	public static void RefreshAllImage ()
	{
		foreach (var image in instances.ToArray ()) {
			if (!image.isShown) {
				image.show ();
			}
		}
	}

	void OnDestroy ()
	{
		instances.Remove (this);
	}

	private void show ()
	{
		if (!AssetBundleManager.IsLoaded (assetBundleName)) {
			return;
		}
		var texture = AssetBundleManager.LoadAsset<Texture2D> (assetBundleName, AssetName);
		// A missing asset leaves isShown false, so a later RefreshAllImage tries again.
		if (texture == null) {
			return;
		}
		var image = GetComponent<Image> ();
		image.sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), Vector2.one * 0.5f);
		if (setNativeSize) {
			image.SetNativeSize ();
		}
		isShown = true;
	}
}

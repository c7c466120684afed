/*
 * Inspector-assigned references that PhotoScene uses for layout, the loading state, the photo and
 * closing.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class PhotoView
{
	public RectTransform PanelRT;
	public RectTransform PhotoPanelRT;
	public AssetBundleImage PhotoImage;
	public RectTransform LoadingPanelRT;
	public Button Closebutton;

}

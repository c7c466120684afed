/*
 * Serialized UI references for AlbumScene; the order of PhotoImages fixes which photo number each
 * slot shows.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[Serializable]
public class AlbumView
{
	public RectTransform PanelRT;
	public RectTransform BodyRT;
	public GameObject LoadingPanelGO;
	public AssetBundleImage[] PhotoImages;
	public Button CloseButton;
	public EventSystem EventSystem;
}

/*
 * Plain data holder for native ad content: short and long text, button label and image URLs.
 */
using UnityEngine;

public class AdSwitcherNativeAdData
{
	public string shortText;
	public string longText;
	public string buttonText;
	public string imageUrl;
	public string iconImageUrl;
}

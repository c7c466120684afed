/// <summary>
/// Three banner sizes, each named by width by height in pixels.
/// </summary>
public enum BannerAdSize
{
	Size_320x50,
	Size_320x100,
	Size_300x250
}

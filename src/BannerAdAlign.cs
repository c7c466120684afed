/// <summary>
/// Six banner placements: left, center or right, at top or bottom.
/// </summary>
public enum BannerAdAlign
{
	TopLeft,
	TopCenter,
	TopRight,
	BottomLeft,
	BottomCenter,
	BottomRight
}

/// <summary>
/// Enumerates two ad switching modes, Ratio and Rotate.
/// </summary>
public enum AdSwitchType
{
	Ratio,
	Rotate,
}

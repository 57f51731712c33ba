/// <summary>
/// Ten lowercase tweenable property names, from position at 0 to color at 9.
/// </summary>
public enum LeanProp
{
	position,
	localPosition,
	x,
	y,
	z,
	localX,
	localY,
	localZ,
	scale,
	color
}

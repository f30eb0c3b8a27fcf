/// <summary>
/// A direction; NONE is first, so it is the default value.
/// </summary>
public enum Direction {
	NONE,
	LEFT,
	RIGHT,
	UP,
	DOWN
}

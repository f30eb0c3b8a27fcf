/// <summary>
/// The two race colours, used as indexes 0 and 1 by Flag.
/// </summary>
public enum PlayerColor {
	RED,
	BLUE
}

/// <summary>
/// Level kinds; NORMAL is the only member and the default.
/// </summary>
public enum LevelType {
	NORMAL
}

/// <summary>
/// Point results that leave the endless chopper's speed unchanged.
/// </summary>
public enum PlayerResult {
	WORST,
	WRONG
}

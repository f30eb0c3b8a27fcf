/// <summary>
/// Every facing-left state stands below FLY_RIGHT; Chopper.setMoveTo relies on that order.
/// </summary>
public enum ChopperState {
	LANDED_LEFT,
	FLY_LEFT,
	FALL_LEFT,
	FLY_RIGHT,
	LANDED_RIGHT,
	FALL_RIGHT,
	RESPAWNING
}

/// <summary>
/// What a watched video pays for; NONE is the starting value.
/// </summary>
public enum VideoState {
	NONE,
	WATCH_TO_EARN_100,
	WATCH_TO_SKIP
}

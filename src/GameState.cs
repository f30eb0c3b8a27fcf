/// <summary>
/// What GameEngine is doing: a menu, a level's phases, or a pause.
/// </summary>
public enum GameState {
	MAIN_MENU,
	SELECT_MODE,
	SELECT_CHAPTER,
	SETTINGS,
	SHOP,
	MULTIPLAYER_CONNECTION,
	COUNTING,
	WAITING_FOR_START,
	PLAYING,
	PAUSED,
	WIN,
	LOST
}

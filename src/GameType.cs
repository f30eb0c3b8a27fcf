/// <summary>
/// Game mode that picks the level prefab: a chapter level, the endless level or the online race.
/// </summary>
public enum GameType {
	CHAPTER,
	ENDLESS,
	MULTIPLAYER
}

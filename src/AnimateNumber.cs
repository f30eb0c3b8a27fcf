/// <summary>
/// Which hand waves: LEFT and RIGHT index AnimatedHands.anims, BOTH is 2.
/// </summary>
public enum AnimateNumber {
	LEFT,
	RIGHT,
	BOTH
}

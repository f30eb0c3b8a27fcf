// Stand-in for the EZ GUI packed (atlas) sprite: its tint and size.
using UnityEngine;

public class PackedSprite : MonoBehaviour
{
	public Color color = Color.white;
	public float width;
	public float height;

	public void SetColor(Color c) { color = c; }
}

// Stand-in for the EZ GUI text label.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public string Text { get; set; }
}

// Stand-in for the native share-sheet plug-in: writes what would be shared.
using UnityEngine;

public static class SPShareUtility
{
	public static void ShareMedia(string caption, string text, Texture2D image)
	{
		Debug.Log("Share: " + caption + " | " + text + " | image " + image.width + "x" + image.height);
	}
}

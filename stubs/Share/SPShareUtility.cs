// Stand-in for the native share-sheet plug-in: prints what would be shared.
using UnityEngine;

public static class SPShareUtility
{
	public static void ShareMedia(string title, string text, Texture2D image)
	{
		Debug.Log("[share] " + title + " | " + text + " | " + (image != null ? "image " + image.width + "x" + image.height : "no image"));
	}
}

using UnityEngine;
using System.Collections;

/// <summary>
/// Social sharing wrapper.
/// </summary>
public class SocialHandler : MonoBehaviour {
	
    public string gameTitle = "Risky Rescue";
    public string hashtag = "#riskyrescuegame";

    public void shareLevelResult(int res)
    {
        string caption = this.gameTitle;
        
        // For example, res 12 gives "Just passed level 12 in #riskyrescuegame !".
        string message = "Just passed level "+res+" in "+hashtag+" !";

        shareResultImage(caption,message);
    }
    
    public void shareEndlessResult(int res)
    {
        string caption = this.gameTitle;
        
        string message = "Wow, just scored "+res+" in "+hashtag+" !";

        shareResultImage(caption,message);
    }

    public void shareResultImage(string caption,string mess)
    {
        Debug.Log("Sharing image!");

        StartCoroutine(PostScreenShot(caption,mess));
    }

	IEnumerator PostScreenShot(string caption, string content)
    {
        // Waits until the frame is fully rendered so ReadPixels captures the finished screen.
        yield return new WaitForEndOfFrame();
		
        int width = Screen.width;
        int height = Screen.height;
		
        //Create a 2D texture with the screen's width and height
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

        //Read screen image to the texture.
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        // Apply pushes the read pixels into the texture before it is shared.
        tex.Apply();

        // ShareMedia must be done with tex by the time it returns, because tex is destroyed right
        // after.
        SPShareUtility.ShareMedia(caption, content, tex);
		
        Destroy(tex);               //you should destroy when the texture is not used anymore            
    }
}

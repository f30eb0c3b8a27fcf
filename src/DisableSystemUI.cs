/*
 * Static helper that returns at once unless running on Android.
 */
using UnityEngine;

public class DisableSystemUI : MonoBehaviour 
{

    public static void DisableNavUI()
    {
        if (Application.platform != RuntimePlatform.Android)
            return;
    }
	
}

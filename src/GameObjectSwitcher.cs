/*
 * Shows or hides gameObj each time the base ObjectSwitcher flips its state.
 */
using UnityEngine;

public class GameObjectSwitcher : ObjectSwitcher {

	public GameObject gameObj;

	protected override void switchObject(bool flag)
	{
		gameObj.SetActive(flag);
	}
}

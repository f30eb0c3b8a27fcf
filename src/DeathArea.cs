using UnityEngine;

/// <summary>
/// Class dealing with death area under the level - i.e. invisible area that makes sure
/// that every victim falling into water dies.
/// </summary>
public class DeathArea : MonoBehaviour
{
	protected ChopperLevel level;

	public void initLevel(ChopperLevel lev)
	{
		level = lev;
	}

	private void OnTriggerEnter2D(Collider2D collid)
	{
		Debug.Log("Collided : " + collid.gameObject.name);

		// Only objects tagged "collectable" count. They are assumed to carry a Victim component.
		if (collid.gameObject.tag == "collectable")
		{
			Debug.Log("HAS COLLECTABLE DEAD!");
			Victim victim = collid.gameObject.GetComponent<Victim>();
			// The victim is marked dead before the level is told about the loss.
			victim.handleDied();

			level.handleLostVictim();
		}
	}

	void Start()
	{

	}

	void Update()
	{

	}
}

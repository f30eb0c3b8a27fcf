// Stand-in for the EZ GUI panel: BringIn shows the panel's object, Dismiss hides it.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public void BringIn() { gameObject.SetActive(true); }

	public void Dismiss() { gameObject.SetActive(false); }
}

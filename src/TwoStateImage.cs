/*
 * Switches between two child objects, so that exactly one is active.
 */
using UnityEngine;

public class TwoStateImage : MonoBehaviour {

	public GameObject enabledObject;
	public GameObject disabledObject;
	public bool enabled;

	protected UIPanel pan;
	// Use this for initialization
	void Start () {
		pan = GetComponent<UIPanel>();
	}

	public void show() {
		if (pan != null) {
			pan.BringIn();
		}
	}

	public void switchImage() {
		setEnabled(!enabled);
	}

	public bool isEnabled() {
		// Reads the enabled object's active state in the hierarchy, not the enabled field.
		return enabledObject.activeInHierarchy;
	}

	public void setEnabled (bool flag) {
		enabled = flag;
		if (flag) {
			enabledObject.SetActive(true);
			disabledObject.SetActive(false);
		} else {
			enabledObject.SetActive(false);
			disabledObject.SetActive(true);
		}
	}
}

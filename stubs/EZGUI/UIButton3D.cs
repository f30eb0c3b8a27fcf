// Stand-in for the EZ GUI 3D button, its IUIObject interface and value-changed delegate; the host
// presses it with Press(), as a touch on it would.
using UnityEngine;

public interface IUIObject
{
}

public delegate void EZValueChangedDelegate(IUIObject obj);

public class UIButton3D : MonoBehaviour, IUIObject
{
	EZValueChangedDelegate valueChanged;

	public void AddValueChangedDelegate(EZValueChangedDelegate del) { valueChanged += del; }

	/// <summary>Host side: a touch on the button.</summary>
	public void Press()
	{
		if (valueChanged != null)
		{
			valueChanged(this);
		}
	}
}

/*
 * Shows or hides all to match the toggle, set once on Awake and then polled each frame, acting
 * only when the state changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class MPO_UsePassword : MonoBehaviour
{
	public GameObject all;

	public Toggle toggle;

	private bool lastIsOn;

	private void Awake()
	{
		this.lastIsOn = this.toggle.isOn;
		this.all.SetActive(this.toggle.isOn);
	}

	private void Update()
	{
		if (this.toggle.isOn != this.lastIsOn)
		{
			this.all.SetActive(this.toggle.isOn);
			this.lastIsOn = this.toggle.isOn;
		}
	}
}

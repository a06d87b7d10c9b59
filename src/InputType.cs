/*
 * Chooses the input UI from the PlayerPrefs value "Input1": 0 or a missing value shows PC
 * controls, 1 shows mobile controls with the joystick, and any other value shows mobile controls
 * with keys.
 */
using UnityEngine;

public class InputType : MonoBehaviour
{
	public GameObject Joystick;

	public GameObject Keys;

	public GameObject PCInput;

	public GameObject MobileInput;

	private void Awake()
	{
		int inputType = PlayerPrefs.GetInt("Input1", 0);
		if (inputType == 0)
		{
			this.PCInput.SetActive(true);
			this.MobileInput.SetActive(false);
		}
		else if (inputType == 1)
		{
			this.PCInput.SetActive(false);
			this.MobileInput.SetActive(true);
			this.Joystick.SetActive(true);
			this.Keys.SetActive(false);
		}
		else
		{
			this.PCInput.SetActive(false);
			this.MobileInput.SetActive(true);
			this.Joystick.SetActive(false);
			this.Keys.SetActive(true);
		}
	}
}

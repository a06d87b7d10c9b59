using UnityEngine;

public class InputType : MonoBehaviour
{
	public GameObject Joystick;

	public GameObject Keys;

	public GameObject PCInput;

	public GameObject MobileInput;

	private void Awake()
	{
		int num = 1;
		num = PlayerPrefs.GetInt("Input1", 0);
		if (num == 0)
		{
			this.PCInput.SetActive(true);
			this.MobileInput.SetActive(false);
		}
		else if (num == 1)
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

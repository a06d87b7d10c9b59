/*
 * Keeps the Shadows toggle in step with the "Shadow" PlayerPrefs flag, which defaults to on. The
 * toggle is loaded at Start, and each change is written back on the next frame; ShadowSet reads
 * the same key.
 */
using UnityEngine;
using UnityEngine.UI;

public class Option_Shadows : MonoBehaviour
{
	private bool UseShadows
	{
		get
		{
			return PlayerPrefs.GetInt("Shadow", 1) > 0;
		}
		set
		{
			if (value)
			{
				PlayerPrefs.SetInt("Shadow", 1);
			}
			else
			{
				PlayerPrefs.SetInt("Shadow", 0);
			}
		}
	}

	public Toggle Shadows;

	private void Start()
	{
		this.Shadows.isOn = this.UseShadows;
	}

	private void Update()
	{
		if (this.UseShadows != this.Shadows.isOn)
		{
			this.UseShadows = this.Shadows.isOn;
		}
	}
}

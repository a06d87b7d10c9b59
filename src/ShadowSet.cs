/*
 * At Start, sets this light to hard shadows or none from the "Shadow" PlayerPrefs flag, which
 * defaults to on. Later changes take effect only when Start runs again.
 */
using UnityEngine;

public class ShadowSet : MonoBehaviour
{
	public Light myLight;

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

	private void Start()
	{
		if (this.UseShadows)
		{
			this.myLight.shadows = LightShadows.Hard;
		}
		else
		{
			this.myLight.shadows = LightShadows.None;
		}
	}
}

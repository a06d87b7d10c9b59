/*
 * Remaps keyboard input through the saved bindings. A default key is looked up as an action name,
 * that name is looked up as the bound key, and the raw key is used if either lookup fails. The
 * object persists across scenes, and a static flag makes later copies destroy themselves.
 */
using UnityEngine;

public class InputPortable : MonoBehaviour
{
	public static bool Exists;

	private static SaveController save
	{
		get
		{
			return Virtual.Save;
		}
	}

	private void Awake()
	{
		if (InputPortable.Exists)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
			InputPortable.Exists = true;
		}
	}

	public static bool GetKeyDown(KeyCode key)
	{
		// Any exception in the two lookups falls back to the unmapped key.
		bool result;
		try
		{
			string keyName = InputPortable.save.Data.Input.DefaultKeys[key];
			KeyCode boundKey = InputPortable.save.Data.Input.InputSaved[keyName];
			result = Input.GetKeyDown(boundKey);
		}
		catch
		{
			result = Input.GetKeyDown(key);
		}
		return result;
	}

	public static bool GetKey(KeyCode key)
	{
		bool result;
		try
		{
			string keyName = InputPortable.save.Data.Input.DefaultKeys[key];
			KeyCode boundKey = InputPortable.save.Data.Input.InputSaved[keyName];
			result = Input.GetKey(boundKey);
		}
		catch
		{
			result = Input.GetKey(key);
		}
		return result;
	}

	/// <summary>
	/// Builds a digital axis from W/S and A/D through the remapped keys. When both directions are
	/// held, W or A wins, giving 1 for Vertical and -1 for Horizontal. Unknown axis names are
	/// logged and return 0.
	/// </summary>
	public static float GetAxisRaw(string axis)
	{
		float result = 0f;
		switch (axis)
		{
		case "Vertical":
			if (InputPortable.GetKey(KeyCode.W))
			{
				result = 1f;
			}
			else if (InputPortable.GetKey(KeyCode.S))
			{
				result = -1f;
			}
			return result;
		case "Horizontal":
			if (InputPortable.GetKey(KeyCode.A))
			{
				result = -1f;
			}
			else if (InputPortable.GetKey(KeyCode.D))
			{
				result = 1f;
			}
			return result;
		}
		Debug.Log("Wrong axis " + axis);
		return result;
	}
}

/*
 * Singleton holding level and experience in the saved profile. AddEXP adds experience and coins,
 * and Update turns each full OneLevel of progress into a level, at most one level per frame.
 */
using System;
using UnityEngine;

public class ProfileProgress : MonoBehaviour
{
	private SaveController Save;

	public float OneLevel = 150f;

	public int curLevel
	{
		get
		{
			return this.Save.Data.Profile.Level;
		}
		set
		{
			this.Save.Data.Profile.Level = value;
		}
	}

	public float Progress
	{
		get
		{
			float result = 0f;
			// Returns 0 if the read fails, for example before Start has set Save.
			try
			{
				result = this.Save.Data.Profile.Progress;
			}
			catch
			{
			}
			return result;
		}
		set
		{
			this.Save.Data.Profile.Progress = value;
		}
	}

	private void Awake()
	{
		if (Virtual.Profile != null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			Virtual.Profile = this;
		}
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	private void Start()
	{
		this.Save = Virtual.Save;
	}

	private void Update()
	{
		if (this.OneLevel <= this.Progress)
		{
			// Example: with OneLevel 150 and Progress 320, two frames raise the level twice and
			// leave 20.
			this.Progress -= this.OneLevel;
			Virtual.Service.NewAchivement("Level");
			this.curLevel++;
			SA.AndroidNative.Firebase.Analytics.LogEvent("LevelUp", null);
		}
	}

	public void AddEXP(float exp, float money)
	{
		this.Progress += exp;
		// The money amount is truncated toward zero by the int cast.
		this.Save.Data.Profile.Coins += (int)money;
	}
}

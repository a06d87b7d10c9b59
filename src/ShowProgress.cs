/*
 * Displays the player's level, a progress bar and a Google Play avatar. If Virtual already caches
 * an icon, it is shown at once and the level is read once. Otherwise AutoUpdate refreshes the
 * level every second until the signed-in player's icon is available. It then turns the icon into a
 * sprite, caches it and stops repeating.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShowProgress : MonoBehaviour
{
	public Image Progress;

	public Text Level;

	public Image PlayerIcon;

	private bool HasSprite;

	public ProfileProgress Profile
	{
		get
		{
			return Virtual.Profile;
		}
	}

	private void Start()
	{
		if (Virtual.HasIcon)
		{
			this.PlayerIcon.sprite = Virtual.PlayerIcon;
			this.UpdatePlayerInfo();
		}
		else
		{
			this.AutoUpdate();
			base.InvokeRepeating("AutoUpdate", 1f, 1f);
		}
		SA.Common.Pattern.Singleton<GooglePlayConnection>.Instance.Connect();
	}

	public void UpdatePlayerInfo()
	{
		if (this.Profile != null)
		{
			// The bar is full at 150 progress, the default OneLevel in ProfileProgress. With no
			// profile it shows level 1 and an empty bar.
			this.Progress.fillAmount = this.Profile.Progress / 150f;
			this.Level.text = this.Profile.curLevel.ToString();
		}
		else
		{
			this.Progress.fillAmount = 0f;
			this.Level.text = "1";
		}
	}

	private void AvatarLoaded()
	{
	}

	private void AutoUpdate()
	{
		this.UpdatePlayerInfo();
		if (!Virtual.HasIcon && SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player != null && SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.hasIconImage)
		{
			Texture2D icon = SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.icon;
			// A pivot of Vector2.zero places the sprite's origin at its bottom-left corner.
			Virtual.PlayerIcon = Sprite.Create(icon, new Rect(0f, 0f, icon.width, icon.height), Vector2.zero);
			this.PlayerIcon.sprite = Virtual.PlayerIcon;
			Virtual.HasIcon = true;
			base.CancelInvoke("AutoUpdate");
		}
	}
}

/*
 * One weapon's toggle button in the ban list. It reads its entry in the controller's BanWeapon by
 * id, dims both icons and shows the ban mark while that weapon is disabled, and passes clicks to
 * the controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponBanHelper : MonoBehaviour
{
	public GameObject go;

	public WeaponBanController Controller;

	public int id;

	public Image Icon;

	public Image Icon2;

	public Color Active;

	public Color Disactive;

	public Image BanIt;

	private bool LastState;

	public void Set(SaveWeapon weapon, int id)
	{
		this.Icon.sprite = weapon.NotUsedSprite;
		this.id = id;
		this.BanIt.enabled = false;
	}

	public void DoUpdate()
	{
		// Redraws unconditionally and records the state, so the Update check below stays quiet
		// until the state changes again.
		this.LastState = this.Controller.BanWeapon[this.id].Enabled;
		if (this.LastState)
		{
			this.Icon.color = this.Active;
			this.Icon2.color = this.Active;
			this.BanIt.enabled = false;
		}
		else
		{
			this.Icon.color = this.Disactive;
			this.Icon2.color = this.Disactive;
			this.BanIt.enabled = true;
		}
	}

	private void Update()
	{
		// Polling each frame catches changes made directly to the list, such as the server's own
		// ChangeActivate, without waiting for SyncBan.
		if (this.Controller.BanWeapon[this.id].Enabled != this.LastState)
		{
			this.LastState = this.Controller.BanWeapon[this.id].Enabled;
			if (this.LastState)
			{
				this.Icon.color = this.Active;
				this.Icon2.color = this.Active;
				this.BanIt.enabled = false;
			}
			else
			{
				this.Icon.color = this.Disactive;
				this.Icon2.color = this.Disactive;
				this.BanIt.enabled = true;
			}
		}
	}

	public void ChangeState()
	{
		// On clients ChangeActivate does nothing, so only clicks on the server change bans.
		this.Controller.ChangeActivate(this.id);
	}
}

/*
 * A per-match list that enables or bans each weapon, with one toggle button per weapon built from
 * a template. Start adds one enabled entry and one button for each saved weapon. The server edits
 * the list through ChangeActivate, copies it into Virtual.WeaponOnServer, and sends the whole
 * on/off array to all clients by buffered RPC. SyncBan applies that array by index, so every
 * client must build its list in the same weapon order.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

[ProtoContract]
public class WeaponBanArrow
{
	public WeaponBan[] All;
}

[ProtoContract]
[Serializable]
public class WeaponBan
{
	[ProtoMember(1)]
	public WeaponType Weapon;

	[ProtoMember(2)]
	public bool Enabled;
}

public class WeaponBanController : MonoBehaviour
{
	public List<WeaponBan> BanWeapon = new List<WeaponBan>(0);

	public PhotonView PView;

	public WeaponBanHelper Helper;

	public Transform ChildHere;

	private bool Started;

	private List<WeaponBanHelper> Helpers = new List<WeaponBanHelper>(0);

	private Vector3 zero = Vector3.zero;

	private Quaternion identity = Quaternion.identity;

	private Vector3 one = Vector3.one;

	public PhotonView View
	{
		get
		{
			return this.PView;
		}
	}

	[PunRPC]
	private void SyncBan(bool[] enabledStates)
	{
		// A buffered RPC can arrive before Start has run, so the list is built first; the Started
		// flag keeps Start from building it twice.
		if (!this.Started)
		{
			this.Start();
		}
		for (int i = 0; i < enabledStates.Length; i++)
		{
			this.BanWeapon[i].Enabled = enabledStates[i];
		}
		for (int j = 0; j < this.Helpers.Count; j++)
		{
			this.Helpers[j].DoUpdate();
		}
	}

	private void Start()
	{
		if (!this.Started)
		{
			foreach (SaveWeapon saveWeapon in Virtual.Save.Weapons)
			{
				this.BanWeapon.Add(new WeaponBan
				{
					Weapon = saveWeapon.Type,
					Enabled = true
				});
				// The template is configured before Helper.go is cloned, so the clone carries this
				// weapon's icon and its index in BanWeapon as id.
				this.Helper.Set(saveWeapon, this.Helpers.Count);
				GameObject helperObject = UnityEngine.Object.Instantiate<GameObject>(this.Helper.go, this.zero, this.identity, this.ChildHere);
				Transform helperTransform = helperObject.transform;
				// Resetting the local transform after parenting puts each button at the parent's
				// origin with unit scale.
				helperTransform.localPosition = this.zero;
				helperTransform.localRotation = this.identity;
				helperTransform.localScale = this.one;
				this.Helpers.Add(helperObject.GetComponent<WeaponBanHelper>());
			}
			if (Virtual.isServer)
			{
				// ToArray makes a new array that still holds the same WeaponBan objects.
				Virtual.WeaponOnServer = this.BanWeapon.ToArray();
			}
		}
		this.Started = true;
	}

	public void ChangeActivate(int id)
	{
		if (Virtual.isServer)
		{
			int enabledCount = 0;
			foreach (WeaponBan weaponBan in this.BanWeapon)
			{
				if (weaponBan.Enabled)
				{
					enabledCount++;
				}
			}
			// The last enabled weapon can't be disabled. With 3 of 5 enabled, any toggle goes
			// through; with 1 of 5 enabled, only turning a disabled one on works.
			if (enabledCount > 1 || !this.BanWeapon[id].Enabled)
			{
				this.BanWeapon[id].Enabled = !this.BanWeapon[id].Enabled;
				Virtual.WeaponOnServer = this.BanWeapon.ToArray();
				List<bool> enabledStates = new List<bool>();
				foreach (WeaponBan ban in this.BanWeapon)
				{
					enabledStates.Add(ban.Enabled);
				}
				this.View.RPC("SyncBan", PhotonTargets.AllBuffered, new object[]
				{
					enabledStates.ToArray()
				});
			}
		}
	}

	private static Type thisClassType = typeof(WeaponBanController);
}

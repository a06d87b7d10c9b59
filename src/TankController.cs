/*
 * Drives one networked tank. On the owner, Start syncs the player ID, colours, and default and
 * chosen weapons through buffered Photon RPCs, taking the server's weapon bans into account.
 * Update shows damage smoke or fire from the health ratio and reads input for owned non-AI tanks.
 * For the owner, or the server's AI, it also ends a buffered bomb, triggers death at zero health
 * and broadcasts addon changes. ApplyDamage takes damage from the shield first, and Die reports
 * statistics, spawns an explosion, schedules a respawn and destroys the networked tank.
 */
using System;
using UnityEngine;
using System.Linq;

[Serializable]
public class Weapon
{
	public string Name;
	public GameObject All;
	public GameObject SendHere;
	public bool Pressed;
	public WeaponType Type;
	public GameObject Bullet;
	public int Clips;
	public float Timer;
	public float AddTimer;
	public bool NeedPress;
}
/// <summary>
/// Pairs an addon name with its script. UpdateAddon matches the Name and invokes that script's
/// "UpdateAddon" method.
/// </summary>
[Serializable]
public class AddonBase
{
	public string Name;
	public MonoBehaviour AddonScript;
}
public class TankController : MonoBehaviour
{
	public float SpeedModifer = 1;
	public float Health = 100;
	public float Multiplay = 5;
	public PhotonView PView;
	public PhotonView View
	{
		get
		{
			return this.PView;
		}
	}

	/// <summary>
	/// Overwrites Health with the received whole number.
	/// </summary>
	[PunRPC]
	public void SetHealth(int hp)
	{
		Health = hp;
	}

	public Rigidbody TankRig;
	public Transform Tank;
	private Vector3 TankRotation;
	public Vector3 WeaponRotation;
	private float Timer;

	public Transform Weapon;
	public GameObject[] Explosion;
	public Transform ExplosionPoint;
	public GameObject All;
	/// <summary>
	/// Set by SetBufferWeapon. While it is set, Fire detonates InBuffer instead of shooting.
	/// </summary>
	private bool HasBuffer;
	public GameObject InBuffer;
	public Vector2 Input;
	public float WeaponRotating;
	public float WeaponRotationNaw;
	public Gun_All AllGuns;

	public GameObject Generator;
	public AIController MyAi;

	public Color WeaponColor;
	public Color TankColor;
	public MeshRenderer[] WeaponToColor;
	public MeshRenderer TankToColor;
	public ThePlayer Player;
	bool Mine;
	bool isServer;

	/// <summary>
	/// Takes the screen vector from the tank to the mouse and returns 0 within a squared distance
	/// of 0.1. The atan2 angle gets the tank yaw plus 90 added, is mirrored as 360 minus itself,
	/// and negatives are wrapped. For example, mouse straight up with yaw 0 gives 90+90=180, then
	/// 180, which Update turns into 0.
	/// </summary>
	private float AngleWeapon()
	{
		Vector3 toMouse = UnityEngine.Input.mousePosition - CameraPosition.cam.WorldToScreenPoint(Tank.position);
		if (toMouse.sqrMagnitude < 0.1f)
		{
			return 0f;
		}
		float angle = Mathf.Atan2(toMouse.y, toMouse.x) * Mathf.Rad2Deg;
		angle += this.TankRotation.y + 90f;
		angle = 360f - angle;
		if (angle < 0f)
		{
			angle += 360f;
		}
		return angle;
	}

	public GameObject gameObj;
	public string CurAddon;
	string LastAddon;
	public AddonBase[] Addons;
	public int CurAddonID;
	public ShieldAnimator Shield;
	SaveController Save;
	public int PlayerID;
	public PlayerOnServer MyPlayer;
	public FlagOnPlayer FlagController;
	public Color RedTeam;
	public Color BlueTeam;
	public MeshRenderer TankHead;
	public WeaponType UsedWeaponType;
	public CameraPosition CameraPosition;
	Vector3 centerScreen;
	public GameObject DamageSmoke;
	public GameObject DamageFire;
	int inputType;
	bool Spawned;

	Vector3 zero = Vector3.zero;
	GameModeType MainGameMode;
	void Update()
	{
		// MyPlayer is looked up from PlayerID every frame until the view is found.
		if(MyPlayer == null)
		{
			PhotonView playerView = PhotonView.Find(PlayerID);
			if(playerView != null)
			{
				MyPlayer = playerView.GetComponent<PlayerOnServer>();
			}
		}
		float percent = 100f;
		if(MyPlayer != null)
		{
			// Health is taken as a percentage of the tank type's maximum. For example, 60 of 100
			// shows smoke, exactly 50 or 40 shows fire, and 75 or more shows neither. Without
			// MyPlayer it stays at 100.
			percent = Health/Save.NullTanks[MyPlayer.TankID].Health*100f;
		}
		if(percent < 75f)
		{
			if(percent > 50f)
			{
				if(!DamageSmoke.activeSelf)
				{
					DamageSmoke.SetActive(true);
				}
				if(DamageFire.activeSelf)
				{
					DamageFire.SetActive(false);
				}
			}
			else
			{
				if(DamageSmoke.activeSelf)
				{
					DamageSmoke.SetActive(false);
				}
				if(!DamageFire.activeSelf)
				{
					DamageFire.SetActive(true);
				}
			}
		}
		else
		{
			if(DamageSmoke.activeSelf)
			{
				DamageSmoke.SetActive(false);
			}
			if(DamageFire.activeSelf)
			{
				DamageFire.SetActive(false);
			}
		}
		if(Mine)
		{
			if(!AllGuns.isAI)
			{
				// Right-mouse aiming and mouse firing apply only when the saved "Input1" input
				// type is 0.
				if(InputPortable.GetKey(KeyCode.Mouse1) && inputType == 0)
				{
					float angle = AngleWeapon()-180;
					this.RotateWeaponBySmoothToDegree(angle);
				}
				float x = InputPortable.GetAxisRaw("Horizontal");
				float y = InputPortable.GetAxisRaw("Vertical");
				this.Move(new Vector2(x, y));
				// Fire runs on the frame the button goes down, and FirePressed runs on every frame
				// it is held.
				if(UnityEngine.Input.GetKeyDown(KeyCode.Space) || InputPortable.GetKeyDown(KeyCode.Joystick1Button3) || (InputPortable.GetKeyDown(KeyCode.Mouse0) && inputType == 0))
				{
					this.Fire();
				}
				if(UnityEngine.Input.GetKey(KeyCode.Space) || InputPortable.GetKey(KeyCode.Joystick1Button3) || (InputPortable.GetKey(KeyCode.Mouse0) && inputType == 0))
				{
					this.FirePressed();
				}
			}
		}
		if(Mine || (isServer && AllGuns.isAI))
		{
			if(HasBuffer)
			{
				// A buffered object that has been destroyed reads as null. The buffer is then
				// cleared, the weapon cooldown and a fire delay of 0.14 seconds are set, and the
				// default weapon is restored for everyone.
				if (InBuffer == null)
				{
					HasBuffer = false;
					InBuffer = null;
					this.AllGuns.curWeapon.Timer = (Time.time + this.AllGuns.curWeapon.AddTimer);
					AllGuns.LastFireTime = Time.time+0.14f;
					View.RPC("ChangeWeapon",PhotonTargets.AllBuffered, (int)this.UsedWeaponType);
				}
			}
			if(Health <= 0)
			{
				// This re-enters ApplyDamage with the tank's own ID as killer, and the Death flag
				// lets Die run only once.
				ApplyDamage(1f,0,this.PlayerID);
			}
			// LastAddon changes only inside UpdateAddon, so the broadcast repeats each frame until
			// that RPC has run here.
			if(LastAddon != CurAddon)
			{
				View.RPC("UpdateAddon",PhotonTargets.AllBuffered,CurAddon);
			}
		}
	}
	[PunRPC]
	void UpdateAddon(string addon)
	{
		LastAddon = addon;
		CurAddon = addon;
		// The first name match wins, and Invoke with delay 0 calls the script's method of that
		// name. An unknown name leaves CurAddonID unchanged.
		for (int i = 0; i < Addons.Length; i++)
		{
			if(Addons[i].Name == addon)
			{
				this.CurAddonID = i;
				Addons[i].AddonScript.Invoke("UpdateAddon",0);
				break;
			}
		}
	}
	public void SetBufferWeapon(GameObject bomb)
	{
		// The call is ignored unless this is the owner's tank or an AI tank.
		if (this.Mine || MyAi != null)
		{
			this.HasBuffer = true;
			this.InBuffer = bomb;
		}
	}

	/// <summary>
	/// Brings the yaw back into range with one 360 step, so 190 becomes -170.
	/// </summary>
	private void CheckWeaponRotation()
	{
		if (this.WeaponRotation.y > 180)
		{
			this.WeaponRotation.y-=360;
		}
		else if (this.WeaponRotation.y < -180)
		{
			this.WeaponRotation.y+=360;
		}
		this.WeaponRotationNaw = this.WeaponRotation.y;
	}

	[PunRPC]
	void NewTankColor(float[] c, int tankID)
	{
		TankHead.material.mainTexture = Virtual.Save.NullTanks[tankID].TankHeadSprite.texture;
		TankToColor.material.mainTexture = Virtual.Save.NullTanks[tankID].TankSprite.texture;
		// Other clients and AI tanks take the colour sent in c. The owner tints with its own
		// MyPlayer colour and raises the render queue by 1000.
		if(!Mine || MyAi)
		{
			this.TankColor = new color(c);
			this.TankToColor.material.color = TankColor;

		}else
		{
			TankHead.material.renderQueue+=1000;
			TankToColor.material.renderQueue+=1000;
			this.TankToColor.material.color = MyPlayer.Tank;
		}
	}
	[PunRPC]
	void NewWeaponColor(float[] c)
	{
		if(!Mine || MyAi)
		{
			this.WeaponColor = new color(c);
			this.TankHead.material.color = WeaponColor;
			foreach (MeshRenderer renderer in WeaponToColor)
			{
				renderer.material.color = WeaponColor;
			}

		}else
		{
			this.TankHead.material.color = MyPlayer.Weapon;
			foreach (MeshRenderer renderer in WeaponToColor)
			{
				renderer.material.color = MyPlayer.Weapon;
				// The owner's weapon parts are drawn 2000 queue steps later.
				renderer.material.renderQueue+=2000;
			}
		}
	}
	[PunRPC]
	void AddAddon(string addon)
	{
		this.CurAddon = addon;
	}
	[PunRPC]
	void SyncPlayerID(int id)
	{
		this.PlayerID = id;
		// Resolves the player record and registers this tank's view ID under that player.
		this.MyPlayer = Virtual.AllPlayers.GetPlayer(id).PlayerServer;
		Virtual.AllPlayers.SyncTankID(id,View.viewID);
	}
	[PunRPC]
	void SyncDefaultWeapon(int id)
	{
		this.UsedWeaponType = (WeaponType)id;
	}
	/// <summary>
	/// The owner path reads MyPlayer.TankID before Update's lookup ever runs, so MyPlayer must
	/// already be assigned on the owner's tank.
	/// </summary>
	void Start()
	{
		this.inputType = PlayerPrefs.GetInt("Input1",0);
		this.CameraPosition = Virtual.CameraPosition;
		this.Save = Virtual.Save;
		this.Mine = isMine;
		isServer = Virtual.isServer;
        Virtual.Info.Players.Add(this.Player);
		this.MainGameMode = Virtual.GameMode;
        if (this.Mine)
		{
			centerScreen.x = Screen.width/2;
			centerScreen.y = Screen.height/2;
			this.Health = Virtual.Save.NullTanks[MyPlayer.TankID].Health;
			PlayerID = this.MyPlayer.View.viewID;
			this.SyncPlayerID(PlayerID);
			// The local call plus OthersBuffered means every client, including later joiners, gets
			// the ID.
			this.View.RPC("SyncPlayerID",PhotonTargets.OthersBuffered,PlayerID);
			// Deathmatch uses the player's weapon colour. Other modes colour the weapon by team,
			// and the tank always keeps the player's colour.
			if(MainGameMode.GameMode == GameMode.Deathmatch)
			{
				this.View.RPC("NewTankColor",PhotonTargets.AllBuffered,(float[])MyPlayer.Tank, MyPlayer.TankID);
				this.View.RPC("NewWeaponColor",PhotonTargets.AllBuffered,(float[])MyPlayer.Weapon);
			}
			else	
			{
				float[] teamColor;
				if(MyPlayer.Team == PlayerTeam.Red)
				{
					teamColor = (float[])new color(this.RedTeam);
				}else
				{
					teamColor = (float[])new color(this.BlueTeam);
				}
				this.View.RPC("NewTankColor",PhotonTargets.AllBuffered,(float[])MyPlayer.Tank, MyPlayer.TankID);
				this.View.RPC("NewWeaponColor",PhotonTargets.AllBuffered,teamColor);
			}
			
			
			// AI tanks default to Gun, while players start from their saved weapon.
			WeaponType WeaponForTank = WeaponType.Gun;
			if(MyAi == null)
			{
				WeaponForTank = Virtual.Save.Data.CurTank.CurWeapon.Type;
			}
			// The Gun ban entry sets the default weapon: Gun when enabled, NoWeapon when disabled.
			// Without a Gun entry, UsedWeaponType is left unchanged.
			foreach (WeaponBan ban in Virtual.WeaponOnServer)
			{
				if(ban.Weapon == WeaponType.Gun)
				{
					if(!ban.Enabled)
					{
						this.UsedWeaponType = WeaponType.NoWeapon;
					}
					else
					{			
						this.UsedWeaponType = WeaponType.Gun;
					}		
					break;
				}
			}
			// A banned chosen weapon falls back to the default weapon.
			foreach (WeaponBan ban in Virtual.WeaponOnServer)
			{
				if(ban.Weapon == WeaponForTank)
				{
					if(!ban.Enabled)
					{
						WeaponForTank = this.UsedWeaponType;
					}	
					break;
				}
			}
			if(MyAi == null)
			{
				int disabledCount = 0;

				foreach (WeaponBan ban in Virtual.WeaponOnServer)
				{
					if(!ban.Enabled)
					{
						disabledCount++;
					}
				}
				// With more than one ban, the saved weapon type's entry decides: the weapon is
				// kept if enabled, otherwise the default is used. With no entry, CurWeapon is not
				// set.
				if(disabledCount > 1)
				{
					foreach (WeaponBan ban in Virtual.WeaponOnServer)
					{
						if(ban.Weapon == Save.Data.CurTank.CurWeaponType)
						{
							this.AllGuns.CurWeapon = ban.Enabled ? Save.Data.CurTank.CurWeaponType : this.UsedWeaponType;
							break;
						}
					}
				}
				else
				{
					this.AllGuns.CurWeapon = WeaponForTank;
				}
			}
			else
			{
				// AI tanks get their weapon through a buffered ChangeWeapon RPC.
				this.View.RPC("ChangeWeapon", PhotonTargets.AllBufferedViaServer,(int)WeaponForTank);
			}
			this.View.RPC("SyncDefaultWeapon",PhotonTargets.AllBuffered,(int)this.UsedWeaponType);
		}
		if(this.Mine || (MyAi != null && isServer))
		{
			if(MyAi == null)
			{
				Virtual.Tank = this;
				Virtual.TankTransform = this.Tank;
			}
			// Random.Range with ints gives -180 to 179. Storing the value in TankRotation lets
			// Move turn from it.
			int y = UnityEngine.Random.Range(-180, 180);
			Tank.rotation = Quaternion.Euler(new Vector3(0,y,0));
			TankRotation.y = y;
		}
	}

	public void EndMove()
	{
		this.TankRig.velocity = this.zero;
	}
	float RoundDegree(float angle)
	{
		if(angle > 180)
		{
			angle-=360;
		}
		else if(angle < -180)
		{
			angle+=360;
		}
		return angle;
	}

	/// <summary>
	/// x turns the tank at Multiplay degrees per second, so x=1 at 0.02 seconds gives 0.1 degree. y
	/// sets a forward velocity along the tank's facing.
	/// </summary>
	public void Move(Vector2 move)
	{
		this.Input = move;
		TankRotation.y += move.x * Multiplay * Time.smoothDeltaTime;
		TankRotation.y = RoundDegree(TankRotation.y);
		Tank.rotation = Quaternion.Euler(TankRotation);
		TankRig.velocity = Tank.TransformVector(new Vector3(0, 0, move.y * SpeedModifer));
	}

	/// <summary>
	/// MoveY and MoveX apply the two axes of Move separately.
	/// </summary>
	public void MoveY(float move)
	{
		this.Input.y = move;
		TankRig.velocity = Tank.TransformVector(new Vector3(0, 0, move * SpeedModifer));
	}

	public void MoveX(float move)
	{
		this.Input.x = move;
		TankRotation.y += move * Multiplay * Time.smoothDeltaTime;
		TankRotation.y = RoundDegree(TankRotation.y);
		Tank.rotation = Quaternion.Euler(TankRotation);
	}
	public void RotateWeaponEnd()
	{
		this.WeaponRotating = 0f;
	}
	/// <summary>
	/// Keeps x at 90 and moves y a fraction of 15 times deltaTime toward the target each frame.
	/// </summary>
	public void RotateWeaponBySmoothToDegree(float rotate)
	{
		this.WeaponRotation.x = 90;
		this.WeaponRotation.y = Mathf.LerpAngle(this.WeaponRotation.y,rotate,Time.deltaTime*15);
		this.WeaponRotating = this.WeaponRotation.y - 90;
		Weapon.localRotation = Quaternion.Euler(this.WeaponRotation);
	}
	/// <summary>
	/// A rate-based turn: the input times Multiplay gives degrees per second, then the angle is
	/// wrapped.
	/// </summary>
	public void RotateWeapon(float rotate)
	{
		this.WeaponRotating = rotate;
		this.WeaponRotation.x = 90;
		this.WeaponRotation.y += WeaponRotating * Time.smoothDeltaTime * Multiplay;
		CheckWeaponRotation();
		Weapon.localRotation = Quaternion.Euler(this.WeaponRotation);
	}

	public void Fire()
	{
		if (this.HasBuffer == false)
		{
			this.AllGuns.Fire(false);
		}else
		{
			// If the buffered object still exists, BombScript.Death is called on it before the
			// same reset Update performs.
			if(this.InBuffer != null)
			{
				InBuffer.GetComponent<BombScript>().Death();
			}
			this.HasBuffer = false;
			this.InBuffer = null;
			this.AllGuns.curWeapon.Timer = (Time.time + this.AllGuns.curWeapon.AddTimer);
			AllGuns.LastFireTime = Time.time+0.14f;
			View.RPC("ChangeWeapon",PhotonTargets.AllBuffered, (int)this.UsedWeaponType);
		}
	}
	public void FirePressed()
	{
		if(this.HasBuffer == false)
		{
			this.AllGuns.Fire(true);
		}
	}

	[PunRPC]
	public void ApplyDamage(float damage, int weaponType, int KillerID)
	{
		// With the "Shield" addon, the shield absorbs damage first. Shield 30 against 50 damage
		// leaves 20 damage and shield 0. Shield 30 against 10.7 damage leaves shield 20 (the
		// damage is truncated to int) and no damage.
		if(CurAddon == "Shield")
		{
			if(Shield.ShieldHealth >= damage)
			{
				this.Shield.ShieldHealth -= (int)damage;
				damage = 0;
			}else
			{
				damage -= Shield.ShieldHealth;
				this.Shield.ShieldHealth = 0;
			}
		}
		this.Health -= damage;
		if (this.Health <= 0 && Mine && !Death)
		{
			Death = true;
			this.Die(weaponType, KillerID);
		}
	}
	bool Death;
	private bool isMine
	{
		get
		{
			return this.View.isMine;
		}
	}
	/// <summary>
	/// Returns the one-based position of the name in NullTanks, and 1 when the name is unknown.
	/// </summary>
	int GetTier(string name)
	{
		for (int i = 0; i < Save.NullTanks.Length; i++)
		{
			if(Save.NullTanks[i].Name == name)
			{
				return i+1;
			}
		}
		return 1;
	}
	/// <summary>
	/// Runs once per life on the owner. It informs the AI or unlocks the "Death" achievement and
	/// records the death.
	/// </summary>
	void Die(int weapon, int killerID)
	{
		if(AllGuns.isAI)
		{
			MyAi.Death();
		}
		if(!this.AllGuns.isAI)
		{
			Virtual.Service.NewAchivement("Death");
		}
		this.MyPlayer.AddDeathStatistic();
		PlayerAInfo killer = Virtual.AllPlayers.GetPlayer(killerID);
		// A kill by another player sends the killer AddEXP(10, 5 times the killer's tier), so tier
		// 3 gives 15, and adds a kill statistic.
		if(killerID != PlayerID)
		{
			if(isMine)
			{
			killer.PlayerServer.View.RPC("AddEXP", PhotonTargets.AllBuffered,(float)10, (float)5 * GetTier(killer.Tank));
			}
			killer.PlayerServer.View.RPC("AddKillStatistic",PhotonTargets.AllBuffered);
		}
		// A carried flag is returned before the tank is destroyed.
		if(FlagController.FlagTeam != PlayerTeam.None)
		{
			Virtual.FlagsMain.ReturnFlag(FlagController.FlagTeam, false, PlayerTeam.None);
		}
		Virtual.KillShow.View.RPC("ShowDeath",PhotonTargets.All,killerID, PlayerID,weapon, (int)this.AllGuns.CurWeapon);
		// One explosion prefab is picked at random and instantiated over the network by name.
		PhotonNetwork.Instantiate(this.Explosion[UnityEngine.Random.Range(0,this.Explosion.Length)].name,this.ExplosionPoint.position,Quaternion.identity,0);
		this.MyPlayer.DoSpawn(Virtual.GameMode.RespawnTime);
		PhotonNetwork.Destroy(gameObj);
		// Removing the buffered RPCs keeps later joiners from replaying them for the destroyed
		// tank.
		PhotonNetwork.RemoveRPCs(View);
	}
	public static Type thisClassType = typeof(TankController);
}

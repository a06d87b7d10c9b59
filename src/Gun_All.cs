/*
 * A shot must pass several gates in order. A held bomb takes the fire call instead; then the
 * weapon's cooldown, its press mode, NoWeapon and a guided rocket still in flight can each block
 * it. A shot that passes is spawned over the network at the muzzle and tagged with the weapon, the
 * shooter and the tank. The laser also damages by raycast, the bomb goes into the tank's buffer,
 * and picked-up weapons use up clips.
 */
using UnityEngine;

/// <summary>
/// The tank's weapons: one Weapon entry per WeaponType. Fire spawns the current weapon's bullet
/// when its timer is due; a picked-up weapon has Clips shots, then the tank goes back to its
/// UsedWeaponType.
/// </summary>
public class Gun_All : MonoBehaviour
{
    public Weapon[] Weapons;
    public Weapon curWeapon;
    public bool isAI;
    public float LastFireTime;
    WeaponType Type;
    int ClipsLeft;
    bool RocketInFlight;
    TankController tank;
    TankController Tank { get { if (tank == null) { tank = GetComponentInParent<TankController>(); } return tank; } }

    public WeaponType CurWeapon
    {
        get { return Type; }
        set
        {
            Type = value;
            // Each entry's All object is shown only for the chosen type, which hides the other
            // weapon models.
            foreach (Weapon w in Weapons)
            {
                if (w.Type == value)
                {
                    curWeapon = w;
                }
                if (w.All != null)
                {
                    w.All.SetActive(w.Type == value);
                }
            }
            // Every switch refills the clip, including a switch back to the tank's own weapon.
            ClipsLeft = curWeapon.Clips;
        }
    }

    [PunRPC]
    public void ChangeWeapon(int type)
    {
        CurWeapon = (WeaponType)type;
    }

    public void EndRocket()
    {
        RocketInFlight = false;
    }

    public void Fire(bool pressed)
    {
        if (Tank.InBuffer != null)
        {
            // A held bomb is set off by the next fire (bots call Fire directly).
            Tank.Fire();
            return;
        }
        // pressed must equal the weapon's NeedPress, so each weapon answers to only one of the two
        // kinds of call.
        if (Time.time < curWeapon.Timer || Time.time < LastFireTime || pressed != curWeapon.NeedPress || Type == WeaponType.NoWeapon || RocketInFlight)
            return;
        // With AddTimer 0.5 at time 10, the next shot is allowed from 10.5.
        curWeapon.Timer = Time.time + curWeapon.AddTimer;
        Transform muzzle = curWeapon.SendHere.transform;
        GameObject shot = PhotonNetwork.Instantiate(curWeapon.Bullet.name, muzzle.position, muzzle.rotation, 0);
        BulletType bullet = shot.GetComponent<BulletType>();
        bullet.Weapon = Type;
        bullet.KillerID = Tank.PlayerID;
        bullet.Tank = Tank;
        Tank.MyPlayer.AddFire();
        if (Type == WeaponType.RocketControl)
        {
            RocketInFlight = true;
        }
        // The laser's spawned bullet supplies only the damage value here. Every ThePlayer collider
        // on the ray, at any distance, gets the damage RPC, except the shooter's own.
        if (Type == WeaponType.MegaLaser)
        {
            foreach (RaycastHit hit in Physics.RaycastAll(muzzle.position, muzzle.forward))
            {
                ThePlayer player = hit.collider.GetComponent<ThePlayer>();
                if (player != null && player.Tank != Tank)
                {
                    player.Tank.View.RPC("ApplyDamage", PhotonTargets.AllBufferedViaServer, bullet.GetMyDamage(), (int)Type, Tank.PlayerID);
                }
            }
        }
        if (Type == WeaponType.Bomb)
        {
            Tank.SetBufferWeapon(shot);
        }
        else if (Type != Tank.UsedWeaponType && --ClipsLeft <= 0)
        {
            Tank.View.RPC("ChangeWeapon", PhotonTargets.AllBufferedViaServer, (int)Tank.UsedWeaponType);
        }
    }
}

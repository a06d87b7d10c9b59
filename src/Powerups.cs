/*
 * A networked pickup that adds itself to Virtual.Generator.PowerupsSpawned on Start. When a Player
 * collider touches it, the owning client acts only if the tank still has its default weapon: it
 * sends a buffered ChangeWeapon RPC, removes itself from the list, destroys the networked object
 * and clears its buffered RPCs.
 */
using System.Collections.Generic;
using UnityEngine;

public class Powerups : MonoBehaviour
{
    public WeaponType Weapon;
    public PhotonView PView;
    public PhotonView View
    {
        get
        {
            return PView;
        }
    }
	private bool isMine
	{
		get
		{
			return this.View.isMine;
		}
	}
    public GameObject go;
    // Start is called before the first frame update
    void Start()
    {
        Virtual.Generator.PowerupsSpawned.Add(go);
    }

    public void OnTriggerEnter(Collider col)
    {
        if(isMine)
        {
            if(col.tag == "Player")
            {
                TankController tank = col.GetComponentInParent<TankController>();
                // A tank that already carries a picked-up weapon (CurWeapon differs from
                // UsedWeaponType) passes through without taking the pickup.
                if(tank.AllGuns.CurWeapon == tank.UsedWeaponType) {
                    tank.View.RPC("ChangeWeapon",PhotonTargets.AllBufferedViaServer, (int)this.Weapon);
                    Virtual.Generator.PowerupsSpawned.Remove(go);
                    PhotonNetwork.Destroy(go);
                    PhotonNetwork.RemoveRPCs(View);
                }
            }
        }
    }
}

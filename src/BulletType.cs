using UnityEngine;

/// <summary>
/// Base of every shot. The owner deals the damage: a "Player" collider it touches gets the
/// ApplyDamage RPC with GetMyDamage, Weapon and KillerID, then the shot explodes.
/// </summary>
public class BulletType : MonoBehaviour
{
    public Transform tr;
    public PhotonView PView;
    public PhotonView View { get { return PView; } }
    public bool Mine;
    public RaycastHit hit;
    public LayerMask Layers;
    public GameObject[] Explosions;
    public WeaponType Weapon;
    public int KillerID;
    public TankController Tank;
    public float Damage;

    public virtual void Start()
    {
        Mine = View.isMine;
    }

    public virtual void Death()
    {
        PhotonNetwork.Instantiate(Explosions[Random.Range(0, Explosions.Length)].name, tr.position, Quaternion.identity, 0);
        PhotonNetwork.Destroy(gameObject);
        PhotonNetwork.RemoveRPCs(View);
    }

    public virtual void OnTriggerEnter(Collider col)
    {
        if (!Mine)
            return;
        if (col.tag == "Player")
        {
            DamageTank(col);
            Death();
        }
    }

    public virtual void CollisionEnter(Collision col)
    {
    }

    protected void DamageTank(Collider col)
    {
        col.GetComponentInParent<TankController>().View.RPC("ApplyDamage", PhotonTargets.AllBufferedViaServer, GetMyDamage(), (int)Weapon, KillerID);
    }

    public float GetMyDamage()
    {
        return Damage;
    }
}

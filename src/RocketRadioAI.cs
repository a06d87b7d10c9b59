/*
 * Steers a rocket from the owning client's tank: each frame it moves forward at 2 units per second
 * and turns its yaw by the tank's WeaponRotating times 4. It destroys itself after 30 seconds, and
 * Death tells the tank's guns that the rocket ended before it explodes and is removed over the
 * network.
 */
using UnityEngine;
using AlmeDor.Network;

public class RocketRadioAI : BulletType
{
    public Rigidbody rg;
    private Vector3 rotation;

	public override void Start () {
        base.Start();

        if (!Mine)
            return;

        Tank = Virtual.Tank;

        // Starting from the current heading avoids a snap on the first Update.
        rotation.y = tr.eulerAngles.y;

        Invoke("Death", 30);
    }
    
    void Update()
    {
        if (!Mine)
            return;


        if (Tank != null)
        {
            rg.velocity = tr.forward * 2;

            rotation.y += Tank.WeaponRotating * 4;
            tr.rotation = Quaternion.Euler(rotation);

        }
    }
    float Distance(Vector3 offset)
    {
        return Mathf.Sqrt(offset.x * offset.x + offset.z * offset.z);
    }

    public override void Death()
    {
		if(Tank != null)
			Tank.AllGuns.EndRocket ();

        PhotonNetwork.Instantiate(Explosions[Random.Range(0, Explosions.Length)].name, tr.position, Quaternion.identity, 0);
        PhotonNetwork.Destroy(gameObject);
        PhotonNetwork.RemoveRPCs(View);
    }
}

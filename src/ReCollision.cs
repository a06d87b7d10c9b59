/*
 * Relays collision and trigger events to Bullet only on the client that owns PView, reading
 * ownership once in Start. Both entering and staying in a collision go to CollisionEnter, so it is
 * called every physics step during contact.
 */
using UnityEngine;

public class ReCollision : MonoBehaviour
{
    public BulletType Bullet;
    public PhotonView PView;
    private bool isMine;
    public PhotonView View {
        get { return PView;}
    }
    void  Start()
    {
        isMine = View.isMine;
    }
    void OnCollisionEnter(Collision col)
    {
        if (!isMine)
            return;
        Bullet.CollisionEnter(col);
    }
    private void OnTriggerEnter(Collider col)
    {
        if (!isMine)
            return;

        Bullet.OnTriggerEnter(col);
    }
    private void OnCollisionStay(Collision col)
    {
        if (!isMine)
            return;

        Bullet.CollisionEnter(col);
    }

}

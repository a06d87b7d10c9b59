using UnityEngine;

/// <summary>
/// The plain shot (gun, fireball): flies by its Rigidbody at Speed, bounces off walls, and dies on
/// hitting a tank, after Bounces bounces or after LifeTime seconds.
/// </summary>
public class Bullet : BulletType
{
    public Rigidbody rg;
    public float Speed = 3;
    public int Bounces = 3;
    public float LifeTime = 10;

    public override void Start()
    {
        base.Start();
        if (!Mine)
            return;
        rg.velocity = tr.forward * Speed;
        Invoke("Death", LifeTime);
    }

    public override void CollisionEnter(Collision col)
    {
        if (col.collider.tag == "Player")
        {
            DamageTank(col.collider);
            Death();
        }
        else if (Bounces-- > 0)
        {
            rg.velocity = Vector3.Reflect(rg.velocity, col.contacts[0].normal);
        }
        else
        {
            Death();
        }
    }
}

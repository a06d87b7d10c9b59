using UnityEngine;

/// <summary>
/// The bomb: held in the tank's buffer until the next fire sets it off. It damages every "Player"
/// collider within Radius, then explodes.
/// </summary>
public class BombScript : BulletType
{
    public float Radius;

    public override void OnTriggerEnter(Collider col)
    {
    }

    public override void Death()
    {
        foreach (Collider col in Physics.OverlapSphere(tr.position, Radius))
        {
            if (col.tag == "Player")
            {
                DamageTank(col);
            }
        }
        base.Death();
    }
}

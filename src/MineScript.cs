/*
 * Arms a mine after fading its material out, then, on the owning client, damages nearby players
 * when one touches it. HideMine lowers Alpha by smoothDeltaTime each frame from 1 to 0, about a
 * second, and only then sets Started, so earlier contacts are ignored. A Player-tagged trigger
 * contact sends ApplyDamage to each Player collider within Radius. Death then spawns a random
 * explosion and removes the mine and its buffered RPCs over the network.
 */
using UnityEngine;
using System.Collections;

public class MineScript : BulletType
{
    private Color color;
    public MeshRenderer Renderer;
    private Vector3 position;
    public float Radius;
    public GameObject DisableObject;

    private float Alpha = 1;
    private WaitForEndOfFrame wait = new WaitForEndOfFrame();
    private bool Started;
    private void SyncNewAlpha(float a)
    {
        color = Renderer.material.color;
        color.a = Alpha;
        Renderer.material.color = color;
    }
    public override void Start()
    {
        base.Start();
        // The spawn position is cached, so the damage sphere is centered where the mine was
        // placed.
        position = transform.position;
        StartCoroutine(HideMine());
    }
    IEnumerator HideMine()
    {
        while(Alpha > 0)
        {
            Alpha -= Time.smoothDeltaTime;
            SyncNewAlpha(Alpha);

            if (Alpha < 0)
                Alpha = 0;

            yield return wait;
        }

        Started = true;
    }
	public override void OnTriggerEnter(Collider col) {

        if (!Mine)
            return;

        if(col.tag == "Player" && Started)
        {
            Collider[] colliders = Physics.OverlapSphere(position, Radius);
            foreach(Collider other in colliders)
            {
                if (other.tag == "Player")
                {
                    // Arguments are damage, weapon as int and killer ID; AllBufferedViaServer
                    // keeps the call for players who join later.
                    other.GetComponentInParent<TankController>().View.RPC("ApplyDamage", PhotonTargets.AllBufferedViaServer, new object[] { GetMyDamage(), (int)Weapon, KillerID });
                }
            }
            Death();
        }
    }
    public override void Death()
    {
        PhotonNetwork.Instantiate(Explosions[Random.Range(0, Explosions.Length)].name, tr.position, Quaternion.identity, 0);
        PhotonNetwork.Destroy(gameObject);
        PhotonNetwork.RemoveRPCs(View);
    }
    void OnDrawGizmos ()
    {
        // Draws the damage radius in the editor.
        Gizmos.DrawWireSphere (transform.position, Radius);
    }
}

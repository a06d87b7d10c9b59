/*
 * Flies a rocket on the owning client along straight segments that bounce off surfaces. Start
 * raycasts forward up to 100 units against Layers to find the first target. Update places the
 * rocket by Lerp between the segment's start and target, using elapsed time times Speed, and near
 * the target raycasts along the reflected direction to begin the next segment. The rocket explodes
 * if it stops moving between frames or after 30 seconds. NearestTarget and the Move methods
 * provide player search and direct steering through the rigidbody.
 */
using UnityEngine;
using AlmeDor.Network;

public class RocketAI : BulletType
{
    public GameObject[] Targets;
    private Transform curTarget;
    private float LastPlayerUpdate;
    public float Speed = 3;
    private float StartTime;
    private float FlyDistance;
    private float FlyedDistance;
    private float NewFlyedDistance;
    private Vector3 LerpTarget;
    private Vector3 StartPosition;
    private int corner;
    private Vector3 forward;
    public Vector3 Direction;
    Transform[] AllMazes;
    Cell enemyCell;
    Cell myCell;
    private Vector3 LastPos = Vector3.zero;

    private float curDistance;
    private Vector3[] Path;
    public Vector3 myMaze;
    public Vector3 enemyMaze;
    private Vector3 enemyPos;
    private Vector3 Vector;
    private Vector3 position;

    private float LastAngle;

    private Rot LastUseRotation;

    public Rigidbody rg;

    private Vector3 Rotation;

    public override void Start() {
        base.Start();

        if (!Mine)
            return;

            Direction = tr.forward;
            StartPosition = tr.position;

            if (Physics.Raycast(StartPosition, tr.forward, out hit, 100, Layers))
            {
                LerpTarget = hit.point;
                StartTime = Time.time;
                // FlyDistance is horizontal only, because Distance ignores y.
                FlyDistance = Distance(StartPosition - LerpTarget);
            }

    Invoke("Death", 30);
    }
    private float theDistance;
    public void MoveY(float move)
    {
        // Sets velocity along local forward, scaled by Speed.
        rg.velocity = tr.TransformVector(new Vector3(0, 0, move * Speed));
    }
    public void MoveX(float move)
    {
        Rotation.y += move;
        tr.rotation = Quaternion.Euler(Rotation);
    }
	private void Update () {

        if (!Mine)
            return;


        // Example: a 10-unit segment at Speed 3 is 60% done after 2 s, so the rocket sits 6 units
        // along it; Lerp clamps at 1, so afterwards it rests on the target.
        FlyedDistance = (Time.time - StartTime) * Speed;
        NewFlyedDistance = FlyedDistance / FlyDistance;

        tr.position = Vector3.Lerp(StartPosition, LerpTarget, NewFlyedDistance);

        // Fires once the rocket rests on a target with no further bounce found, since its position
        // then repeats from frame to frame.
        if (LastPos == tr.position)
            Death();

        LastPos = tr.position;


        // The reflected raycast is tried only near the target; it reflects Direction off the
        // normal from the previous hit before overwriting hit.
        if(Distance(tr.position - LerpTarget) < 0.1f && Physics.Raycast(LerpTarget,Vector3.Reflect(Direction,hit.normal), out hit, 100, Layers))
        {
            LerpTarget = hit.point;
            // The new target is pinned at height 0.76, which keeps later segments level.
            LerpTarget.y = 0.76f;
            StartTime = Time.time;
            FlyedDistance = 0;
            FlyDistance = Distance(tr.position - LerpTarget);
            tr.LookAt(hit.point);
            Direction = tr.forward;
            StartPosition = tr.position;
        }
    }
    Transform NearestTarget()
    {
        Transform nearest = null;
        Vector3 myPos = tr.position;

        float NearestDistance = float.MaxValue;

        float distance = 0;
        Transform targetTransform = null;

        // The Player list is refreshed at most once every 2 seconds.
        if (LastPlayerUpdate < Time.time)
            RescanPlayers();

        foreach (GameObject target in Targets)
        {
            // Null entries, such as destroyed players, are skipped; if none remain the result is
            // null.
            if (target != null)
            {
                distance = Distance(myPos - target.transform.position);
                targetTransform = target.transform;
                if (NearestDistance > distance)
                {
                    NearestDistance = distance;
                    nearest = targetTransform;
                }
            }
        }

        return nearest;
    }
    float Distance(Vector3 offset)
    {
        // Example: offset (3, 5, 4) gives 5, because the y part is ignored.
        return Mathf.Sqrt(offset.x * offset.x + offset.z * offset.z);
    }
    void RescanPlayers()
    {
        Targets = GameObject.FindGameObjectsWithTag("Player");
        LastPlayerUpdate = Time.time + 2;
    }
    public override void Death()
    {
            PhotonNetwork.Instantiate(Explosions[Random.Range(0, Explosions.Length)].name, tr.position, Quaternion.identity, 0);
            PhotonNetwork.Destroy(gameObject);
            PhotonNetwork.RemoveRPCs(View);
    }
}

/*
 * Smooths a transform's local pose across a Photon network: the owning client sends its position
 * and rotation every RepeatInvokeTime seconds, and each remote copy blends from where it stood
 * when an update arrived toward the received pose.
 */
using UnityEngine;
using System;

public class LerpSync : MonoBehaviour
{
    public PhotonView PView;
	public static Type thisClassType = typeof(LerpSync);
	public PhotonView View {get{return PView;}}
	public float RepeatInvokeTime = 0.1f;
	public SyncViewTarget SyncType = SyncViewTarget.OtherUnreliable;
	bool Mine;
	float InvokeTime = 0.2f;
	Quaternion StartRot, rot;
	Vector3 pos, StartPos;
	public Transform tr;
	public bool AlwaysSync;
	void Start()
	{
        pos = tr.localPosition;
		rot = tr.localRotation;
		StartPos = pos;
        StartRot = rot;
        Mine = View.isMine;
        if (Mine)
        {
            InvokeRepeating("NoUpdate", 0f, RepeatInvokeTime);
        } else
        {
            // Remote blends last 1.5 times the send interval, e.g. 0.1 s sends give a 0.15 s
            // blend, so a new update usually arrives before the motion stops.
            InvokeTime = RepeatInvokeTime*1.5f;
        }
    }
	void NoUpdate()
	{
        View.RPC("SyncAll", PhotonTargets.Others, tr.localPosition, tr.localRotation);
    }
    float t;
    float RotTime, PosTime;
    void Update()
	{
        if (!Mine)
        {
            // Progress is clamped to 0..1, so once InvokeTime has passed since the last update the
            // pose holds at the target until another RPC resets the start pose and time.
            float rotProgress = Mathf.Clamp01((Time.time - RotTime)/InvokeTime);
            float posProgress = Mathf.Clamp01((Time.time - PosTime)/InvokeTime);
            tr.localPosition = Vector3.Lerp(StartPos, pos, posProgress);
            tr.localRotation = Quaternion.SlerpUnclamped(StartRot, rot, rotProgress);
        }
	}
	[PunRPC]
	void SyncAll(Vector3 newPos, Quaternion newRot)
	{
		StartPos = tr.localPosition;
		StartRot = tr.localRotation;
		rot = newRot;
		pos = newPos;
        PosTime = Time.time;
        RotTime = Time.time;
	}
	[PunRPC]
	void SyncPos(Vector3 newPos)
	{
        StartPos = tr.localPosition;
        pos = newPos;
        PosTime = Time.time;
    }
	[PunRPC]
	void SyncRot(Quaternion newRot) 
	{
		StartRot = tr.localRotation;
		rot = newRot;
        RotTime = Time.time;
    }
}

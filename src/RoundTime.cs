/*
 * A round-length slider where each slider unit stands for 30 seconds, and only the server can move
 * it. The server sends the time in seconds as a buffered RPC, which sets Virtual.RoundTime and the
 * label on every client.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RoundTime : MonoBehaviour
{
	public int MaxTime;

	public int MinTime;

	public int StandartTime;

	public Slider TimeSlider;

	public PhotonView PView;

	public Text TimeRound;

	public PhotonView View
	{
		get
		{
			return this.PView;
		}
	}

	private void Start()
	{
		this.TimeSlider.minValue = this.MinTime;
		this.TimeSlider.maxValue = this.MaxTime;
		this.TimeSlider.value = this.StandartTime;
		if (Virtual.isServer)
		{
			this.View.RPC("SyncNewTime", PhotonTargets.AllBuffered, this.StandartTime * 30f);
		}
	}

	private void Update()
	{
		this.TimeSlider.interactable = Virtual.isServer;
	}

	public void OnChange(float newValue)
	{
		if (Virtual.isServer)
		{
			// Sends only when the value changed, but stores it locally either way.
			if (newValue * 30f != Virtual.RoundTime)
			{
				this.View.RPC("SyncNewTime", PhotonTargets.AllBuffered, newValue * 30f);
			}
			Virtual.RoundTime = newValue * 30f;
		}
	}

	[PunRPC]
	private void SyncNewTime(float time)
	{
		if (!Virtual.isServer)
		{
			this.TimeSlider.value = time / 30f;
		}
		Virtual.RoundTime = time;
		// Seconds are not zero-padded: slider value 5 gives 150 seconds, shown as "2:30", and 6
		// gives 180, shown as "3:0".
		this.TimeRound.text = (int)(time / 60f) + ":" + (int)(time % 60f);
	}

	private static Type thisClassType = typeof(RoundTime);
}

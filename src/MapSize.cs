using UnityEngine;
using UnityEngine.UI;

public class MapSize : MonoBehaviour
{
	public int Minimal;

	public int Maximal;

	public int MinimalPerPlayer;

	public Slider Slider;

	public bool X;

	public PhotonView PView;

	public Text ScaleShow;

	private float LastSyncValue;

	public PhotonView View
	{
		get
		{
			return this.PView;
		}
	}

	[PunRPC]
	private void SyncNewMap(float value)
	{
		this.Slider.value = value;
		this.ScaleShow.text = string.Empty + value;
	}

	private void Start()
	{
		this.Slider.maxValue = (float)this.Maximal;
		this.Slider.minValue = (float)this.Minimal;
		this.Slider.value = (float)this.Minimal;
		this.Slider.value = (float)this.Minimal;
		if (Virtual.isServer)
		{
			this.View.RPC("SyncNewMap", PhotonTargets.AllBuffered, new object[]
			{
				(float)this.Minimal
			});
		}
	}

	private int CalculateByPlayer
	{
		get
		{
			return this.MinimalPerPlayer * Virtual.MatchControl.CountPlayers();
		}
	}

	private void Update()
	{
		this.Slider.interactable = Virtual.isServer;
		if (Virtual.isServer)
		{
			if (this.CalculateByPlayer > this.Slider.minValue)
			{
				if (this.CalculateByPlayer <= this.Maximal)
				{
					this.Slider.minValue = (float)this.CalculateByPlayer;
				}
				else if (this.Maximal != this.Slider.minValue)
				{
					this.Slider.minValue = (float)this.Maximal;
				}
			}
			else if (this.Slider.minValue != this.Minimal && this.CalculateByPlayer < this.Slider.minValue)
			{
				this.Slider.minValue = (float)this.Minimal;
			}
			if (this.X)
			{
				Virtual.MazeScale.x = this.Slider.value;
			}
			else
			{
				Virtual.MazeScale.y = this.Slider.value;
			}
			if (this.LastSyncValue != this.Slider.value)
			{
				this.LastSyncValue = this.Slider.value;
				this.View.RPC("SyncNewMap", PhotonTargets.AllBuffered, new object[]
				{
					this.LastSyncValue
				});
			}
		}
	}

	private static System.Type thisClassType = typeof(MapSize);
}

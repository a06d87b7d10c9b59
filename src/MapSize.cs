/*
 * A slider for one axis of the maze size, chosen by X, that only the server can move. Each frame
 * on the server, the slider minimum follows MinimalPerPlayer times the player count, capped at
 * Maximal. The value is written into Virtual.MazeScale, and any change is sent as a buffered RPC
 * that sets the slider and label on all clients.
 */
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
		this.ScaleShow.text = value.ToString();
	}

	private void Start()
	{
		this.Slider.maxValue = this.Maximal;
		this.Slider.minValue = this.Minimal;
		this.Slider.value = this.Minimal;
		this.Slider.value = this.Minimal;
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
			// Example: MinimalPerPlayer 5 with 4 players gives 20, which becomes the minimum if
			// above 10 and within a Maximal of 30. With 8 players, 40 pins the minimum at 30. If
			// players leave and the product drops below the current minimum, it resets to Minimal,
			// not to the product.
			if (this.CalculateByPlayer > this.Slider.minValue)
			{
				if (this.CalculateByPlayer <= this.Maximal)
				{
					this.Slider.minValue = this.CalculateByPlayer;
				}
				else if (this.Maximal != this.Slider.minValue)
				{
					this.Slider.minValue = this.Maximal;
				}
			}
			else if (this.Slider.minValue != this.Minimal && this.CalculateByPlayer < this.Slider.minValue)
			{
				this.Slider.minValue = this.Minimal;
			}
			if (this.X)
			{
				Virtual.MazeScale.x = this.Slider.value;
			}
			else
			{
				Virtual.MazeScale.y = this.Slider.value;
			}
			// Only sends when the value differs from the last one sent, so a still slider sends no
			// RPC.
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

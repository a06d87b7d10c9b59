/*
 * Shows the owning player's name above the tank. It follows the tank's position at a fixed offset
 * with a fixed rotation, so it never turns with the tank.
 */
using UnityEngine;

public class PlayerNick : MonoBehaviour
{
	public TextMesh Text;

	public TankController Tank;

	public Transform Transform;

	public Transform TankTransform;

	private Quaternion rot;

	public GameObject go;

	private Vector3 rotation = new Vector3(90f, 0f, 0f);

	public Vector3 down = new Vector3(0f, 2.759f, -0.85f);

	private void Start()
	{
		if (this.Tank.MyPlayer != null)
		{
			this.Text.text = this.Tank.MyPlayer.Name;
			this.rot = Quaternion.Euler(this.rotation);
			if (!Virtual.Save.Data.EnableNick)
			{
				this.go.SetActive(false);
			}
		}
		else
		{
			// Retries every 0.1 seconds until the tank's MyPlayer is set. Until then rot stays
			// identity, and Update still tracks the tank.
			base.Invoke("Start", 0.1f);
		}
	}

	private void Update()
	{
		this.Transform.position = this.TankTransform.position + this.down;
		this.Transform.rotation = this.rot;
	}
}

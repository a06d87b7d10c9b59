/*
 * Rotates its transform by Rotation degrees each frame while MyImage is enabled, with no scaling
 * by frame time.
 */
using UnityEngine;
using UnityEngine.UI;

public class DayGiftRotate : MonoBehaviour
{
	public Image MyImage;

	public Vector3 Rotation;

	private Transform tr;

	private void Start()
	{
		this.tr = base.transform;
	}

	private void Update()
	{
		if (this.MyImage.enabled)
		{
			this.tr.Rotate(this.Rotation);
		}
	}
}

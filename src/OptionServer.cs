/*
 * Each Open call flips the all panel between shown and hidden; it starts hidden.
 */
using UnityEngine;

public class OptionServer : MonoBehaviour
{
	public bool Opened;

	public GameObject all;

	private void Start()
	{
		this.Opened = false;
		this.all.SetActive(this.Opened);
	}

	public void Open()
	{
		this.Opened = !this.Opened;
		this.all.SetActive(this.Opened);
	}
}

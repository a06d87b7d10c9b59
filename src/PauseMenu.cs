/*
 * Start shows Game and sets All from Menu's Inspector value. Each Escape press flips Menu and
 * swaps which of the two objects is active.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
	public bool Menu;

	private bool LastMenu;

	public GameObject All;

	public GameObject Game;

	private void Start()
	{
		this.Game.SetActive(true);
		this.All.SetActive(this.Menu);
	}

	/// <summary>
	/// True locks and hides the cursor; false frees and shows it.
	/// </summary>
	private void SetMouse(bool Disable)
	{
		if (Disable)
		{
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
		}
		else
		{
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			this.Menu = !this.Menu;
			this.All.SetActive(this.Menu);
			this.Game.SetActive(!this.Menu);
		}
	}
}

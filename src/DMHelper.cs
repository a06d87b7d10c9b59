/*
 * Holds the UI references for one deathmatch scoreboard row, which DeathmatchControl fills.
 */
using UnityEngine;
using UnityEngine.UI;

public class DMHelper : MonoBehaviour {
	public Text PlayerName;
	public Image TankHead;
	public Image Weapon;
	public Image Tank;
	public Text Score;
	public GameObject Helper;
}

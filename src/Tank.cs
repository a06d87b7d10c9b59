/*
 * Plain data holder for a tank's prefab, colour, starting weapon and speed levels.
 */
using UnityEngine;

public class Tank
{
	public GameObject SpawnTank;

	public Color Color;

	public string StartWeapon;

	public int SpeedLevel;

	public int SpeedRotationLevel;
}

using UnityEngine;

/// <summary>
/// On the tank: the team of the flag it carries, None when it carries none.
/// </summary>
public class FlagOnPlayer : MonoBehaviour {
	public PlayerTeam FlagTeam;
}

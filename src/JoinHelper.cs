/*
 * Room list entry; its Join button passes this entry's ID to the matchmaker.
 */
using UnityEngine;
using UnityEngine.UI;

public class JoinHelper : MonoBehaviour {
	public int ID;
	public MatchMaking Matcher;
	public Text Name;
	public Text Players;
	public GameObject Obj;
	public Text GameMode;
	public Image UsePassword;
	public void Join(){
		Matcher.Join (ID);
	}
}

/*
 * One pooled chat row: setting a message moves the row to the bottom, and five seconds later it
 * hands its id back to ChatControl.Stop.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageHelper : MonoBehaviour {
	public Text text;
	public Transform tr;
	public GameObject All;
	public int id;
	public ChatControl Chat;
	public void SetMSG(string msg){
		text.text = msg;
		tr.SetAsLastSibling ();
		Invoke ("End", 5f);
	}
	void End(){
		Chat.Stop (id);
	}
}

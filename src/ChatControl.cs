/*
 * Drives in-game chat. Text from the input field or a touch keyboard is sent by RPC to every
 * client with the sender's name in front. Each client shows it in one of ten pooled message rows
 * created at start. When all rows are busy, messages wait in a queue; when a row's MessageHelper
 * times out it calls Stop, which frees the row and shows the oldest queued message. Join and leave
 * notices follow the same path through NewMessage.
 */
using Photon;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ChatControl : PunBehaviour {
	public PhotonView PView;
	public PhotonView View{ get { return PView; } }
	public GameObject All;
	public InputField Field;
	public GameObject ChatKey;
	PlayerOnServer myPlayer;
	public MessageHelper ReadyHelper;
	public List<MSGProto> Helpers = new List<MSGProto>();
	bool has;
	int msgActive;
	public Transform Parent;
	bool Opened;
	public Translator Connected;
	public Translator Disconnected;
	List<string> queuedMessages = new List<string>();
	WaitForEndOfFrame endFrame = new WaitForEndOfFrame();
	Quaternion identity = Quaternion.identity;
	Vector3 one = Vector3.one;
	Vector3 zero = Vector3.zero;
	void Start(){
		ChatKey.SetActive(!PhotonNetwork.offlineMode);
		Virtual.Chat = this;
		CreateHelpers (10);
	}
	void Update () {
		// Return opens the keyboard, focuses the field and also sends whatever text the field
		// already holds.
		if (Input.GetKeyDown(KeyCode.Return)) {
			OpenChat();
			EventSystem.current.SetSelectedGameObject (Field.gameObject, null);
			Field.Select();
			Field.ActivateInputField();
			Send();
		}
	}
	public void Send(){
		// The local player is looked up on the first send and then reused.
		if (myPlayer == null) {
			myPlayer = Virtual.MyPlayer;
		}
		if (Field.text != string.Empty) {
			View.RPC ("NewMessage", PhotonTargets.All, myPlayer.Name + ": " + Field.text);
			Field.text = string.Empty;
		}
	}
	public void OpenChat(){
		TouchScreenKeyboard keyboard = TouchScreenKeyboard.Open (string.Empty, TouchScreenKeyboardType.Default);
		// Stops any earlier wait so that only the newest keyboard writes into the field.
		StopCoroutine ("waitKeyboardEnd");
		StartCoroutine ("waitKeyboardEnd", keyboard);
	}
	System.Collections.IEnumerator waitKeyboardEnd(TouchScreenKeyboard keyboard){
		while (!keyboard.done) {
			yield return endFrame;
		}
		if (!keyboard.wasCanceled) {
			Field.text = keyboard.text;
			Send ();
		}
	}
	[PunRPC]
	void NewMessage(string msg){
		// msgActive counts shown plus queued messages; with ten rows, the eleventh message is
		// queued until Stop lowers the count.
		msgActive++;
		if (msgActive <= 10) {
			AddMessage (msg);
		} else {
			queuedMessages.Add (msg);
		}
	}
	public static System.Type thisClassType = typeof(ChatControl);
	public void PlayerWasConnected(string PlayerName){
		View.RPC ("ShowConnected", PhotonTargets.All, PlayerName);
	}
	public void PlayerWasDisconnected(string PlayerName){
		View.RPC ("ShowDisconnected", PhotonTargets.All, PlayerName);
	}
	[PunRPC]
	void ShowConnected(string playerName){
		NewMessage(playerName + " " + Connected.LastText);
	}
	[PunRPC]
	void ShowDisconnected(string playerName){
		NewMessage(playerName + " " + Disconnected.LastText);
	}
	/// <summary>
	/// Uses the first inactive row and does nothing if every row is active.
	/// </summary>
	void AddMessage(string msg){
		for (int i = 0; i < Helpers.Count; i++) {
			if (!Helpers [i].Active) {
				Helpers[i].Helper.SetMSG (msg);
				Helpers [i].Helper.All.SetActive (true);
				Helpers [i].Active = true;
				break;
			}
		}
	}
	public void Stop(int id){
		Helpers [id].Helper.All.SetActive (false);
		Helpers [id].Active = false;
		msgActive--;
		if (queuedMessages.Count > 0) {
			AddMessage(queuedMessages[0]);
			queuedMessages.RemoveAt(0);
		}
	}
	void CreateHelpers(int count){
		for (int i = 0; i < count; i++) {
			// The id is set on the template before cloning, so each copy carries its own index
			// into Helpers, which Stop later uses.
			ReadyHelper.id = Helpers.Count;
			GameObject go = Instantiate (ReadyHelper.All);
			Transform tr = go.transform;
			tr.SetParent (Parent);
			tr.localPosition = zero;
			tr.localRotation = identity;
			tr.localScale = one;
			tr.SetAsLastSibling ();
			MessageHelper helper = go.GetComponent<MessageHelper> ();
			Helpers.Add (new MSGProto (helper));
		}
	}
}
[System.Serializable]
public class MSGProto{
	public bool Active;
	public MessageHelper Helper;
	public MSGProto(MessageHelper h){ Helper = h; }
}

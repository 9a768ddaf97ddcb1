using UnityEngine;

public class MessageHandler : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// The default accepts every message. Subclasses override this to handle their own messages.
	/// </summary>
	public virtual bool MessageReciever (MessageData data) {

		return true;
	}
	
}

using UnityEngine;

public class HUDVersion : MonoBehaviour
{

	// Use this for initialization
	void Start () {

		// Pins the object to the right screen edge, scaled by the app scale.
		transform.localPosition = new Vector3(Screen.width , 0 ,transform.localPosition.z);
		transform.localScale = new Vector3(1 * Main.APP_SCALE , 1 * Main.APP_SCALE , 1);
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

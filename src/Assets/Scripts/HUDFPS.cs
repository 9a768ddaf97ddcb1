/*
 * Shows average frames per second on a GUIText, refreshed every updateInterval seconds; it
 * disables itself when no GUIText is attached.
 */
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
	public float updateInterval = 0.5f;
 
	private float accum = 0;
	private int frames = 0;
	private float timeleft;

	void Start()
	{
		if( !guiText )
		{
			UnityEngine.Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
			enabled = false;
			return;
		}
		timeleft = updateInterval;  
	}

	void Update()
	{
		timeleft -= Time.deltaTime;
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		if( timeleft <= 0.0 )
		{
			// Averages the per-frame rates over the window: 30 frames of 1/60 s at time scale 1
			// give accum 1800 and fps 60.
			float fps = accum/frames;
			string format = System.String.Format("{0:F2} FPS",fps);
			guiText.text = format;
			
			guiText.material.color = Color.red;
			
			timeleft = updateInterval;
			accum = 0;
			frames = 0;
		}
	}
}

/*
 * Wraps a tk2dTextMesh with text and colour setters that commit immediately, plus a time-based
 * alpha fade. Init runs on Start and on every pool spawn but caches the mesh once; if no mesh is
 * found it stays uninitialized and retries next time. Fade records start alpha, target alpha and a
 * rate, and Update lerps toward the target, optionally destroying the object at the end.
 */
using UnityEngine;

public class Text : MonoBehaviour {
	protected tk2dTextMesh mesh;
	protected bool initialized;
	//fade
	private float startAlpha;
	
	private float targetAlpha;
	
	/// <summary>
	/// Starting at 1 means no fade runs until Fade is called.
	/// </summary>
	private float t = 1f;
	
	private float timeScale;
	
	private bool destroyWhenReady;// FadeOutAndDestroy했을때 페이드가 끝나면 사라진다
	
	void Start() {
		Init();
	}
	
	void OnSpawned() {
		Init();
	}
	
	public virtual void Init() {
		if (!initialized) {
			mesh = GetComponent<tk2dTextMesh>();
			
			if (mesh == null)// _UI_IAP_VIRTUALMONEY 같은 경우는 느낌표가 고정이름인데 씬 만들때 만든게 아니라서 여기서 찾으려 하지만 실패한다.
			{
				return;
			}
			
			startAlpha = targetAlpha = mesh.color.a;
			
			initialized = true;
		}
	}
	
	public string text {
		get {
			return mesh.text;
		}
		set {
			mesh.text = value;
			mesh.Commit();
		}
	}
	
	public Color color {
		get {
			return mesh.color;
		}
		set {
			mesh.color = value;
			mesh.Commit();
		}
	}

	public bool isVisible {
		// Reports the fade's target, so this is true during a fade-in even while alpha is still 0.
		get {return targetAlpha > 0f;}
	}
	
	public virtual void FadeIn(float duration = 1f) {
		Fade(1f, duration);
	}
	
	public virtual void FadeOut(float duration = 1f) {
		Fade(0f, duration);
	}
	
	public virtual void FadeOutAndDestroy(float duration = 1f) {
		Fade(0f, duration);
		destroyWhenReady = true;
	}

	public virtual void Fade(float alpha, float duration = 1f) {
		t = 0f;
		startAlpha = mesh.color.a;
		targetAlpha = alpha;
		// For example, a duration of 0.5 gives a rate of 2, so the fade ends after half a second.
		timeScale = 1f/duration;
	}
	
	public virtual void Update() {
		if (t < 1f) {
			t += Time.deltaTime * timeScale;
			Color c = mesh.color;
			if (t < 1f) {
				c.a = Mathf.Lerp(startAlpha, targetAlpha, t);
			} else {
				t = 1f;
				c.a = targetAlpha;
				if (destroyWhenReady) {
					Destroy(gameObject);
					return;
				}
			}
			// The setter commits the new colour to the mesh.
			color = c;
		}
	}
	
	public void DoubleTime() {
		// Speeds up only the fade in progress; the next Fade call resets the rate.
		timeScale *= 2f;
	}
}

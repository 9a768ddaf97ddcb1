/*
 * Drives a button-style tk2d sprite found at the child path Anim/Sprite. It plays named colour and
 * motion clips and fades the sprite's alpha over time. Start or OnSpawned runs Init, which finds
 * the sprite and records its starting alpha. Fade and its helpers set a target and a speed, and
 * Update then moves the alpha toward that target each frame. A fade can also destroy the
 * GameObject once it finishes.
 */
using UnityEngine;

public class AnimatedSprite : MonoBehaviour 
{
    public tk2dSprite sprite;

    protected bool initialized = false;    
    float startAlpha;
    float targetAlpha;    

    /// <summary>
    /// Fade progress from 0 to 1; a value of 1 means no fade is running, so a new sprite starts
    /// idle.
    /// </summary>
    float t = 1.0f;
    float timeScale;

    bool destroyWhenReady = false;
    
    public AnimatedSprite() : base()
    {}
	
	void Start () 
	{
        Init();
	}

    void OnSpawned()
    {
        Init();
    }

    public virtual void Init()
    {
        // Runs only once; if no sprite is found, initialized stays false and the next Start or
        // OnSpawned tries again.
        if (!initialized)
        {
            sprite = this.gameObject.transform.FindChild("Anim").FindChild("Sprite").GetComponent<tk2dSprite>();
            if (sprite == null)
            {
                return;
            }

            // Start and target are both set to the current alpha, so isVisible reports the
            // sprite's real visibility before any fade.
            this.startAlpha = this.targetAlpha = sprite.color.a;
            this.initialized = true;
        }        
    }

    public virtual void Play(string clipName)
    {
        // The check compares the exact type name, so an instance of a type derived from tk2dSprite
        // plays nothing.
        if (sprite != null && sprite.GetType().ToString() == "tk2dSprite")
        {
            if (clipName == "up")
            {
                sprite.animation.Play("buttoncolor_up");
                this.gameObject.transform.FindChild("Anim").animation.Play("button_up");
            }
            else if (clipName == "down")
            {
                sprite.animation.Play("buttoncolor_down");
                this.gameObject.transform.FindChild("Anim").animation.Play("button_down");
            }
            else if (clipName == "disable")
            {
                sprite.animation.Play("buttoncolor_disable");
            }
        }
    }

    public virtual void Stop()
    {
        if (sprite != null)
        {
            sprite.animation.Stop();
        }
    }

    public Color color
    {
        get { return sprite.color; }
        set { sprite.color = value; }
    }

    public Color colorRGB
    {
        set
        {
            sprite.color = new Color(value.r, value.g, value.b, sprite.color.a);
        }
    }

    public bool isVisible
    {
        get
        {
            // Reads the target rather than the current alpha, so this becomes false as soon as
            // FadeOut starts, not when it ends.
            return (this.targetAlpha > 0.0f);
        }
    }

    public virtual void FadeIn(float duration = 1.0f)
    {
        this.Fade(1.0f, duration);
    }

    public virtual void FadeOut(float duration = 1.0f)
    {
        this.Fade(0.0f, duration);
    }
    
    public virtual void FadeOutAndDestroy(float duration = 1.0f)
    {
        this.Fade(0.0f, duration);
        this.destroyWhenReady = true;
    }

    public virtual void Fade(float alpha, float duration = 1.0f)
    {
        this.t = 0.0f;
        this.startAlpha = sprite.color.a;
        this.targetAlpha = alpha;
        // For example, a duration of 0.5 gives a timeScale of 2, so t reaches 1 after half a
        // second of frame time.
        this.timeScale = 1.0f / duration;
    }

    public virtual void Update()
    {
        if (t < 1.0f)
        {
            t += Time.deltaTime * timeScale;
            Color c = sprite.color;
            if (t < 1.0f)
            {
                c.a = Mathf.Lerp(startAlpha, targetAlpha, t);
            }
            else
            {
                // The alpha is snapped to the exact target; when destroyWhenReady is set, the
                // object is destroyed before the colour is written.
                t = 1.0f;
                c.a = targetAlpha;

                if (destroyWhenReady)
                {
                    GameObject.Destroy(this.gameObject);
                    return;
                }
            }

            sprite.color = c;     
        }
    }
}

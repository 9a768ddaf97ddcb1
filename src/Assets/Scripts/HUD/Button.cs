/*
 * A clickable button that maps its disabled flag onto the click state, plays the matching
 * animation, ignores input while disabled and plays button sounds on press and release.
 */
using UnityEngine;
using System;

public class Button : ClickItem
{
    public override bool disabled
    {
        get
        {
            return state == CLICK_STATE.DISABLED;
        }
        set
        {
            // Clearing the flag always returns the button to UP and plays "up", whatever state it
            // had before.
            state = value ? CLICK_STATE.DISABLED : CLICK_STATE.UP;
            Play(value ? "disable" : "up");
        }
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        // A disabled button returns false without passing the input to the base class.
        if (this.disabled) return false;
        return base.ProcessInput(pressed, hold, released, ray);
    }

    protected override void OnStateUp()
    {
        AudioManager.inst.PlayGUISfx(GUI_SFX.BUTTON_UP);
        Play("up");
    }

    protected override void OnStateDown()
    {
        AudioManager.inst.PlayGUISfx(GUI_SFX.BUTTON_DOWN);
        Play("down");
    }

    public void SetText(string text)
    {
        // An empty string leaves the current label in place; text must not be null, since Equals
        // is called on it.
        if(!text.Equals(string.Empty))
        {
            tk2dTextMesh tm = this.transform.FindChild("Anim").FindChild("Text").GetComponent<tk2dTextMesh>();
            if (tm != null)
            {
                tm.text = text;
                tm.Commit();
            }
        }
    }
}

/*
 * A level button that shows a star count and a node image. Disabling it also hides the label and
 * the stars. SetStar reads the stars or hiscore for an id from the user info and can also reload
 * the level to choose the node sprite.
 */
using UnityEngine;

public class ButtonWithStar : Button
{
    public override bool disabled
    {
        get
        {
            return state == CLICK_STATE.DISABLED;
        }
        set
        {
            state = value ? CLICK_STATE.DISABLED : CLICK_STATE.UP;
            Play(value ? "disable" : "up");
            // Both the label and the star renderers are hidden while the button is disabled.
            this.transform.FindChild("Anim").FindChild("Text").renderer.enabled = !value;
            this.transform.FindChild("Anim").FindChild("Star").renderer.enabled = !value;
            this.transform.FindChild("Anim").FindChild("Star").renderer.enabled = !value;
        }
    }

	public void SetSpecialDisabled()
	{
		// Unlike the disabled setter, this plays no animation and leaves the label and star
		// renderers visible.
		state = CLICK_STATE.DISABLED;
	}

    void SetStarSprite(int star)
    {
        // Star counts above 3 are clamped, so 5 plays clip "3"; there is no lower bound.
        if (star > 3)
        {
            star = 3;
        }

        tk2dAnimatedSprite starBoard = this.transform.FindChild("Anim").FindChild("Star").GetComponent<tk2dAnimatedSprite>();
        starBoard.Play(star.ToString());
    }

    public void SetStar(int id, bool updateNode = false)
    {
        int star = 0;
        LevelData lvlData = null;

        // Ids below 10000 are levels; ids of 10000 and above are chapter border entries, whose
        // hiscore is shown as stars (UserInfoManager sets 3 on passed chapters).
        if (id < 10000)
        {
            if(updateNode)
                lvlData = LevelDataManager.LoadLevel(id);
            star = Main.inst.userInfo.GetLevelStar( lvlData );
        }
        else
        {
            star = Main.inst.userInfo.GetLevelHiscore( id );
        }

        SetStarSprite(star);

        // Update node picture inside button directly 
        if (updateNode && id < 10000)
        {
            // Score with a move limit shows node2, score otherwise shows node, drop-to-bottom
            // shows node4, destroy-cube shows node3, and any other objective shows node.
            string imgName = "node";
            if (lvlData.objective == LevelData.OBJECTIVE.ReachScore)
            {
                if (lvlData.constraint == LevelData.CONSTRAINT.MoveCount)
                {
                    imgName = "node2";
                }
                else
                {
                    imgName = "node";
                }
            }
            else if (lvlData.objective == LevelData.OBJECTIVE.DropToBottom)
            {
                imgName = "node4";
            }
            else if (lvlData.objective == LevelData.OBJECTIVE.DestroyCube)
            {
                imgName = "node3";
            }

            tk2dSprite node = this.transform.FindChild("Anim").FindChild("Sprite").GetComponent<tk2dSprite>();
            node.SetSprite(imgName);
        }
    }
}

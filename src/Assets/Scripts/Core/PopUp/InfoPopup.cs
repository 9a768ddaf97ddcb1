/*
 * Explains the current level's goal. Start reads Main.inst.currentLevelData and, from the level's
 * objective, picks a title text, a detail text and an animation clip for the Objective sprite. It
 * writes the texts to Text1 and Text2. The close button is the only input.
 */
using System;
using UnityEngine;

public class InfoPopup : BasePopup
{
    private Button buttonClose;
    private tk2dTextMesh titleText;
    private tk2dTextMesh objectiveText;

    private void Start()
    {
        node = transform.FindChild("TransformNode");
        buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();

        var level = Main.inst.currentLevelData;

        var text_Title = node.FindChild("Title").GetComponent<tk2dTextMesh>();
        text_Title.text = Localization.res.HowToPlay.ToUpper();
        text_Title.Commit();

        var text_1 = string.Empty;
        var text_2 = string.Empty;
        var objective = node.FindChild("Objective").gameObject.GetComponent<tk2dAnimatedSprite>();

        switch (level.objective)
        {
            case LevelData.OBJECTIVE.DestroyGel:
                text_1 = Localization.res.InfoSand.ToUpper();
                text_2 = Localization.res.InfoSandDetail.ToUpper();
                objective.Play("sand");
                break;
            case LevelData.OBJECTIVE.DropToBottom:
                text_1 = Localization.res.InfoBringDown.ToUpper();
                text_2 = Localization.res.InfoBringDownDetail.ToUpper();
                // Bring-down and order objectives play the clip named after the first targetType
                // entry, so targetType must not be empty.
                objective.Play(Main.inst.currentLevelData.targetType[0].ToString());
                break;
            case LevelData.OBJECTIVE.DestroyCube:
                text_1 = Localization.res.InfoOrder.ToUpper();
                text_2 = Localization.res.InfoOrdereDetail.ToUpper();
                objective.Play(Main.inst.currentLevelData.targetType[0].ToString());
                break;
            case LevelData.OBJECTIVE.ReachScore:
                //find current hiscore
                var userHs = Main.inst.userInfo.GetLevelHiscore(level.id);
                //get target score
                var targetScore = userHs > level.scoreTarget[0] ? userHs.ToString("#,0") : level.scoreTarget[0].ToString("#,0");

                // The shown score is the higher of the user's hiscore and the first score target,
                // with group separators; for example, hiscore 12000 and target 8000 give "12,000".
                // MoveCount levels get the move text and every other constraint gets the time
                // text.
                if (level.constraint == LevelData.CONSTRAINT.MoveCount)
                {
                    text_1 = Localization.res.InfoMoveScore.ToUpper();
                    text_2 = Localization.res.InfoMoveScoreDetail.Replace("{0}", targetScore).ToUpper();
                }
                else
                {
                    text_1 = Localization.res.InfoTimeScore.ToUpper();
                    text_2 = Localization.res.InfoTimeScoreDetail.Replace("{0}", targetScore).ToUpper();
                }
                objective.Play("star");
                break;
            // Other objectives leave both texts empty and the sprite on its current clip.
            default:
                break;
        }

        var infoText_1 = node.FindChild("Text1").gameObject.GetComponent<tk2dTextMesh>();
        infoText_1.text = text_1;
        infoText_1.Commit();

        var infoText_2 = node.FindChild("Text2").gameObject.GetComponent<tk2dTextMesh>();
        infoText_2.text = text_2;
        infoText_2.Commit();

        btnList.Add(buttonClose);

        toShow = true;
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
        {
            PopupManager.inst.DespawnPopup(this, false, false);
            return true;
        }
        return false;
    }
}

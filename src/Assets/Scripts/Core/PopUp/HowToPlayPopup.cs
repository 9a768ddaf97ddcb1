/*
 * Pages through the prefabs in ContentList, showing one at a time under node. Start instantiates
 * page 0. Each Next press destroys the shown page and instantiates the next one. Once the last
 * page is up the button reads OK, and the following press closes the popup.
 */
using System;
using UnityEngine;

public class HowToPlayPopup : BasePopup
{
    private Button buttonClose;
    private Button buttonNext;
    private tk2dTextMesh titleText;
    private tk2dTextMesh objectiveText;
    /// <summary>
    /// Index into ContentList of the page on screen. It starts at 0, so ContentList needs at least
    /// one entry.
    /// </summary>
    private int pageNo;

    private Transform content;

    public Transform[] ContentList;

    private void Start()
    {
        node = transform.FindChild("TransformNode");
        buttonClose = node.FindChild("ButtonClose").gameObject.GetComponent<Button>();
        buttonNext = node.FindChild("ButtonNext").gameObject.GetComponent<Button>();

        buttonNext.SetText(Localization.res.Next.ToUpper());

        content = Instantiate(ContentList[pageNo], Vector3.zero, Quaternion.identity) as Transform;
        content.parent = node;
        content.localPosition = Vector3.zero;
        content.localScale = Vector3.one;

        btnList.Add(buttonNext);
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

        if (buttonNext != null && buttonNext.ProcessInput(pressed, hold, released, ray))
        {
            // With three pages, presses go 0 to 1, then 1 to 2 (NextPage returns true and the
            // label becomes OK); on the third press 2 is not below 2, so the popup closes.
            if (pageNo < ContentList.Length - 1)
            {
                if (NextPage())
                {
                    buttonNext.SetText(Localization.res.OK);
                }
            }
            else
            {
                PopupManager.inst.DespawnPopup(this, false, false);
            }
            return true;
        }
        return false;
    }

    private bool NextPage()
    {
        if (content != null)
        {
            // The previous page's object is destroyed before pageNo advances, so only one page
            // exists under node at a time.
            Destroy(content.gameObject);
        }
        
        pageNo++;
        content = Instantiate(ContentList[pageNo], Vector3.zero, Quaternion.identity) as Transform;
        content.parent = node;
        content.localPosition = Vector3.zero;
        content.localScale = Vector3.one;

        // True when the page just shown is the last one.
        return pageNo >= ContentList.Length - 1;
    }
}

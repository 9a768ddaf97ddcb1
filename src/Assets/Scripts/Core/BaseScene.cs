/*
 * Base for scene components: the parameterless ProcessInput polls device touches, or mouse button
 * 0 in the editor, and turns each into pressed, hold and released flags plus a screen position. It
 * hands these to the overridable overload, and GetRay turns that position into a ray from the
 * current scene's camera.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseScene : MessageHandler
{
    private List< MessageData > messageDatalist;

    public bool isDone;

    public virtual void Start()
    {
        messageDatalist = new List<MessageData>();

        isDone = true;
    }

    public virtual void Update()
    {
        
    }

    public virtual void Init()
    {
        
    }

    public virtual void Destroy()
    {
        
    }

    public bool ProcessInput()
    {
        if (!Application.isEditor)
        {
            // Stops at the first touch whose handler returns true, so later touches of that frame
            // go unhandled; a Canceled touch arrives with all three flags false.
            foreach (Touch touch in Input.touches)
            {
                if (ProcessInput(touch.phase == TouchPhase.Began, touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary, touch.phase == TouchPhase.Ended, touch.position, touch.fingerId))
                {
                    return true;
                }
            }

            return false;
        }
        else
        {
            if (ProcessInput(Input.GetMouseButtonDown(0), Input.GetMouseButton(0), Input.GetMouseButtonUp(0), Input.mousePosition, 0))
            {
                return true;
            }
        }

        return false;
    }

    public virtual bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId)
    {
        return true;
    } // ProcessInput()

    public Ray GetRay(Vector2 inputPosition)
    {
        Ray ray = new Ray();

        if (SceneManager.inst.currentScene != null)
        {
            ray = SceneManager.inst.currentScene.camera.ScreenPointToRay(new Vector3(inputPosition.x, inputPosition.y, 0f));
        }

        return ray;
    } // GetRay()
}

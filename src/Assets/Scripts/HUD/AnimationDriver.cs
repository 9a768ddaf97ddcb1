/*
 * Static helpers that configure Transition nodes on HUD objects: a counter that runs from a start
 * number to a target, and a move to a position. IsMoving polls the move node.
 */
using UnityEngine;

public class AnimationDriver 
{
    public static void SetupRunningText(GameObject fx, int start, int target, float time, string format = "0")
    {
        tk2dTextMesh tm = fx.GetComponent<tk2dTextMesh>();
        tm.text = string.Empty + start;
        tm.Commit();

        Transition tr = fx.GetComponent<Transition>();
        TransitionNode n = tr.AddNode(string.Empty);
        n.type = TRANS_TYPE.NUMBER;
        n.target.x = target;
        n.startTime = 0.0f;
        n.duration = time;
        n.textFormat = format;
        tr.CommitNode(n);
    }

    public static void SetupMovingSprite(Transition fx, Vector3 target, float time, MathUtils.EaseEquation ease = null)
    {
        fx.Reset();
        // Clearing every node first leaves only this "pos" node, so IsMoving follows this move
        // alone.
        fx.ClearAllNode();
        TransitionNode n = fx.AddNode("pos");
        n.type = TRANS_TYPE.POSITION;
        n.target.x = target.x;
        n.target.y = target.y;
        n.target.z = target.z;
        n.startTime = 0.0f;
        n.duration = time;
        
        // With no ease given, the node's easing fields are left as the node has them.
        if (ease != null)
        {
            n.EaseSRTX = ease;
            n.EaseSRTY = ease;
            n.EaseSRTZ = ease;
        }

        fx.CommitNode(n);
    }

    public static bool IsMoving(Transition fx)
    {
        TransitionNode node = fx.GetNode("pos");
        if (node == null)
        {
            // The empty-named node made by SetupRunningText is never seen here; only "pos" counts.
            return false;
        }

        return !node.finished;
    }
}

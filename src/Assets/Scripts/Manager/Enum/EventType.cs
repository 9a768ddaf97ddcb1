/*
 * Event and scene IDs: each first member reuses an outside value, and later members follow it by
 * one.
 */
using GameScene.Data.GameObject.Portal;

namespace GameScene
{
    public enum EventType
    {
        WarpCube = (int)GenericPortal.PortalEventType.WarpOut,
        RemoveCube,
        DamageToOverlayTile,
        DISABLE_HINT,
    }

    public enum SceneID
    {
        Battle = MessageDefinition.GAMESCENE_MANAGER,
        HUD,
    }
}

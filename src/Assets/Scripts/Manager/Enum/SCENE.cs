/// <summary>
/// Scene IDs that equal the level-select and popup message handler values.
/// </summary>
public enum SCENE
{
	LEVEL_SELECT = MessageDefinition.LEVELSELECT_MANAGER,
	BRIEF = MessageDefinition.POPUP_MANAGER,
}

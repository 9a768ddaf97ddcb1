/// <summary>
/// Menu module IDs that equal the popup and level-select message handler values.
/// </summary>
public class MenuSceenManager
{
	// added to Main.APP_STATE.MenuScene (0)
	public enum ModuleType
	{
		POPUP_MANAGER = MessageDefinition.POPUP_MANAGER,
		GUI_NORMAL = MessageDefinition.LEVELSELECT_MANAGER,
	}
}

/// <summary>
/// Top-level handler ID; its POPUP_MANAGER equals SceneMessageDefine's nested one.
/// </summary>
public enum MessageHandlerDef
{
	POPUP_MANAGER = MessageDefinition.POPUP_MANAGER,
}

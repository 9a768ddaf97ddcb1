/// <summary>
/// Observer IDs that reuse the get-gold popup and purchase utility values.
/// </summary>
public enum ObservableTypeDef
{
	GUI_GET_GOLD_POPUP = MessageDefinition.GETGOLD_POPUP,
	AUDIO_MANAGER_CONTROLLER = MessageDefinition.PURCHASE_UTILITY,
}

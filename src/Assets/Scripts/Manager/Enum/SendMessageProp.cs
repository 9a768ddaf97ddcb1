/// <summary>
/// Message sender IDs taken from the get-gold popup and purchase utility values.
/// </summary>
public class SendMessageProp
{
	public enum Sender
	{
		Main = MessageDefinition.GETGOLD_POPUP,
		PurchaseUtility = MessageDefinition.PURCHASE_UTILITY,
	}
}

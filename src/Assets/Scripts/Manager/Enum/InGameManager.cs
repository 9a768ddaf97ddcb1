/// <summary>
/// In-game event IDs borrowed from the retry event and a message constant.
/// </summary>
public class InGameManager
{
	public enum InGameEvent
	{
		START_GAME = (int)GameScene.GameSceeneEventDefinition.DefineType.LEVELRESULT_RETRY,
		UPDATE_PASSPORT_NUMBER = MessageData.MSG_TO_SCENE_EVENT,
	}
}

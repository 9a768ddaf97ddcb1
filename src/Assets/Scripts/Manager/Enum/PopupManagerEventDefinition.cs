/*
 * Popup manager event whose push ID equals the special popup spawn event.
 */
namespace GameScene
{
    public class PopupManagerEventDefinition
    {
        public enum DefineType
        {
            PUSH_POPUP = (int)MessageEventType.POPUP_SPECIAL_SPAWN,
        }
    }
}

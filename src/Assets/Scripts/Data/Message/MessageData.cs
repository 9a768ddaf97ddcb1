using System.Collections.Generic;

/// <summary>
/// For storing messages data which were communicated with each others
/// </summary>
public class MessageData
{
    /// <summary>
    /// Follows whatever numeric value POPUP_SPECIAL_SPAWN has. Renumbering that enum changes this
    /// constant and every EventType comparison made against it.
    /// </summary>
    public const int MSG_TO_SCENE_EVENT = (int)MessageEventType.POPUP_SPECIAL_SPAWN; // = LEVEL_SELECT_EVENT_TYPE.UNLOCK_CHAPTER_BY_PASSPORT

    /// <summary>
    /// Who will recieve this message
    /// </summary>
    public int To { get; set; }
    /// <summary>
    /// Who send this message
    /// </summary>
    public int From { get; set; }
    /// <summary>
    /// Message event type
    /// </summary>
    public int EventType { get; set; }
    /// <summary>
    /// Message data
    /// </summary>
    public List<object> Data { get; set; }

    /// <summary>
    /// Data starts as an empty list so senders can Add without a null check. The public setter can
    /// still replace it with null.
    /// </summary>
    public MessageData()
    {
        Data = new List<object>();
    }
}

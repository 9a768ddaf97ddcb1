/// <summary>
/// Integer identifiers for message senders and receivers. MessageData To and From hold these
/// values, so messages are routed between managers and game objects by comparing them.
/// </summary>
public class MessageDefinition
{
    public const int BOARD_MANAGER = 1;
    public const int CUBES_MANAGER = 2;
    public const int LEVEL_MANAGER = 3;
    public const int GAMESCENE_MANAGER = 4;
    public const int LEVELSELECT_MANAGER = 5;
    public const int POPUP_MANAGER = 6;
    public const int CUBE_OBJECT = 7;
    public const int OBSTACLE_OBJECT = 8;
    public const int PORTAL_OBJECT = 9;
    public const int PORTAL_MANAGER = 10;
    public const int PURCHASE_UTILITY = 11;
    public const int GETGOLD_POPUP = 12;
}

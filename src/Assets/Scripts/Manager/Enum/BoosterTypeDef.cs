/// <summary>
/// Booster kinds; None is 0 and the rest count up in declaration order.
/// </summary>
public enum BoosterTypeDef
{
	None,
	FreezeTime,
	TenMoreSecond,
	FiveMoreMove,
	StartWithVHBoom,
	StartWithColorBoom,
	ShuffleGameBoard,
	SwitchTwoFruits,
	RemoveOneFruit,
	DestroyCastle,
	MoreHeartSlots,
}

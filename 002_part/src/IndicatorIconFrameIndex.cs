/// <summary>
/// Frames of the overhead icon's "HumanIcons" animation that mark a place rather than a unit
/// (frame 1 is the follower VIP's, see HumanVIP.GenerateHUDItems). Cast to int for
/// HUDManager.GiveMeAnOverheadIcon.
/// </summary>
public enum IndicatorIconFrameIndex
{
	DELIVERY = 2,
	EXIT = 3
}

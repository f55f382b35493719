/// <summary>
/// A store item that can be bought again and again (a stamina refill, a respawn); GetPurchased
/// counts the purchases. Its cost can be tuned by its A/B data.
/// </summary>
public class JALVANEXStoreItemConsumable : JALVANEXStoreItem
{
	public override bool IsFullyOwned()
	{
		return false;
	}
}

/// <summary>
/// The game's entity ids. The currencies are JALVANEXCurrency's: the coins the player counts on
/// the results screens are its soft currency, "Cash" (0), and the hard currency is "Coins" (1).
/// </summary>
public class GameEntities
{
	public enum CurrencyType
	{
		COINS = JALVANEXCurrency.SOFT,
		HARD_CURRENCY = JALVANEXCurrency.HARD
	}
}

/// <summary>
/// Rarity ids by name, for Rarity.GetRarity(int). The ids follow the row order of the rarities
/// sheet, the most common first.
/// </summary>
public static class RarityIndex
{
	public const int COMMON = 0;
	public const int BETTER = 1;
}

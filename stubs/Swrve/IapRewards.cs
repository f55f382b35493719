// Stand-in for the Swrve SDK's IapRewards (the items and currency an in-app purchase gave).
using System.Collections.Generic;

public class IapRewards
{
	public readonly Dictionary<string, long> m_rewards = new Dictionary<string, long>();

	public IapRewards()
	{
	}

	public IapRewards(string currencyName, long amount)
	{
		m_rewards[currencyName] = amount;
	}

	public void AddItem(string name, long quantity)
	{
		m_rewards[name] = quantity;
	}
}

// Stand-in for the Swrve analytics/A-B SDK's SwrveSDK. Sends nothing; Calls lists what it was asked
// (e.g. "NamedEvent Game.Retry", "Iap com.x.coins 1.99 USD"). The user-resources (A/B data) request is
// answered on the next frame: offline (the error callback) unless a test put data in SimulatedUserResources.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Init has to come before GetUserResources, because it stores the MonoBehaviour whose coroutine
/// sends the reply, and the reply uses SimulatedUserResources as it stood at the request. Unlike
/// Swrve, which queues events and posts them, nothing is queued here: SendQueuedEvents only
/// records, and m_onBufferFullEvent is never raised.
/// </summary>
public class SwrveSDK
{
	public static readonly List<string> Calls = new List<string>();

	/// <summary>Stand-in only: the A/B data the next user-resources request returns (null: offline).</summary>
	public static Dictionary<string, Dictionary<string, string>> SimulatedUserResources;

	public Action m_onBufferFullEvent;

	MonoBehaviour m_container;

	static SwrveSDK()
	{
		Engine.OnReset += () => { Calls.Clear(); SimulatedUserResources = null; };
	}

	public void Init(MonoBehaviour container, int gameId, string apiKey, Swrve.SwrveConfig config)
	{
		m_container = container;
		Calls.Add("Init " + gameId);
	}

	public void LoadFromDisk()
	{
		Calls.Add("LoadFromDisk");
	}

	public void SessionStart()
	{
		Calls.Add("SessionStart");
	}

	public void GetUserResources(Action<Dictionary<string, Dictionary<string, string>>, string> onResult, Action<Exception> onError)
	{
		Calls.Add("GetUserResources");
		m_container.StartCoroutine(AnswerUserResources(SimulatedUserResources, onResult, onError));
	}

	IEnumerator AnswerUserResources(Dictionary<string, Dictionary<string, string>> resources, Action<Dictionary<string, Dictionary<string, string>>, string> onResult, Action<Exception> onError)
	{
		yield return null;
		if (resources != null)
		{
			onResult(resources, string.Empty);
		}
		else
		{
			onError(new Exception("offline"));
		}
	}

	public void SendQueuedEvents()
	{
		Calls.Add("SendQueuedEvents");
	}

	public void UserUpdate(Dictionary<string, string> attributes)
	{
		Calls.Add("UserUpdate " + Format(attributes));
	}

	public void Purchase(string item, string currency, int cost, int quantity)
	{
		Calls.Add("Purchase " + item + " " + currency + " " + cost + " " + quantity);
	}

	public void Iap(int quantity, string productId, double price, string currency)
	{
		Iap(quantity, productId, price, currency, null);
	}

	public void Iap(int quantity, string productId, double price, string currency, IapRewards rewards)
	{
		string text = rewards == null ? "" : " " + Format(rewards.m_rewards);
		Calls.Add("Iap " + productId + " " + price.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + currency + text);
	}

	public void CurrencyGiven(string currency, int amount)
	{
		Calls.Add("CurrencyGiven " + currency + " " + amount);
	}

	public void NamedEvent(string name, Dictionary<string, string> payload)
	{
		Calls.Add("NamedEvent " + name + (payload == null ? "" : " " + Format(payload)));
	}

	static string Format<T>(Dictionary<string, T> values)
	{
		List<string> parts = new List<string>();
		foreach (KeyValuePair<string, T> pair in values)
		{
			parts.Add(pair.Key + "=" + pair.Value);
		}
		return "{" + string.Join(", ", parts) + "}";
	}
}

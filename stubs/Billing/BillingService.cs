// Stand-in for the app store's in-app billing plug-in (Google Play / Amazon) that JALVANEXStoreKit sits on.
// There is no store here: every purchase is answered unpaid (PurchaseFailed) and a restore finds nothing
// (PurchasesRestored with an empty list), unless a test's own call says otherwise. Answers arrive on the
// next frame, as a store's callbacks do. Calls lists what it was asked ("Purchase id", "RestorePurchases").
using System;
using System.Collections.Generic;
using UnityEngine;

public static class BillingService
{
	/// <summary>A paid (or restored) purchase: the product and the store's order id.</summary>
	public class Receipt
	{
		public string productId;
		public string orderId;
	}

	public static readonly List<string> Calls = new List<string>();

	/// <summary>A purchase was paid.</summary>
	public static event Action<Receipt> PurchaseSucceeded;
	/// <summary>A purchase was not paid: the product id and the store's error text.</summary>
	public static event Action<string, string> PurchaseFailed;
	/// <summary>A restore finished: every purchase the store still holds for the player (may be empty).</summary>
	public static event Action<List<Receipt>> PurchasesRestored;
	/// <summary>A restore failed: the store's error text.</summary>
	public static event Action<string> RestoreFailed;

	static bool s_nextPurchasePaid;
	static readonly List<string> s_owned = new List<string>();
	static int s_lastOrder;
	static Answers s_answers;

	static BillingService()
	{
		Engine.OnReset += () =>
		{
			Calls.Clear();
			s_nextPurchasePaid = false;
			s_owned.Clear();
		};
	}

	public static void Purchase(string productId)
	{
		Calls.Add("Purchase " + productId);
		if (s_nextPurchasePaid)
		{
			s_nextPurchasePaid = false;
			Receipt receipt = new Receipt();
			receipt.productId = productId;
			receipt.orderId = "order-" + ++s_lastOrder;
			Answer(() => { if (PurchaseSucceeded != null) PurchaseSucceeded(receipt); });
		}
		else
		{
			Answer(() => { if (PurchaseFailed != null) PurchaseFailed(productId, "payment declined"); });
		}
	}

	public static void RestorePurchases()
	{
		Calls.Add("RestorePurchases");
		List<Receipt> restored = new List<Receipt>();
		foreach (string productId in s_owned)
		{
			Receipt receipt = new Receipt();
			receipt.productId = productId;
			receipt.orderId = "order-" + ++s_lastOrder;
			restored.Add(receipt);
		}
		Answer(() => { if (PurchasesRestored != null) PurchasesRestored(restored); });
	}

	/// <summary>Stand-in only: the next purchase is paid.</summary>
	public static void SimulateNextPurchasePaid()
	{
		s_nextPurchasePaid = true;
	}

	/// <summary>Stand-in only: the player owns productId, so a restore returns it.</summary>
	public static void SimulateOwned(string productId)
	{
		s_owned.Add(productId);
	}

	static void Answer(Action answer)
	{
		if (s_answers == null)
		{
			s_answers = new GameObject("BillingService").AddComponent<Answers>();
			UnityEngine.Object.DontDestroyOnLoad(s_answers.gameObject);
		}
		s_answers.m_pending.Add(answer);
	}

	/// <summary>Delivers the answers queued before this frame.</summary>
	class Answers : MonoBehaviour
	{
		public readonly List<Action> m_pending = new List<Action>();

		void Update()
		{
			Action[] answers = m_pending.ToArray();
			m_pending.Clear();
			foreach (Action answer in answers)
			{
				answer();
			}
		}
	}
}

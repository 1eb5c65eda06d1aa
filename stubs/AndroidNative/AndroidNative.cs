// Stand-in for the Android Native plugin (Stan's Assets): its singletons, Google Play billing, toasts, dialogs and
// Google Analytics. BILLING ANSWERS UNPAID: store setup and product retrieval succeed (no product owned) and every
// purchase fails. Only a test's own call to AndroidInAppPurchaseManager.PayNextPurchaseForTest() sets the next
// purchase to succeed; nothing else (no start, setting, host command or instance member) can. Events go out
// synchronously, in the plugin's order, under the names the game spells. Dialogs, toasts and views print.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnionAssets.FLE;

/// <summary>Made on first use, on its own GameObject that survives scene loads.</summary>
public class SA_Singleton<T> : EventDispatcher where T : MonoBehaviour
{
	static T _instance;

	public static T instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject(typeof(T).Name);
				_instance = go.AddComponent<T>();
				DontDestroyOnLoad(go);
			}
			return _instance;
		}
	}
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
	static bool payNext;

	readonly AndroidInventory store = new AndroidInventory();

	/// <summary>For tests only: the next purchase succeeds, and its SKU is owned until consumed.</summary>
	public static void PayNextPurchaseForTest() { payNext = true; }

	public AndroidInventory inventory { get { return store; } }

	public void addProduct(string SKU) { store.products.Add(new GoogleProductTemplate(SKU)); }

	public void loadStore() { dispatch("on_billing_setup_finished", new BillingResult(0, "Setup successful.", null)); }

	public void retrieveProducDetails() { dispatch("on_retrieve_produc_finished", new BillingResult(0, "Inventory refreshed.", null)); }

	public void purchase(string SKU)
	{
		bool paid = payNext;
		payNext = false;
		if (paid) store.owned.Add(SKU);
		dispatch("on_product_purchased", paid
			? new BillingResult(0, "Purchase successful.", new GooglePurchaseTemplate(SKU))
			: new BillingResult(1, "Not paid (billing stand-in).", new GooglePurchaseTemplate(SKU)));
	}

	public void consume(string SKU)
	{
		bool owned = store.owned.Remove(SKU);
		dispatch("on_product_consumed", owned
			? new BillingResult(0, "Consume successful.", new GooglePurchaseTemplate(SKU))
			: new BillingResult(8, "Item not owned.", new GooglePurchaseTemplate(SKU)));
	}
}

public class AndroidInventory
{
	public readonly List<GoogleProductTemplate> products = new List<GoogleProductTemplate>();
	internal readonly HashSet<string> owned = new HashSet<string>();

	public bool IsProductPurchased(string SKU) { return owned.Contains(SKU); }
}

public class BillingResult
{
	public readonly int response;
	public readonly string message;
	public readonly GooglePurchaseTemplate purchase;

	internal BillingResult(int response, string message, GooglePurchaseTemplate purchase)
	{
		this.response = response;
		this.message = message;
		this.purchase = purchase;
	}

	public bool isSuccess { get { return response == 0; } }
}

public class GooglePurchaseTemplate
{
	public readonly string SKU;
	internal GooglePurchaseTemplate(string SKU) { this.SKU = SKU; }
}

public class GoogleProductTemplate
{
	public readonly string SKU;
	public readonly string title;
	internal GoogleProductTemplate(string SKU) { this.SKU = SKU; title = SKU; }
}

public class AndroidGoogleAnalytics : SA_Singleton<AndroidGoogleAnalytics>
{
	public void SendView(string view) { Console.WriteLine("[analytics] " + view); }
}

public static class AndroidMessage
{
	public static void Create(string title, string message) { Console.WriteLine("[dialog] " + title + ": " + message); }
}

public static class AndroidToast
{
	public static void ShowToastNotification(string text) { Console.WriteLine("[toast] " + text); }
}

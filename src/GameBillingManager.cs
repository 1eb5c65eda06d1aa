/*
 * Wraps the Android in-app billing singleton for six consumable jewel packs: init registers the
 * SKUs and event listeners and loads the store, and the handlers below react to billing events.
 * Startup runs connect, then retrieve product details, then consume any jewel SKU still owned. A
 * later purchase runs purchase event, then consume request, then consume event, then jewel credit
 * and a user data send. Jewels are credited only after a consume succeeds, so a pack that is owned
 * but not consumed gets consumed, and credited, on the next store load. Credits and mission
 * callbacks go through the static fields on JewelPay, which must be set before billing events
 * arrive.
 */
using UnityEngine;
using UnionAssets.FLE;

public class GameBillingManager : MonoBehaviour {

	/// <summary>
	/// Product SKUs registered with the store; the switch in OnProcessingConsumeProduct maps each
	/// one to one jewel amount below.
	/// </summary>
	public const string JEWEL_1_ID = "add_jewel_1";
	public const string JEWEL_2_ID = "add_jewel_2";
	public const string JEWEL_3_ID = "add_jewel_3";
	public const string JEWEL_4_ID = "add_jewel_4";
	public const string JEWEL_5_ID = "add_jewel_5";
	public const string JEWEL_6_ID = "add_jewel_6";

	/// <summary>
	/// Jewels granted per SKU; for example, consuming JEWEL_3_ID credits ADD_JEWEL_3, which is 12.
	/// </summary>
	public const int ADD_JEWEL_1 = 1;
	public const int ADD_JEWEL_2 = 6;
	public const int ADD_JEWEL_3 = 12;
	public const int ADD_JEWEL_4 = 24;
	public const int ADD_JEWEL_5 = 36;
	public const int ADD_JEWEL_6 = 48;

	
	/// <summary>
	/// Guards init so SKUs and listeners are registered once per process, even when several
	/// JewelPay objects wake; being static, it keeps its value across scene loads.
	/// </summary>
	private static bool ListnersAdded = false;

	
	/// <summary>
	/// Set only after product details load successfully; a failed connection or retrieval leaves it
	/// false, and nothing here retries.
	/// </summary>
	private static bool _isInited = false;

	
	public static void init() {
		if (ListnersAdded) {
			return;
		}
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(JEWEL_1_ID);
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(JEWEL_2_ID);
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(JEWEL_3_ID);
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(JEWEL_4_ID);
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(JEWEL_5_ID);
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(JEWEL_6_ID);
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_product_purchased", OnProductPurchased);
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_product_consumed", OnProductConsumed);
		SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_billing_setup_finished", OnBillingConnected);
		// The setup-finished listener is registered before this call so the connection result has
		// a handler.
		SA_Singleton<AndroidInAppPurchaseManager>.instance.loadStore();
		ListnersAdded = true;
	}

	public static void purchase(string SKU) {
		SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(SKU);
	}

	public static void consume(string SKU) {
		SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(SKU);
	}

	public static bool isInited {
		get {
			return _isInited;
		}
	}

	
	
	/// <summary>
	/// A successful purchase grants nothing directly; it requests a consume, and jewels are added
	/// only when the consume event reports success.
	/// </summary>
	private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase) {
		consume(purchase.SKU);
	}

	/// <summary>
	/// Only JEWEL_1_ID checks IsMission: when set, the consume finishes the mission's purchase
	/// instead of crediting 1 jewel. User data is sent after every successful consume, including
	/// one with an unmatched SKU that credits nothing.
	/// </summary>
	private static void OnProcessingConsumeProduct (GooglePurchaseTemplate purchase) {
		switch(purchase.SKU){
		case JEWEL_1_ID:
			if(JewelPay.IsMission){
				JewelPay.staticMissionManager.DidFinishPurchase();
			}else{
				JewelPay.staticUsv.AddJewel(ADD_JEWEL_1);
			}
			break;

		case JEWEL_2_ID:
			JewelPay.staticUsv.AddJewel(ADD_JEWEL_2);
			break;
			
		case JEWEL_3_ID:
			JewelPay.staticUsv.AddJewel(ADD_JEWEL_3);
			break;
			
		case JEWEL_4_ID:
			JewelPay.staticUsv.AddJewel(ADD_JEWEL_4);
			break;
			
		case JEWEL_5_ID:
			JewelPay.staticUsv.AddJewel(ADD_JEWEL_5);
			break;
			
		case JEWEL_6_ID:
			JewelPay.staticUsv.AddJewel(ADD_JEWEL_6);
			break;
		}
		JewelPay.staticUsv.SendUserData();
	}


	
	/// <summary>
	/// On failure, a purchase made from a mission is reported to the mission manager as failed;
	/// other failures are logged, and also shown as a dialog in debug builds.
	/// </summary>
	private static void OnProductPurchased(CEvent e) {
		BillingResult result = e.data as BillingResult;
		if (result.isSuccess) {
			OnProcessingPurchasedProduct (result.purchase);
		} else {
			if(Prefix.isDebug){
				AndroidMessage.Create("Product Purchase Failed", result.response.ToString() + " " + result.message);
			}
			if(JewelPay.IsMission){
				JewelPay.staticMissionManager.DidFailedPurchase();
			}
		}
		Debug.Log("Purchased Responce: " + result.response.ToString() + " " + result.message);
	}

	/// <summary>
	/// A failed consume credits nothing; the pack stays owned, and UpdateStoreData requests its
	/// consume again on the next store load.
	/// </summary>
	private static void OnProductConsumed(CEvent e) {
		BillingResult result = e.data as BillingResult;
		if (result.isSuccess) {
			OnProcessingConsumeProduct(result.purchase);
		} else {
			if(Prefix.isDebug){
				AndroidMessage.Create("Product Cousume Failed", result.response.ToString() + " " + result.message);
			}
		}
		Debug.Log("Cousume Responce: " + result.response.ToString() + " " + result.message);
	}


	/// <summary>
	/// The setup listener removes itself so it runs once; only on success is the retrieval listener
	/// added and the product detail request sent.
	/// </summary>
	private static void OnBillingConnected(CEvent e) {
		BillingResult result = e.data as BillingResult;
		SA_Singleton<AndroidInAppPurchaseManager>.instance.removeEventListener("on_billing_setup_finished", OnBillingConnected);
		if (result.isSuccess) {
			SA_Singleton<AndroidInAppPurchaseManager>.instance.addEventListener("on_retrieve_produc_finished", OnRetrieveProductsFinised);
			SA_Singleton<AndroidInAppPurchaseManager>.instance.retrieveProducDetails();
		} 
		if(Prefix.isDebug){
			AndroidMessage.Create("Connection Responce", result.response.ToString() + " " + result.message);
			Debug.Log("Connection Responce: " + result.response.ToString() + " " + result.message);
		}
	}
	
	
	/// <summary>
	/// Removes its own listener, then on success consumes leftover purchases and marks the manager
	/// inited.
	/// </summary>
	private static void OnRetrieveProductsFinised(CEvent e) {
		BillingResult result = e.data as BillingResult;
		SA_Singleton<AndroidInAppPurchaseManager>.instance.removeEventListener("on_retrieve_produc_finished", OnRetrieveProductsFinised);
		if (result.isSuccess) {
			UpdateStoreData();
			_isInited = true;
		} else {
			if(Prefix.isDebug){
				AndroidMessage.Create("Connection Responce", result.response.ToString() + " " + result.message);
			}
		}
	}
	
	
	/// <summary>
	/// Logs each loaded title, then requests a consume for every jewel SKU the inventory still
	/// reports as purchased, so an interrupted purchase is credited through the normal consume
	/// event path.
	/// </summary>
	private static void UpdateStoreData() {
		foreach(GoogleProductTemplate p in SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.products) {
			Debug.Log("Loaded product: " + p.title);
		}
		
		if(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(JEWEL_1_ID)){
			consume(JEWEL_1_ID);
		}

		if(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(JEWEL_2_ID)){
			consume(JEWEL_2_ID);
		}

		if(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(JEWEL_3_ID)){
			consume(JEWEL_3_ID);
		}

		if(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(JEWEL_4_ID)){
			consume(JEWEL_4_ID);
		}

		if(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(JEWEL_5_ID)){
			consume(JEWEL_5_ID);
		}

		if(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(JEWEL_6_ID)){
			consume(JEWEL_6_ID);
		}
	}
}

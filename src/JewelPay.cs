/*
 * Binds scene references for the billing callbacks and starts purchases for each jewel pack. Awake
 * runs GameBillingManager.init, and Start copies the inspector references into the static fields
 * the billing handlers read. Each buy button sets IsMission before purchasing, which decides how a
 * JEWEL_1_ID consume is handled.
 */
using UnityEngine;

public class JewelPay : MonoBehaviour {

	public static UserStatusView staticUsv;
	public UserStatusView usv;

	public static MissionPlaySceneManager staticMissionManager;
	public MissionPlaySceneManager missionManager;

	public static bool IsMission = false;

	void Awake () {
		GameBillingManager.init();
	}

	void Start () {
		// missionManager is copied only when assigned, so a scene without one keeps the previous
		// static reference.
		staticUsv = usv;
		if(missionManager != null){
			staticMissionManager = missionManager;
		}
	}
	

	public void AddJewel1(){
		MusicManager.playOneShot("Sounds/SE/SE_02", 0, 0);
		IsMission = false;
		GameBillingManager.purchase(GameBillingManager.JEWEL_1_ID);
	}

	/// <summary>
	/// Method names give jewel counts, not SKU numbers: AddJewel6 buys JEWEL_2_ID, which is worth
	/// ADD_JEWEL_2, or 6.
	/// </summary>
	public void AddJewel6(){
		MusicManager.playOneShot("Sounds/SE/SE_02", 0, 0);
		IsMission = false;
		GameBillingManager.purchase(GameBillingManager.JEWEL_2_ID);
	}

	public void AddJewel12(){
		MusicManager.playOneShot("Sounds/SE/SE_02", 0, 0);
		IsMission = false;
		GameBillingManager.purchase(GameBillingManager.JEWEL_3_ID);
	}

	public void AddJewel24(){
		MusicManager.playOneShot("Sounds/SE/SE_02", 0, 0);
		IsMission = false;
		GameBillingManager.purchase(GameBillingManager.JEWEL_4_ID);
	}

	public void AddJewel36(){
		MusicManager.playOneShot("Sounds/SE/SE_02", 0, 0);
		IsMission = false;
		GameBillingManager.purchase(GameBillingManager.JEWEL_5_ID);
	}

	public void AddJewel48(){
		MusicManager.playOneShot("Sounds/SE/SE_02", 0, 0);
		IsMission = false;
		GameBillingManager.purchase(GameBillingManager.JEWEL_6_ID);
	}



	#region Mission Jewel Pay

	public void MissionResurrectionJewel(){
		MusicManager.playOneShot("Sounds/SE/SE_02", 0, 0);
		IsMission = true;
		GameBillingManager.purchase(GameBillingManager.JEWEL_1_ID);
	}
	
	
	#endregion
}

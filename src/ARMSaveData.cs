/*
 * Deletes the seven saved keys tied to the cloud account (ID, cloud data, read-mail list,
 * nickname, icon) so a new registration starts clean, and leaves every other saved value in place.
 */
using UnityEngine;

/// <summary>
/// KiiCloudのアカウントに関わるローカルデータ
/// </summary>
public static class ARMSaveData
{
	/// <summary>
	/// 新規登録の前にアカウントのローカルデータを消す（ゲームの進行データは消さない）
	/// </summary>
	public static void __debug_clearAllData ()
	{
		string[] keys = {
			"ARMSaveRootKeyUUID",
			"ARMSaveUserID",
			"ARMSaveKeyUserCloudDatakey",
			"ARMSaveKeyUserCloudDataval",
			"ARMSaveKeyLogReadFlagAr",
			"ARMSaveKeyMailFromUserNickName",
			"ARMSaveKeyUserIconURL"
		};
		foreach (string key in keys) {
			SaveDataManager.RemoveObjectValue (key);
		}
	}
}

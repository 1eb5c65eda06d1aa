/*
 * Reads the signed-in account's ID, nickname and icon URL from saved data, and keeps a saved list
 * of which mails have been read. A mail is identified by its date text followed by its title text,
 * so IsReadMail and ReadMail must both build that key through MailKey.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonOrg;

/// <summary>
/// KiiCloudのユーザー情報とメールの既読管理
/// </summary>
public static class ARM
{
	/// <summary>
	/// ログイン中のKiiユーザーID
	/// </summary>
	public static string GetMyUserID ()
	{
		string userId = SaveDataManager.LoadStringValueWithKey ("ARMSaveUserID");
		// When no ID is saved, the live user object supplies it; if neither exists, the empty
		// string comes back.
		if (userId == string.Empty && ARMUserManager.user != null) {
			userId = ARMUserManager.user.ID;
		}
		return userId;
	}

	public static string GetNickName ()
	{
		return SaveDataManager.LoadStringValueWithKey ("ARMSaveKeyMailFromUserNickName");
	}

	public static string GetUserIconURL ()
	{
		return SaveDataManager.LoadStringValueWithKey ("ARMSaveKeyUserIconURL");
	}

	/// <summary>
	/// 既読判定。MainSceneManagerと同じく日付+タイトルで既読リストを見る
	/// </summary>
	public static bool IsReadMail (JsonObject dataDic)
	{
		List<string> readFlgAr = SaveDataManager.LoadListValueWithKey<string> ("ARMSaveKeyLogReadFlagAr");
		return readFlgAr.Contains (MailKey (dataDic));
	}

	public static void ReadMail (JsonObject dataDic)
	{
		List<string> readFlgAr = SaveDataManager.LoadListValueWithKey<string> ("ARMSaveKeyLogReadFlagAr");
		// Adding only an absent key keeps the list free of duplicates and skips the save when the
		// mail was already read.
		if (!readFlgAr.Contains (MailKey (dataDic))) {
			readFlgAr.Add (MailKey (dataDic));
			SaveDataManager.SaveListValueWithKey<string> ("ARMSaveKeyLogReadFlagAr", readFlgAr);
		}
	}

	static string MailKey (JsonObject dataDic)
	{
		// For example, date "A" and title "B" give the key "AB".
		return dataDic.GetString ("ARMSaveKeyMailDataDicDate") + dataDic.GetString ("ARMSaveKeyMailDataDicTitle");
	}
}

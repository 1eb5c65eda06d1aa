/*
 * Runs the shop's billing, the profile's icon picker, the wallpaper save and the ad wall, and
 * checks the results in printed output, saved values, files under the test's data folder and its
 * -sdcard sibling, and the panels shown. Shop sets up a signed-up player in the shop, and a
 * purchase is paid only after PayNextPurchaseForTest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The jobs that go through the device's services: billing, the gallery picker, external storage, ads.</summary>
public class DeviceTests : GameTest
{
	[Fact]
	public void UnpaidJewelPurchasesFailAndGrantNothing()
	{
		Shop();
		Do("tap ShopSceneManager.ToJewelPurchase");
		Assert.Contains("TitleLanel: ジュエル購入", Show());

		string printed = Printed("tap JewelPay.AddJewel1", "tap JewelPay.AddJewel6", "tap JewelPay.AddJewel12",
			"tap JewelPay.AddJewel24", "tap JewelPay.AddJewel36", "tap JewelPay.AddJewel48", "wait 1");
		// Splitting gives one more piece than there are matches, so six failed responses give
		// seven pieces.
		Assert.Equal(6, printed.Split("Purchased Responce: 1 ").Length - 1);
		// No consume call means no jewels were granted.
		Assert.DoesNotContain("Cousume", printed);
		Assert.Equal(0, SaveDataManager.LoadIntValueWithKey("userJewel"));
		Assert.Contains("jewelLabel: 0", Show());
	}

	[Fact]
	public void APaidPurchaseIsConsumedAndGrantsItsPackOnce()
	{
		Shop();
		Do("tap ShopSceneManager.ToJewelPurchase");
		// Only the next purchase is paid.
		AndroidInAppPurchaseManager.PayNextPurchaseForTest();
		Assert.Contains("Cousume Responce: 0", Printed("tap JewelPay.AddJewel12", "wait 1"));
		Assert.Equal(12, SaveDataManager.LoadIntValueWithKey("userJewel"));
		Assert.False(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased("add_jewel_3"));

		// Both later purchases go unpaid, so the total stays at the paid pack's 12.
		Do("tap JewelPay.AddJewel12", "tap JewelPay.AddJewel48", "wait 1");
		Assert.Equal(12, SaveDataManager.LoadIntValueWithKey("userJewel"));
		Assert.Contains("jewelLabel: 12", Show());
	}

	[Fact]
	public void APickedPictureBecomesTheProfileIconAndIsSaved()
	{
		SignUp();
		string picture = Path.Combine(data, "picked.png");
		File.WriteAllBytes(picture, new Texture2D(40, 30).EncodeToPNG());
		string icon = Path.Combine(data, "user_icon.png");
		Do("tap MainSceneManager.ShowProfileView", "input AddUserPanelManager.NameLabel 別名", "tap AddUserPanelManager.OnUserDataInput",
			"tap AlertViewControler.OnTrueTap", "tap MainSceneManager.ShowProfileView", "tap AddUserPanelManager.IconChange",
			"pick " + data + "/missing.png", "wait 1");
		// A picked path with no file behind it leaves no icon saved.
		Assert.False(File.Exists(icon));

		Do("tap AddUserPanelManager.IconChange", "pick " + picture, "wait 1");
		AddUserPanelManager panel = Live<AddUserPanelManager>();
		Assert.Equal(40, panel.IconSp.sprite2D.texture.width);
		Assert.Same(panel.IconSp.sprite2D, UserStatusView.userIcon);
		Assert.Equal(icon, panel.IconSpfilePath);
		byte[] saved = File.ReadAllBytes(icon);
		// A PNG stores width and height as four big-endian bytes at offsets 16 and 20, so bytes 19
		// and 23 hold 40 and 30.
		Assert.Equal(new byte[] { 40, 30 }, new[] { saved[19], saved[23] });
	}

	[Fact]
	public void TheShownWallpaperIsSavedToExternalStorageAndScanned()
	{
		Packs();
		// Of the 20 wallpapers only index 4 is unlocked; it is saved below as number 5.
		List<bool> unlocked = new List<bool>(new bool[20]);
		unlocked[4] = true;
		SaveDataManager.SaveListValueWithKey("HUGE7#g8", unlocked);
		string folder = data + "-sdcard/1stStory";
		Directory.CreateDirectory(data + "-sdcard");
		// A plain file where the save folder should go makes creating the folder fail, and with it
		// the save.
		File.WriteAllText(folder, "");
		Start("WallPaperScene");
		Do("tap WallPaperSceneManager.ShowSavePanel 5", "tap WallPaperSceneManager.SaveImageDisplayed");
		Assert.EndsWith("alert: この壁紙を保存しますか？ [確認] [閉じる]", Show());
		Do("tap AlertViewControler.OnTrueTap");
		Assert.EndsWith("alert: 画像を保存に失敗しました [OK]", Show());

		File.Delete(folder);
		// Closing the confirmation instead of accepting it must create nothing.
		Do("tap AlertViewControler.OnTrueTap", "tap WallPaperSceneManager.SaveImageDisplayed", "tap AlertViewControler.OnCloseTap");
		Assert.False(Directory.Exists(folder));
		Do("tap WallPaperSceneManager.SaveImageDisplayed");
		// The saved file is handed on for scanning, as the printed line shows.
		Assert.Contains("[scan] " + folder + "/wp_5.png", Printed("tap AlertViewControler.OnTrueTap"));
		Assert.EndsWith("alert: 画像を保存しました [OK]", Show());
		// A PNG file starts with one byte and then the letters PNG.
		Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(folder + "/wp_5.png"), 1, 3));
	}

	[Fact]
	public void TheGameFeatWallOpensEmptyWithoutAdsAndClosesBack()
	{
		Shop();
		Do("tap ShopSceneManager.ToGameFeat");
		ShopSceneManager shop = Live<ShopSceneManager>();
		Assert.True(shop.GameFeatPanel.activeSelf);
		Assert.False(shop.MainPanel.activeSelf);
		Assert.Contains("TitleLanel: タケのおすすめアプリ", Show());
		// Without ads, the wall's scroll view has no children.
		Assert.Equal(0, shop.GFScrollView.transform.childCount);

		Do("tap ShopSceneManager.BtnBack");
		Assert.False(shop.GameFeatPanel.activeSelf);
		Assert.True(shop.MainPanel.activeSelf);
		Assert.Contains("TitleLanel: ショップ", Show());
	}

	/// <summary>A signed-up player who has played a mission, in the shop of a newly started app (billing not yet
	/// set up: GameBillingManager's flag is static).</summary>
	void Shop()
	{
		SignUp();
		SaveDataManager.SaveIntValueWithKey("GEYEwa8G1e", 1);
		Do("tap MainSceneManager.ToShopScene", "wait 1");
		Assert.Equal("ShopScene", Application.loadedLevelName);
	}
}

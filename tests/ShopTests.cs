/*
 * Enters the shop from the main menu and checks its greeting character, goods list and buttons.
 * Enter signs up, closes the information view, saves the mission count and loads ShopScene, by
 * default waiting long enough for the greeting to settle. names maps each ShopCharacter tag to the
 * name the shop shows, and the assertions build their expected labels from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	/// <summary>
	/// Keys are the tags ShopSceneManager.ShopCharacter takes; a tag missing here makes names[tag]
	/// throw a KeyNotFoundException.
	/// </summary>
	static readonly Dictionary<string, string> names = new Dictionary<string, string>
	{
		{ "sakichi", "サキチ" }, { "pina", "ピナ" }, { "kyou", "キョウ" }, { "take", "タケ" }, { "pres", "社長" }, { "naru", "ナル" },
	};

	[Fact]
	public void TheShopGreetsWithTheDownloadedCharacterElseTheBundledOne()
	{
		// The greeting starts half a second after the shop's start, with the short voice.
		ShopSceneManager shop = Enter(0.95f);
		string tag = ShopSceneManager.ShopCharacter;
		Assert.Equal("shop_" + tag, shop.audio.clip.name);
		Assert.True(shop.audio.isPlaying);
		Do("wait 1");
		Assert.Equal(names[tag], shop.CharaNameLabel.text);
		// （配信） marks a downloaded line, and the sprite is then not the bundled shop_<tag> one.
		Assert.Matches("^" + names[tag] + " ショップ\\d（配信）$", shop.CharaWordLabel.text);
		Assert.NotEqual("shop_" + tag, shop.CharaSprite.sprite2D.name);

		// Removing the fukuya folder and the talkplist key leaves only bundled data: a plain line,
		// the shop_<tag> sprite and no voice clip.
		Directory.Delete(Path.Combine(data, "fukuya"), true);
		PlayerPrefs.DeleteKey("talkplist");
		Do("tap ShopSceneManager.TapBtnHome", "wait 1", "tap MainSceneManager.ToShopScene", "wait 1.5");
		shop = Live<ShopSceneManager>();
		// The tag is read again because entering again may pick another character.
		tag = ShopSceneManager.ShopCharacter;
		Assert.Matches("^" + names[tag] + " ショップ\\d$", shop.CharaWordLabel.text);
		Assert.Equal("shop_" + tag, shop.CharaSprite.sprite2D.name);
		Assert.Null(shop.audio.clip);
	}

	[Fact]
	public void TheGoodsListTheServersItemsAndOpenTheirPage()
	{
		ShopSceneManager shop = Enter();
		Do("tap ShopSceneManager.ToGoods", "wait 1");
		Assert.Equal("グッズ", shop.TitleLanel.text);
		List<ShopItem> items = new List<ShopItem>();
		// Gathers every ShopItem on the engine's objects, in engine order.
		foreach (GameObject go in Engine.Objects()) items.AddRange(go.GetComponents<ShopItem>());
		// The game's own title is left out of the list.
		Assert.Equal(new[] { "グッズ1", "グッズ2", "グッズ3" }, items.ConvertAll(i => i.ItemName.text));
		// The third item sits at x 210.
		Assert.Equal(210f, items[2].transform.localPosition.x);
		Assert.All(items, i => Assert.NotNull(i.image.sprite2D));

		// Opening item 2 hides the goods panel and fills the detail panel with that item's
		// description and price.
		Do("tap ShopItem[2].ShowGoodsDetail");
		Assert.False(shop.GoodsPanel.activeSelf);
		Assert.DoesNotContain("ItemName: グッズ1", Show());
		Assert.Equal("グッズ2の説明", shop.GoodsDetailPanel.description.text);
		Assert.Equal("2000円", shop.GoodsDetailPanel.price.text);
		Do("tap ShopGoodsDetail.ToBuy");
		Assert.Equal("商品購入ページヘ移動しますか？\nブラウザが起動します", Live<AlertViewControler>().BodyLabel.text);
		// Printed returns what the tap prints, and the page address ends with the item's number,
		// 2.
		Assert.Contains("[OpenURL] http://zenrelin.example/goods/2", Printed("tap AlertViewControler.OnTrueTap"));

		Do("tap ShopGoodsDetail.Close");
		Assert.False(shop.GoodsDetailPanel.gameObject.activeSelf);
		Assert.True(shop.GoodsPanel.activeSelf);
		Assert.Contains("ItemName: グッズ1", Show());
		// Back from the goods list shows the main panel, and the items leave the dump.
		Do("tap ShopSceneManager.BtnBack");
		Assert.True(shop.MainPanel.activeSelf);
		Assert.DoesNotContain("ItemName: グッズ1", Show());
	}

	[Fact]
	public void TheShopsButtonsLeaveAsTheCodeSays()
	{
		ShopSceneManager shop = Enter();
		Do("tap ShopSceneManager.ToGoods", "wait 1", "tap ShopSceneManager.BtnBack");
		Assert.True(shop.MainPanel.activeSelf);
		Assert.False(shop.GoodsPanel.activeSelf);
		Assert.Equal("ショップ", shop.TitleLanel.text);

		// BtnBack on the main panel leaves for MainScene.
		Do("tap ShopSceneManager.BtnBack", "wait 1");
		Assert.Equal("MainScene", Application.loadedLevelName);
		Do("tap MainSceneManager.ToShopScene", "wait 1", "tap ShopSceneManager.TapBtnHome", "wait 1");
		Assert.Equal("MainScene", Application.loadedLevelName);
		Do("tap MainSceneManager.ToShopScene", "wait 1", "tap ShopSceneManager.ToGalleryScene", "wait 1");
		Assert.Equal("GalleryScene", Application.loadedLevelName);
	}

	[Fact]
	public void PhoneScenesBackEntersTheShopBeforeAnyVisit()
	{
		SignUp();
		// A null ShopCharacter is the state before any shop visit; the phone's back button still
		// has to load the shop, pick a character and raise no exception.
		ShopSceneManager.ShopCharacter = null;
		Do("tap InformationView.Close", "wait 1", "tap MainSceneManager.ApperSubMenu", "tap MainSceneManager.ToPhoneScene", "wait 1",
			"tap PhoneManager.BackBtn", "wait 2");
		Assert.Equal("ShopScene", Application.loadedLevelName);
		ShopSceneManager shop = Live<ShopSceneManager>();
		Assert.Equal(names[ShopSceneManager.ShopCharacter], shop.CharaNameLabel.text);
		Assert.Matches(" おしゃべり\\d（配信）$", shop.CharaWordLabel.text);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>A player who has played a mission goes from the main menu into the shop.</summary>
	ShopSceneManager Enter(float wait = 1.5f)
	{
		SignUp();
		Do("tap InformationView.Close", "wait 1");
		// Saved after the information view closes and before the shop is entered.
		SaveDataManager.SaveIntValueWithKey("GEYEwa8G1e", 1);
		Do("tap MainSceneManager.ToShopScene", "wait " + wait);
		Assert.Equal("ShopScene", Application.loadedLevelName);
		return Live<ShopSceneManager>();
	}
}

/*
 * Checks the title's download of the character talk (its plist in PlayerPrefs, its images and
 * sounds under data/fukuya) and that a launch after a lost network fetches it. Also checks the
 * main scene's first-arrival download of seven packs, with its progress, a retry after a write
 * error, and the closing alert.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

public class DownloadTests : GameTest
{
	[Fact]
	public void TheTitleStoresTheCharacterTalkWhereTheShopReadsIt()
	{
		SignUp();

		Assert.Contains("<plist", SaveDataManager.LoadStringValueWithKey("talkplist"));
		foreach (string tag in new[] { "sakichi", "pina", "kyou", "take", "pres", "naru" })
		{
			Assert.True(File.Exists(Path.Combine(data, "fukuya", "shop_" + tag + ".png")), tag);
			Assert.True(File.Exists(Path.Combine(data, "fukuya", "shop_" + tag + ".mp3")), tag);
		}
	}

	[Fact]
	public void ACharacterTalkDownloadLostToTheNetworkIsFetchedAtTheNextLaunch()
	{
		Packs();
		Start("TitleScene");
		Do("tap TitleSceneManager.LabelTouch", "wait 1", "input TitleSceneManager.NameLabel テスト",
			"tap TitleSceneManager.OnUserDataInput", "tap AlertViewControler.OnTrueTap");
		// The version check has been asked; the network goes before the zip is.
		Assert.True(PlayerPrefs.HasKey("talkplist"));
		// The network goes before the talk zip is fetched.
		Environment.SetEnvironmentVariable("GAME_NETWORK", "none");
		Do("wait 3");
		Assert.Equal("MainScene", Application.loadedLevelName);
		// Cut off, the talk files are missing, but the scene still moves on.
		Assert.False(File.Exists(Path.Combine(data, "fukuya", "shop_take.png")));

		Environment.SetEnvironmentVariable("GAME_NETWORK", null);
		Start("TitleScene");
		Do("tap TitleSceneManager.LabelTouch", "wait 3");
		Assert.Equal("MainScene", Application.loadedLevelName);
		// The next launch fetches the talk files.
		Assert.True(File.Exists(Path.Combine(data, "fukuya", "shop_take.png")));
	}

	[Fact]
	public void TheFirstArrivalDownloadsThePacksWithProgressAndSaysWhenDone()
	{
		SignUpWithoutPacks();
		Do("wait 1.5");
		Assert.Contains("ダウンロードが必要なファイルがあります", Show());

		// The first pack can't be written: the download says so and tries it again at the tap.
		string blocked = Path.Combine(data, "cv_ep.android.unity3d");
		// A folder at the pack's file path makes writing the first pack fail.
		Directory.CreateDirectory(blocked);
		Do("tap AlertViewControler.OnTrueTap");
		Assert.True(Live<MainSceneManager>().glossaryLayer.gameObject.activeSelf);
		// Polls in half-second waits of game time for up to 20 seconds of real time.
		Stopwatch clock = Stopwatch.StartNew();
		while (!Show().Contains("ダウンロードできませんでした") && clock.Elapsed < TimeSpan.FromSeconds(20)) Do("wait 0.5");
		Assert.Contains("alert: エラー\\n\\nダウンロードできませんでした [再試行]", Show());
		// Progress stopped at the first of seven packs.
		Assert.Contains("1/7", Show());
		Directory.Delete(blocked);
		Do("tap AlertViewControler.OnTrueTap");
		clock = Stopwatch.StartNew();
		while (!Show().Contains("ダウンロード完了") && clock.Elapsed < TimeSpan.FromSeconds(120)) Do("wait 0.5");

		Assert.Contains("7/7", Show());
		Assert.Equal(61217316, new FileInfo(Path.Combine(data, "bk.android.unity3d")).Length);
		Do("tap AlertViewControler.OnTrueTap");
		// Closing the final alert hides the download layer.
		Assert.False(Live<MainSceneManager>().glossaryLayer.gameObject.activeSelf);
	}

	[Fact]
	public void NothingIsDownloadedWhenThePacksAreThere()
	{
		SignUp();
		Do("wait 1.5");

		Assert.DoesNotContain("ダウンロード", Show());
		Assert.False(Live<MainSceneManager>().glossaryLayer.gameObject.activeSelf);
	}

	/// <summary>
	/// Signs up at the title without calling Packs first.
	/// </summary>
	void SignUpWithoutPacks()
	{
		Start("TitleScene");
		Do("tap TitleSceneManager.LabelTouch", "wait 1", "input TitleSceneManager.NameLabel テスト",
			"tap TitleSceneManager.OnUserDataInput", "tap AlertViewControler.OnTrueTap", "wait 3");
	}
}

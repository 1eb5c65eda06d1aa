/*
 * Plays the story list and the story player through taps and waits, and checks tiles, alerts,
 * audio and the saved flag lists. Heard marks episodes in the B9gG7he7gg list, and PlayEpisode
 * loads StoryPlayScene directly for an episode. Episode swaps in a hand-built plist for one run
 * and then restores the shipped file. Recording writes a silent WAV for the player's own line, and
 * Tile finds an episode's PanelEpImg by its place among the engine's objects. The episode clips
 * here last 2 s each, so timing checks fall between boundaries at 2, 4 and 6 s.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class StoryTests : GameTest
{
	[Fact]
	public void TheListOpensEpisodeOneWithItsEffectAndTellsTheLockedOnesConditions()
	{
		SignUp();
		Do("tap MainSceneManager.ToStoryScene", "wait 3");

		Assert.Equal("StorySelectScene", Application.loadedLevelName);
		// Tile 20's label shows that the tiles run to episode 20, and signing up leaves 1 saved
		// under fDr6EH4y8v.
		Assert.Equal("第20話\n\n『タイトル20』", Tile(20).epLabel.text);
		Assert.Equal(1, SaveDataManager.LoadIntValueWithKey("fDr6EH4y8v"));
		Assert.True(Tile(1).animator.GetBool("Unlock"));
		Assert.False(Tile(2).animator.GetBool("Unlock"));
		Assert.True(Tile(2).GrayPanel.activeSelf);
		Assert.False(Live<StorySelectSceneManager>().ShadePanel.activeSelf);
		// 第1話の灰色パネルはUnlockの再生が終わるまで残る
		Assert.Contains("alert: ストーリー第1話『タイトル1』\\n\\n解放条件\\nランクを1にする [確認]", Do("tap PanelEpImg[1].TapGrayPanel", "show"));
		// The conditions combine a rank and the previous episode being heard; episode 3 lists
		// both.
		Assert.Contains("alert: ストーリー第2話『タイトル2』\\n\\n解放条件\\n第1話『タイトル1』を聴く [確認]",
			Do("tap AlertViewControler.OnTrueTap", "tap PanelEpImg[2].TapGrayPanel", "show"));
		Assert.Contains("alert: ストーリー第3話『タイトル3』\\n\\n解放条件\\nランクを2にする\\n第2話『タイトル2』を聴く [確認]",
			Do("tap AlertViewControler.OnTrueTap", "tap PanelEpImg[3].TapGrayPanel", "show"));

		// Tapping the effect panel clears tile 1's gray panel.
		Do("tap AlertViewControler.OnTrueTap", "tap PanelEpImg[1].UnlockedStoryEffectGrayPanel");
		Assert.False(Tile(1).GrayPanel.activeSelf);
	}

	[Fact]
	public void AnEpisodeOpensOnlyWithTheRankAndThePreviousOneHeard()
	{
		SignUp();
		// With episode 1 heard at rank 1, episode 2 opens and the count becomes 2.
		Heard(0);
		Do("tap MainSceneManager.ToStoryScene", "wait 3");
		Assert.Equal(2, SaveDataManager.LoadIntValueWithKey("fDr6EH4y8v"));
		Assert.True(Tile(2).animator.GetBool("Unlock"));

		// Episode 2 is heard, but at rank 1 episode 3 stays locked and the count stays 2.
		Heard(1);
		Do("scene StorySelectScene", "wait 3");
		Assert.Equal(2, SaveDataManager.LoadIntValueWithKey("fDr6EH4y8v"));
		Assert.True(Tile(3).GrayPanel.activeSelf);
		Assert.False(Tile(3).animator.GetBool("Unlock"));

		// 50 experience gives rank 2, which opens episode 3 (count 3) but not episode 4.
		SaveDataManager.SaveIntValueWithKey("userExp", 50);
		Do("scene StorySelectScene", "wait 3");
		Assert.Equal("ランク 2", Live<UserStatusView>().rankLabel.text);
		Assert.Equal(3, SaveDataManager.LoadIntValueWithKey("fDr6EH4y8v"));
		Assert.True(Tile(3).animator.GetBool("Unlock"));
		Assert.False(Tile(4).animator.GetBool("Unlock"));
	}

	[Fact]
	public void AnEpisodePlaysItsClipsAndBgmToTheEndAndIsMarkedHeard()
	{
		SignUp();
		Heard(0);
		Do("tap MainSceneManager.ToStoryScene", "wait 3", "tap PanelEpImg[2].ShowStoryDetail", "tap PanelEpImg[2].ToStoryScene");
		Assert.Contains("alert: 一度再生すると購入しない限り再度再生するこ\\nとはできません\\nこの話を再生しますか？ [はい] [いいえ]", Show());

		Do("tap AlertViewControler.OnTrueTap", "wait 2");
		StoryPlaySceneManager play = Live<StoryPlaySceneManager>();
		Assert.Equal("タップで開始", play.LoadingLabel.text);
		Assert.Equal("第2話", play.PauseEpNum.text);
		// 初めてのストーリーでは説明パネルが一度だけ出る
		Do("tap StoryPlaySceneManager.StartStory");
		Assert.True(play.StoryFirtstplayPanelObj.activeSelf);
		Assert.False(play.audio.isPlaying);

		// One second after the start ep2_01 plays with bgm_2; at 2.5 s ep2_02 plays and the time
		// label reads 00:02.
		Do("tap StoryPlaySceneManager.StartStory", "wait 1");
		Assert.Equal("ep2_01", play.audio.clip.name);
		Assert.Equal("bgm_2", play.BgmSource.audio.clip.name);
		Assert.True(play.BgmSource.audio.isPlaying);
		Do("wait 1.5");
		Assert.Equal("ep2_02", play.audio.clip.name);
		Assert.Equal("00:02", play.currentTimeLabel.text);
		// At 5.7 s the last clip plays, and the episode is not yet marked heard.
		Do("wait 3.2");
		// 最後の行のフェードアウト行でBGMが消え、声はまだ続く
		Assert.Equal("ep2_03", play.audio.clip.name);
		Assert.Equal(0f, play.BgmSource.audio.volume);
		Assert.False(Flags("B9gG7he7gg")[1]);

		// At 6.7 s the episode has ended: index 1 of the heard list is set, as are index 1 of
		// HUGE7#g8 and index 19 of JFJFJu73, and ContentsUnlockedScene lists what opened.
		Do("wait 1");
		Assert.Equal("ContentsUnlockedScene", Application.loadedLevelName);
		Assert.True(Flags("B9gG7he7gg")[1]);
		Assert.True(Flags("HUGE7#g8")[1]);
		Assert.True(Flags("JFJFJu73")[19]);
		Assert.Equal("ミッションが解放されました\n\n第2話の収録が解放されました\n\n", Live<ContentsUnlockedSceneManager>().LabelNotice.text);

		// A heard episode then refuses to play from its tile.
		Do("tap ContentsUnlockedSceneManager.TouchEnded", "wait 2", "tap PanelEpImg[2].ToStoryScene");
		Assert.Equal("StorySelectScene", Application.loadedLevelName);
		Assert.Contains("alert: このストーリーは視聴済みです", Show());
	}

	[Fact]
	public void PauseHoldsTheTimelineAndADragSeeksWhereTheThumbIsLeft()
	{
		SignUp();
		PlayEpisode(1);
		StoryPlaySceneManager play = Live<StoryPlaySceneManager>();

		// Pausing at about 1 s shows PauseMenu, stops both audio sources and holds the label at
		// 00:01.
		Do("tap StoryPlaySceneManager.TapPlayOrPause", "wait 2");
		Assert.True(play.PauseMenu.activeSelf);
		Assert.False(play.audio.isPlaying);
		Assert.False(play.BgmSource.audio.isPlaying);
		Assert.Equal("00:01", play.currentTimeLabel.text);
		Do("tap StoryPlaySceneManager.TapPlayOrPause", "wait 0.5");
		Assert.False(play.PauseMenu.activeSelf);
		Assert.True(play.audio.isPlaying);
		Assert.True(play.BgmSource.audio.isPlaying);

		// 3/4の位置で離すと6秒の3/4、最後のクリップの0.5秒目から
		Do("tap StoryPlaySceneManager.DragOver");
		Assert.False(play.audio.isPlaying);
		// The slider runs from x -275 to 275, so 137.5 is (137.5 + 275) / 550 = 3/4, and 3/4 of 6
		// s is 4.5 s: the third clip, which starts at 4 s, at 0.5 s.
		play.SliderThumb.transform.localPosition = new Vector3(137.5f, 0, 0);
		Do("wait 1");
		Assert.Equal("00:04", play.currentTimeLabel.text);
		Do("tap StoryPlaySceneManager.DragOut");
		Assert.Equal("ep1_03", play.audio.clip.name);
		Assert.InRange(play.audio.time, 0.49f, 0.55f);
		Assert.True(play.audio.isPlaying);
	}

	[Fact]
	public void LeavingEarlyMarksNothingAndTheEpisodeStaysPlayable()
	{
		SignUp();
		Heard(0);
		PlayEpisode(2);

		// Either exit asks first, then leaves without marking episode 2 heard, so it plays again
		// from its tile.
		Assert.Contains("alert: ストーリー選択画面へ戻りますか？ [はい] [いいえ]", Do("tap StoryPlaySceneManager.ReturnStorySelectScene", "show"));
		Do("tap AlertViewControler.OnTrueTap", "wait 2");
		Assert.Equal("StorySelectScene", Application.loadedLevelName);
		Assert.False(Flags("B9gG7he7gg")[1]);

		Do("tap PanelEpImg[2].ToStoryScene", "tap AlertViewControler.OnTrueTap", "wait 2", "tap StoryPlaySceneManager.StartStory");
		Assert.Contains("alert: トップへ戻りますか？ [はい] [いいえ]", Do("tap StoryPlaySceneManager.ReturnMainScene", "show"));
		Do("tap AlertViewControler.OnTrueTap", "wait 2");
		Assert.Equal("MainScene", Application.loadedLevelName);
		Assert.False(Flags("B9gG7he7gg")[1]);
	}

	[Fact]
	public void AHeardEpisodeIsBoughtForThreeJewelsAndThenPlaysAgain()
	{
		SignUp();
		// Episode 2 is heard, so its tile offers a replay for 3 jewels; 4 - 3 leaves 1, and index
		// 1 of LouH83G93w is set.
		Heard(0, 1);
		SaveDataManager.SaveIntValueWithKey("userJewel", 4);
		Do("tap MainSceneManager.ToStoryScene", "wait 3", "tap PanelEpImg[2].ToStoryScene");
		Assert.Contains("[ジュエル×3個で購入] [閉じる]", Show());

		Assert.Contains("alert: 購入しました！ [確認]", Do("tap AlertViewControler.OnTrueTap", "show"));
		Assert.Equal(1, SaveDataManager.LoadIntValueWithKey("userJewel"));
		Assert.Equal("1", Live<UserStatusView>().jewelLabel.text);
		Assert.True(Flags("LouH83G93w")[1]);

		// After the purchase the tile asks to replay and loads the player for episode 2.
		Do("tap AlertViewControler.OnTrueTap", "tap PanelEpImg[2].ToStoryScene");
		Assert.Contains("alert: 第2話『タイトル2』を再生しますか？ [はい] [いいえ]", Show());
		Do("tap AlertViewControler.OnTrueTap", "wait 2");
		Assert.Equal("StoryPlayScene", Application.loadedLevelName);
		Assert.Equal("第2話", Live<StoryPlaySceneManager>().PauseEpNum.text);
	}

	[Fact]
	public void ALockedEpisodeOpensEarlyForFiveJewels()
	{
		SignUp();
		Heard(0, 1);
		// A count of 2 keeps episode 3 locked even though episode 2 is heard.
		SaveDataManager.SaveIntValueWithKey("fDr6EH4y8v", 2);
		SaveDataManager.SaveIntValueWithKey("userJewel", 6);
		Do("tap MainSceneManager.ToStoryScene", "wait 3", "tap PanelEpImg[3].TapGrayPanel");
		Assert.Contains("[ジュエル×5個で購入] [閉じる]", Show());
		Assert.Contains("ジュエル×5個で第3話『タイトル3』を購入しますか？ [はい] [いいえ]", Do("tap AlertViewControler.OnTrueTap", "show"));

		Assert.Contains("alert: 購入しました！ [確認]", Do("tap AlertViewControler.OnTrueTap", "show"));
		// 6 - 5 leaves 1 jewel.
		Assert.Equal(1, SaveDataManager.LoadIntValueWithKey("userJewel"));
		Do("tap AlertViewControler.OnTrueTap", "wait 3");
		// After the list reloads, the count is 3, index 2 is set in both lists, the three entries
		// in 7787e73yg6 are true and tile 3 plays Unlock.
		Assert.Equal(3, SaveDataManager.LoadIntValueWithKey("fDr6EH4y8v"));
		Assert.True(Flags("B9gG7he7gg")[2]);
		Assert.True(Flags("LouH83G93w")[2]);
		Dictionary<string, bool> shown = SaveDataManager.LoadDictionaryValueWithKey<string, bool>("7787e73yg6");
		Assert.True(shown["UL_ep_3"] && shown["UL_rec_3"] && shown["UL_m_sakichi"]);
		Assert.True(Tile(3).animator.GetBool("Unlock"));
		Assert.False(Live<StorySelectSceneManager>().ShadePanel.activeSelf);
	}

	[Fact]
	public void TooFewJewelsBuyNeitherAReplayNorAnEarlyEpisode()
	{
		SignUp();
		Heard(0, 1);
		SaveDataManager.SaveIntValueWithKey("fDr6EH4y8v", 2);
		// ミッションの回数はジュエルではない
		SaveDataManager.SaveIntValueWithKey("GEYEwa8G1e", 3);
		Do("tap MainSceneManager.ToStoryScene", "wait 3", "tap PanelEpImg[3].TapGrayPanel");
		// With no jewels the locked tile shows only its conditions and a 確認 button.
		Assert.Contains("を聴く [確認]", Show());

		// Two jewels are short of both 3 for the replay and 5 for the early episode; each path
		// ends in its own shortage alert, closed with OnCloseTap.
		SaveDataManager.SaveIntValueWithKey("userJewel", 2);
		Do("tap AlertViewControler.OnTrueTap", "scene StorySelectScene", "wait 3", "tap PanelEpImg[2].ToStoryScene", "tap AlertViewControler.OnTrueTap");
		Assert.Contains("alert: ジュエルが足りません\\n復屋でジュエルを購入しますか？ [はい] [いいえ]", Show());
		Do("tap AlertViewControler.OnCloseTap", "tap PanelEpImg[3].TapGrayPanel", "tap AlertViewControler.OnTrueTap", "tap AlertViewControler.OnTrueTap");
		Assert.Contains("alert: ジュエルが足りません\\nジュエル購入ページへ移動しますか？ [はい] [いいえ]", Show());
		Do("tap AlertViewControler.OnCloseTap", "wait 3");

		// Nothing was paid or opened: the jewels are still 2, neither purchase flag is set and
		// tile 3 stays gray.
		Assert.Equal(2, SaveDataManager.LoadIntValueWithKey("userJewel"));
		Assert.False(Flags("LouH83G93w")[1]);
		Assert.False(Flags("LouH83G93w")[2]);
		Assert.Equal(2, SaveDataManager.LoadIntValueWithKey("fDr6EH4y8v"));
		Assert.True(Tile(3).GrayPanel.activeSelf);
	}

	[Fact]
	public void OwnRecordingsTakeTheVcLinesAndAMissingOneIsSilent()
	{
		SignUp();
		Directory.CreateDirectory(Path.Combine(data, "user_rec"));
		Recording(Path.Combine(data, "user_rec", "vc_1-001.wav"), 1.5f);
		PlayEpisode(1);
		StoryPlaySceneManager play = Live<StoryPlaySceneManager>();

		// 2秒のクリップ3つと1.5秒の録音、録音のない行は無音の1サンプル
		Assert.Equal("-00:06", play.lastTimeLabel.text);
		// PlayEpisode already ran 1 s, so the clip checks fall at 2.5, 4 and 6.1 s of the episode.
		Do("wait 1.5");
		Assert.Equal("vc_1-001", play.audio.clip.name);
		Assert.Equal(1.5f, play.audio.clip.length);
		Do("wait 1.5");
		Assert.Equal("ep1_02", play.audio.clip.name);
		Do("wait 2.1");
		Assert.Equal("ep1_03", play.audio.clip.name);
	}

	[Fact]
	public void TheBgmFadesOverItsSecondsTheNextPlaysToTheEndAndASeekTakesTheSectionsBgm()
	{
		SignUp();
		// bgm_1 from 0 s, faded out over 2 s from 2 s; bgm_2 from 5 s with no stop after it
		Episode(1, Line("ep1_01", "<key>IsStartBGM</key><true/><key>BGMFileName</key><string>bgm_1</string>")
			+ Line("ep1_02", "<key>IsFadeoutPreviousBGM</key><true/><key>PreviousBGMStopDelay</key><integer>0</integer><key>FadeoutTimePreviousBGM</key><integer>2</integer>")
			+ Line("ep1_03", "<key>IsStartBGM</key><true/><key>BGMFileName</key><string>bgm_2</string><key>BGMStartDelay</key><string>1</string>"));
		StoryPlaySceneManager play = Live<StoryPlaySceneManager>();
		// The scene's music source loops, so a piece outlasts its 2 s placeholder.
		AudioSource bgm = play.BgmSource.audio;
		bgm.loop = true;

		// The volume is read partway through the fade (0.5) and at its end (0); after that the
		// source stops until bgm_2 starts.
		Do("wait 1.5");
		Assert.True(bgm.isPlaying);
		Assert.Equal(0.5f, bgm.volume);
		Do("wait 1");
		Assert.True(bgm.isPlaying);
		Assert.Equal(0f, bgm.volume);
		Do("wait 1");
		Assert.False(bgm.isPlaying);
		Do("wait 1");
		Assert.Equal("bgm_2", bgm.clip.name);
		Assert.True(bgm.isPlaying);

		// 1秒目へ戻すとその区間のBGM
		Do("tap StoryPlaySceneManager.DragOver");
		// x = -275 + 550/6 is 1/6 of the slider, so 1 s of 6 s, inside the first line's bgm_1
		// section.
		play.SliderThumb.transform.localPosition = new Vector3(-275f + 550f / 6, 0, 0);
		Do("tap StoryPlaySceneManager.DragOut", "wait 0.1");
		Assert.Equal("bgm_1", bgm.clip.name);
		Assert.True(bgm.isPlaying);
	}

	/// <summary>Plays the episode with these lines in place of its shipped ones, as PlayEpisode does.</summary>
	void Episode(int ep, string lines)
	{
		string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Plists", "episode_" + ep + ".txt"), shipped = File.ReadAllText(file);
		// PlistParser keeps parsed episodes in a private static cache field; the entry is removed
		// before the run so the new file is read, and after it so the next test rereads the
		// shipped file.
		IDictionary cache = (IDictionary)typeof(PlistParser).GetField("cache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		cache.Remove("episode_" + ep);
		File.WriteAllText(file, "<plist version=\"1.0\"><array>" + lines + "</array></plist>");
		// The shipped file is written back in finally, even when PlayEpisode throws.
		try { PlayEpisode(ep); }
		finally
		{
			File.WriteAllText(file, shipped);
			cache.Remove("episode_" + ep);
		}
	}

	/// <summary>
	/// Builds one dict entry for the plist array: the line's clip name, followed by its extra keys.
	/// </summary>
	static string Line(string file, string keys) { return "<dict><key>FileName</key><string>" + file + "</string>" + keys + "</dict>"; }

	/// <summary>StoryPlayScene for that episode as the tile hands it on, after the intro panel was once seen, started
	/// and played for one second.</summary>
	void PlayEpisode(int ep)
	{
		// The scene is loaded by command instead of from a tile, so the static episode index is
		// set here.
		StoryPlaySceneManager.epIndex = ep;
		SaveDataManager.SaveBoolValueWithKey("bHVyf78", true);
		Do("scene StoryPlayScene", "wait 2", "tap StoryPlaySceneManager.StartStory", "wait 1");
	}

	static List<bool> Flags(string key) { return SaveDataManager.LoadListValueWithKey<bool>(key); }

	static void Heard(params int[] indices)
	{
		// Each index must already exist in the saved list, or the assignment throws an
		// ArgumentOutOfRangeException.
		List<bool> heard = Flags("B9gG7he7gg");
		foreach (int i in indices) heard[i] = true;
		SaveDataManager.SaveListValueWithKey("B9gG7he7gg", heard);
	}

	static PanelEpImg Tile(int ep)
	{
		List<PanelEpImg> tiles = new List<PanelEpImg>();
		foreach (GameObject go in Engine.Objects())
			foreach (Component c in go.GetComponents<Component>())
				if (c is PanelEpImg) tiles.Add((PanelEpImg)c);
		// Tiles come in engine order and ep is 1-based, so Tile(1) is the first tile found.
		return tiles[ep - 1];
	}

	/// <summary>A 16-bit mono 44.1 kHz WAV of silence, as the recording scene writes one.</summary>
	static void Recording(string path, float seconds)
	{
		// seconds × 44100 samples at 2 bytes each: 1.5 s gives 66150 samples, or 132300 bytes.
		int size = (int)(seconds * 44100) * 2;
		using (BinaryWriter w = new BinaryWriter(File.Create(path)))
		{
			// RIFF size 36 + data, a 16-byte fmt chunk, format 1 (PCM) and 1 channel.
			w.Write("RIFF"u8); w.Write(36 + size); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
			// 44100 Hz, a byte rate of 88200 = 44100 × 2, block align 2 and 16 bits, then the data
			// chunk's size.
			w.Write(44100); w.Write(88200); w.Write((short)2); w.Write((short)16); w.Write("data"u8); w.Write(size);
			// Zero bytes are silence in 16-bit PCM.
			w.Write(new byte[size]);
		}
	}
}

/*
 * Drives the gallery, wallpaper, diary and unlock-notice scenes through the host's text commands,
 * then checks what the live objects show and what the save data holds. Each test first builds its
 * starting state. Wallpapers and Packs put pack files and save values in place, and SignUp plays a
 * first launch up to the main menu. Then Start or Do moves the game on, and Live and All read the
 * scene's scripts afterwards. Save values and scene-manager statics are set before the scene is
 * started or loaded, so the scene finds them already in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class GalleryTests : GameTest
{
	[Fact]
	public void EachGallerySectionLoadsOnceTheFadeEndsAndTheDiaryLeadsBack()
	{
		// No indices: the packs are on disk and all 20 wallpaper flags are false.
		Wallpapers();
		// Set true before the gallery starts, so the assertion after Start shows the gallery scene
		// turning it off.
		ShopSceneManager.IsPlayVoice = true;
		SennyuDaysManager.IsBackManinscene = false;
		Start("GalleryScene");
		Assert.False(ShopSceneManager.IsPlayVoice);
		foreach (string[] to in new[] { new[] { "Booklet", "BookletScene" }, new[] { "Wallpaper", "WallPaperScene" },
			new[] { "SennyuDays", "SennyuDaysScene" } })
		{
			// Each pass reloads the gallery, because the previous pass left the game in a
			// section's scene. Half a second after the tap the fade is still running, so the level
			// has not changed yet.
			Do("scene GalleryScene", "tap GallerySceneManager.To" + to[0], "wait 0.5");
			Assert.Equal("GalleryScene", Application.loadedLevelName);
			// 0.5 s plus 0.2 s: by 0.7 s the fade has ended and the section's scene is loaded.
			Do("wait 0.2");
			Assert.Equal(to[1], Application.loadedLevelName);
		}
		// The loop ends in the diary scene; its back button returns to the gallery, not to the
		// main menu.
		Do("wait 1", "tap SennyuDaysManager.BackBtn", "wait 1");
		Assert.Equal("GalleryScene", Application.loadedLevelName);
	}

	[Fact]
	public void WallpapersShowTheUnlockedOnesAndTheConditionsOfTheLockedOnes()
	{
		// Indices 0 and 2 are wallpapers 1 and 3, so the second cell, index 1, stays locked and
		// shows the locked sprite.
		Wallpapers(0, 2);
		Start("WallPaperScene");
		List<WallPaper> cells = All<WallPaper>();
		Assert.Equal(20, cells.Count);
		// Numbers are zero-padded to three digits and counted from 1, so index 19 reads No.020.
		Assert.Equal("No.020", cells[19].wallNumber.text);
		Assert.Equal(new[] { "s_wp_1-568h@2x", "wp_locked-568h@2x", "s_wp_3-568h@2x" },
			cells.GetRange(0, 3).ConvertAll(c => c.sprite.sprite2D.name));

		cells[1].Tap();
		// Show prints newlines inside the alert as a backslash and n, hence the escaped "\\n" in
		// the expected text.
		Assert.EndsWith("alert: 壁紙2\\n\\n解放条件\\n第2話を聴く [OK]", Show());
		WallPaperSceneManager m = Live<WallPaperSceneManager>();
		Assert.False(m.SavePanel.activeSelf);
		// OK closes the alert, and the sort then hides every locked cell, leaving the two unlocked
		// ones active.
		Do("tap AlertViewControler.OnTrueTap", "tap WallPaperSceneManager.TapSortExist");
		Assert.Equal(2, cells.FindAll(c => c.gameObject.activeSelf).Count);
		Do("tap WallPaperSceneManager.TapSortAll");
		Assert.Equal(20, cells.FindAll(c => c.gameObject.activeSelf).Count);

		cells[2].Tap();
		// An unlocked cell opens the save panel with the full-size image, whose name lacks the
		// thumbnail's "s_" prefix.
		Assert.True(m.SavePanel.activeSelf);
		Assert.Equal(2, m.SavePanel.GetComponent<UIPanel>().depth);
		Assert.Equal("wp_3-568h@2x", m.SavePanelImage.sprite2D.name);
		Do("tap WallPaperSceneManager.HideSavePabel");
		Assert.False(m.SavePanel.activeSelf);
		// The panel's depth goes from 2 while shown to -2 once hidden.
		Assert.Equal(-2, m.SavePanel.GetComponent<UIPanel>().depth);
	}

	[Fact]
	public void TheDiaryListsTheServersVolumesAndItsBadgeGoesOnceTheNewestIsRead()
	{
		// SignUp ends in the main scene with the notice board open, so the next step closes it
		// first.
		SignUp();
		Do("tap InformationView.Close", "wait 1");
		Assert.True(Live<MainSceneManager>().daysBadge.activeSelf);
		Do("tap MainSceneManager.ToSennyuDaysScene", "wait 1");
		List<DaysNumber> rows = All<DaysNumber>();
		// The server's three volumes are listed newest first, and only the newest carries the new
		// icon.
		Assert.Equal(new[] { "vol.003", "vol.002", "vol.001" }, rows.ConvertAll(r => r.daysNumber.text));
		Assert.Equal("でいず1", rows[2].daysTitle.text);
		Assert.NotNull(rows[2].sprite.sprite2D);
		Assert.Equal(new[] { true, false, false }, rows.ConvertAll(r => r.NewIcon.activeSelf));
		Do("tap SennyuDaysManager.BackBtn", "wait 1");
		// Only looking at the list leaves the badge on the main menu in place.
		Assert.True(Live<MainSceneManager>().daysBadge.activeSelf);

		Do("tap MainSceneManager.ToSennyuDaysScene", "wait 1");
		// All returns scripts in creation order, and that order matches the list, so index 0 is
		// vol.003.
		All<DaysNumber>()[0].Tap();
		Do("wait 1");
		SennyuDaysManager m = Live<SennyuDaysManager>();
		Assert.Equal("Vol.003でいず3", m.daysDetailIndex.text + m.daysDetailTitle.text);
		Assert.NotNull(m.daysDetailSprite.sprite2D);
		// Opening vol.003 stores "days3" under this key, which is what clears the badge later.
		Assert.Equal("days3", SaveDataManager.LoadStringValueWithKey("mmmoiG8d88"));
		// Next on the last volume prints a toast and stays put; Printed captures that console
		// text.
		Assert.Contains("[toast] 最後のページです", Printed("tap SennyuDaysManager.TapNextBtn"));
		Do("tap SennyuDaysManager.TapPrevBtn", "tap SennyuDaysManager.TapPrevBtn", "wait 1");
		Assert.Equal("Vol.001でいず1", m.daysDetailIndex.text + m.daysDetailTitle.text);
		Assert.Contains("[toast] 最初のページです", Printed("tap SennyuDaysManager.TapPrevBtn"));

		// From a volume, the first back tap returns to the list inside the same scene; the second
		// leaves for the main menu.
		Do("tap SennyuDaysManager.BackBtn");
		Assert.True(m.ScrollView.activeSelf);
		Assert.False(m.days.activeSelf);
		Do("tap SennyuDaysManager.BackBtn", "wait 1");
		Assert.Equal("MainScene", Application.loadedLevelName);
		Assert.False(Live<MainSceneManager>().daysBadge.activeSelf);
	}

	[Fact]
	public void UnlockedContentShowsEachNewNoticeOnceThenMovesOn()
	{
		SignUp();
		// UL_ep_2 is stored as already shown, so of the four keys only UL_mission and UL_rec_2
		// become notices, and the empty key adds nothing.
		SaveDataManager.SaveDictionaryValueWithKey("7787e73yg6", new Dictionary<string, bool> { { "UL_ep_2", true } });
		List<string> keys = new List<string> { "UL_mission", "UL_rec_2", "UL_ep_2", "" };
		Assert.True(ContentsUnlockedSceneManager.CheckNotification("StorySelectScene", keys));

		Do("scene ContentsUnlockedScene", "wait 1");
		// Each shown notice is followed by a blank line, giving two entries and four newlines.
		Assert.Equal("ミッションが解放されました\n\n第2話の収録が解放されました\n\n", Live<ContentsUnlockedSceneManager>().LabelNotice.text);
		// Loading the unlock scene marks those keys as shown, so the same list no longer asks for
		// a notice.
		Assert.False(ContentsUnlockedSceneManager.CheckNotification("StorySelectScene", keys));
		// The touch starts a fade: 0.1 s later the scene is unchanged, and after one more second
		// the scene passed to CheckNotification is loaded.
		Do("tap ContentsUnlockedSceneManager.TouchEnded", "wait 0.1");
		Assert.Equal("ContentsUnlockedScene", Application.loadedLevelName);
		Do("wait 1");
		Assert.Equal("StorySelectScene", Application.loadedLevelName);

		ContentsUnlockedSceneManager.CheckNotification("MainScene", new List<string> { "UL_contents" });
		// Set to the sub menu first, so the check after returning shows the unlock scene switching
		// it back to the main menu.
		MainSceneManager.AppearMenuButtonType = MainSceneManager.APPEAR_SUB_MENU;
		Do("scene ContentsUnlockedScene", "wait 1", "tap ContentsUnlockedSceneManager.TouchEnded", "wait 1");
		Assert.Equal("MainScene", Application.loadedLevelName);
		Assert.Equal(MainSceneManager.APPEAR_MAIN_MENU, MainSceneManager.AppearMenuButtonType);
	}

	/// <summary>The packs on the device and the wallpapers that stories have unlocked (by index).</summary>
	void Wallpapers(params int[] unlocked)
	{
		Packs();
		// Twenty entries, one for each cell of the wallpaper scene; an index of 20 or more throws
		// ArgumentOutOfRangeException.
		List<bool> flags = new List<bool>(new bool[20]);
		foreach (int i in unlocked) flags[i] = true;
		SaveDataManager.SaveListValueWithKey("HUGE7#g8", flags);
	}

	/// <summary>The live scripts of that class, in the order they were made.</summary>
	static List<T> All<T>() where T : Component
	{
		// Checks every component of every object the engine holds; subclasses of T match too.
		List<T> found = new List<T>();
		foreach (GameObject go in Engine.Objects())
			foreach (Component c in go.GetComponents<Component>())
				if (c is T) found.Add((T)c);
		return found;
	}
}

/*
 * Plays the intro, title, notice board and main menu through host commands, then checks the
 * widgets, alerts, save values and printed output they produce. Most tests start with SignUp,
 * which leaves the game in the main scene with the notice board open, so they close the board
 * before touching the menu. Timed effects are checked at chosen wait points: blinks after 0.05 s,
 * fades and loads after longer waits. Printed collects the console lines for URL opens and toasts,
 * and the Cell helper finds notice cells by their title text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class MainTests : GameTest
{
	[Fact]
	public void ATouchSkipsTheIntroOnlyUntilSkipCancel()
	{
		Start(Scenes.First);
		Animator animator = Live<IntoroAnimation>().animator;

		// A touch on the intro sets its Skip trigger.
		Do("mouse IntoroAnimation");
		Assert.True(animator.GetBool("Skip"));

		// The trigger is cleared by hand, so the next check sees only what the second touch does
		// once SkipCancel has run.
		animator.ResetTrigger("Skip");
		Do("tap IntoroAnimation.SkipCancel", "mouse IntoroAnimation");
		Assert.False(animator.GetBool("Skip"));
	}

	[Fact]
	public void TheTitleStartLabelBlinksThenTheTapLeadsOn()
	{
		Start("TitleScene");
		TitleSceneManager title = Live<TitleSceneManager>();

		// The tap hides the start label at once; 0.05 s later it is back, and the sign-up panel
		// only appears after a further 0.5 s.
		Do("tap TitleSceneManager.LabelTouch");
		Assert.False(title.StartLabel.activeSelf);
		Do("wait 0.05");
		Assert.True(title.StartLabel.activeSelf);
		Assert.False(title.AddUserPanel.activeSelf);

		Do("wait 0.5");
		Assert.True(title.AddUserPanel.activeSelf);
		// A real 40×30 PNG in the data folder gives the host's pick command a file to return to
		// the icon picker, which stores it as user_icon.png in the same folder.
		File.WriteAllBytes(Path.Combine(data, "picked.png"), new Texture2D(40, 30).EncodeToPNG());
		Do("tap AddUserPanelManager.IconChange", "pick " + data + "/picked.png", "wait 1");
		Assert.True(File.Exists(Path.Combine(data, "user_icon.png")));
	}

	[Fact]
	public void TheNoticeBoardShowsTheServersNoticesAndLeadsToTheMenu()
	{
		SignUp();
		// Four tagged cells: the banner, whose title is empty, and the notices お知らせ1 to お知らせ3.
		Assert.Equal(4, GameObject.FindGameObjectsWithTag("InfoCellItem").Length);
		Assert.NotNull(Cell("").Banner.sprite2D);
		Assert.False(Cell("").NewIcon.activeSelf);
		Assert.True(Cell("お知らせ1").NewIcon.activeSelf);

		// The host counts cells from 1 with the banner first, so index 2 is お知らせ1; opening it
		// clears its new mark at once.
		Do("tap infoCellItem[2].TapInfo", "wait 0.1");
		InformationView board = Live<InformationView>();
		Assert.Equal("お知らせ1の本文", board.DetailText.text);
		Assert.True(board.BtnLink.activeSelf);
		Assert.NotNull(board.DetailImg.sprite2D);
		Assert.False(Cell("お知らせ1").NewIcon.activeSelf);
		Do("tap InformationView.TapDetailViewbtn");
		Assert.Equal("ブラウザを起動します。よろしいですか？", Live<AlertViewControler>().BodyLabel.text);
		// Confirming the browser alert prints the notice's link as an OpenURL line.
		Assert.Contains("[OpenURL] http://medeve.example/info/1", Printed("tap AlertViewControler.OnTrueTap"));

		// A link without a confirmation opens nothing.
		Do("tap InformationView.CloseDetailView", "tap infoCellItem[3].TapInfo", "tap InformationView.TapDetailViewbtn");
		Assert.True(board.BtnLink.activeSelf);
		Assert.Null(Live<AlertViewControler>());

		Do("tap InformationView.Close", "wait 1");
		MainSceneManager main = Live<MainSceneManager>();
		// Closing the board hides it and starts the main menu's entry animation.
		Assert.False(board.gameObject.activeSelf);
		Assert.True(main.MainMenuAnimator.GetBool("START_MAIN_MENU"));
		Assert.True(main.IcoMenu.activeSelf);

		// On the next visit only the notice never opened is still marked new.
		Do("scene MainScene", "wait 0.1", "tap MainSceneManager.ShowInformationView", "wait 0.1");
		Assert.False(Cell("お知らせ1").NewIcon.activeSelf);
		Assert.False(Cell("お知らせ2").NewIcon.activeSelf);
		Assert.True(Cell("お知らせ3").NewIcon.activeSelf);

		// A notice without an image shows none, not the one opened before.
		Do("tap infoCellItem[3].TapInfo", "wait 0.1", "tap InformationView.CloseDetailView", "tap infoCellItem[4].TapInfo", "wait 0.1");
		// The scene reload made a new board, so the reference is fetched again.
		board = Live<InformationView>();
		Assert.Equal("お知らせ3の本文", board.DetailText.text);
		Assert.Null(board.DetailImg.sprite2D);
	}

	[Fact]
	public void TheFreePhoneCallIsOfferedOnceAfterTheFirstMission()
	{
		SignUp();
		Do("tap InformationView.Close", "wait 3");
		Assert.Null(Live<AlertViewControler>());

		// With this value at 1 and a main-menu appearance, the next main-menu visit offers the
		// free call; before that, no alert appears.
		SaveDataManager.SaveIntValueWithKey("GEYEwa8G1e", 1);
		MainSceneManager.AppearMenuButtonType = MainSceneManager.APPEAR_MAIN_MENU;
		Do("scene MainScene", "wait 3");
		Assert.StartsWith("キャラクターと通話ができる『キャラ着電』", Live<AlertViewControler>().BodyLabel.text);
		Do("tap AlertViewControler.OnTrueTap", "wait 1");
		Assert.Equal("PhoneScene", Application.loadedLevelName);

		// A second visit shows no offer, because it is made only once.
		Do("scene MainScene", "wait 3");
		Assert.Null(Live<AlertViewControler>());
	}

	[Fact]
	public void TheProfileRenamesThePlayerAndShowsTheUserID()
	{
		SignUp();
		Do("tap InformationView.Close", "wait 1", "tap MainSceneManager.ShowProfileView");
		MainSceneManager main = Live<MainSceneManager>();
		Assert.True(main.ProfileViewPanel.activeSelf);
		// Show lists the profile's name field holding the registered name.
		Assert.Contains("NameLabel: テスト", Show());

		// Closing the confirmation keeps the old name; only confirming it renames the player and
		// stores the name in PlayerPrefs.
		Do("input AddUserPanelManager.NameLabel 新しい名前", "tap AddUserPanelManager.OnUserDataInput", "tap AlertViewControler.OnCloseTap");
		Assert.Equal("テスト", main.usv.nameLabel.text);
		Do("tap AddUserPanelManager.OnUserDataInput", "tap AlertViewControler.OnTrueTap");
		Assert.Equal("新しい名前", main.usv.nameLabel.text);
		Assert.Equal("新しい名前", PlayerPrefs.GetString("ARMSaveKeyMailFromUserNickName"));

		Do("tap AddUserPanelManager.ShowUUID");
		// The ID alert puts the user's ID on the line after its heading.
		Assert.Equal("あなたのユーザーID\n" + ARMUserManager.user.ID, Live<AlertViewControler>().BodyLabel.text);
		Do("tap AlertViewControler.OnCloseTap", "tap MainSceneManager.HideProfileView");
		Assert.False(main.ProfileViewPanel.activeSelf);
	}

	[Fact]
	public void ARefusedSerialCodeGrantsNoJewelAndAnEmptyOneIsNotSent()
	{
		SignUp();
		Do("tap InformationView.Close", "wait 1", "tap InputSerialCodeView.Show");
		Assert.Equal(20, Live<InputSerialCodeView>().ThisPanel.depth);

		// An empty code sends nothing, so no alert follows.
		Do("tap InputSerialCodeView.SendSerial", "wait 1");
		Assert.Null(Live<AlertViewControler>());

		Do("input InputSerialCodeView.InputLabel ABCD-1234", "tap InputSerialCodeView.SendSerial", "wait 1");
		// The server refuses the code: an error alert, no jewel in the view or the save, and no
		// code recorded.
		Assert.Equal("エラー\n\nコードが間違っています", Live<AlertViewControler>().BodyLabel.text);
		Assert.Equal(0, Live<UserStatusView>().jewel);
		Assert.Equal(0, SaveDataManager.LoadIntValueWithKey("userJewel"));
		Assert.Empty(SaveDataManager.LoadListValueWithKey<string>("serial_code_info"));
	}

	[Fact]
	public void TheWebLinksOpenTheirSiteOnlyWhenConfirmed()
	{
		SignUp();
		Do("tap InformationView.Close", "wait 1", "tap OpenWebSite.WebSite");
		Assert.StartsWith("『潜入ゲーム』公式サイトへ移動しますか？", Live<AlertViewControler>().BodyLabel.text);
		// Printed also runs the wait, so output written after the tap is captured.
		Assert.Contains("[OpenURL] http://official-site.example/", Printed("tap AlertViewControler.OnTrueTap", "wait 1"));

		Do("tap OpenWebSite.Afureko");
		// Cancelling prints no OpenURL; confirming the same button opens the dubbing site.
		Assert.DoesNotContain("[OpenURL]", Printed("tap AlertViewControler.OnCloseTap", "wait 1"));
		Do("tap OpenWebSite.Afureko");
		Assert.Contains("[OpenURL] http://dubbing-site.example/game", Printed("tap AlertViewControler.OnTrueTap", "wait 1"));
	}

	[Fact]
	public void TheCreditsShowTheCreditTextAndGoBackToTheSubMenu()
	{
		SignUp();
		Do("tap InformationView.Close", "wait 1", "tap MainSceneManager.ApperSubMenu", "tap MainSceneManager.ToCreditScene", "wait 1");
		Assert.Equal("CreditScene", Application.loadedLevelName);
		// The expected text is read from the credit file copied next to the test assembly.
		string credit = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Credit", "credit.txt"));
		Assert.Equal(credit, Live<CreditSceneManager>().label.text);

		Do("tap BtnHome.Tap", "wait 1");
		Assert.Equal("MainScene", Application.loadedLevelName);
		// Leaving the credits returns to the main scene with the sub menu open.
		Assert.True(Live<MainSceneManager>().MainMenuAnimator.GetBool("CONTENTS_SUB_MENU"));
	}

	[Fact]
	public void AMenuButtonBlinksFadesAndLoadsItsScene()
	{
		SignUp();
		Do("tap InformationView.Close", "wait 1", "tap MainSceneManager.ToStoryScene");
		// Index 0 is the button that ToStoryScene blinks: hidden and its UIButton disabled at the
		// tap, shown again 0.05 s later.
		GameObject button = Live<MainSceneManager>().BtnMainMenu[0];
		Assert.False(button.activeSelf);
		Assert.False(button.GetComponent<UIButton>().enabled);
		Do("wait 0.05");
		Assert.True(button.activeSelf);
		Assert.Equal("MainScene", Application.loadedLevelName);

		Do("wait 0.3");
		// The load comes only after the blink and the fade, 0.35 s after the tap.
		Assert.Equal("StorySelectScene", Application.loadedLevelName);
	}

	[Fact]
	public void TheMissionAndShopMenusAreLockedUntilTheirConditionsAreMet()
	{
		SignUp();
		Do("tap InformationView.Close", "wait 1", "tap MainSceneManager.ToMissionScene");
		// Each locked menu raises an alert naming its unlock condition, and OK leaves the game in
		// the main scene.
		Assert.Equal("ミッション\n\n解放条件\nストーリー第二話を聴く", Live<AlertViewControler>().BodyLabel.text);
		Do("tap AlertViewControler.OnTrueTap", "tap MainSceneManager.ToShopScene");
		Assert.Equal("復屋\n\n解放条件\nミッションをプレイする", Live<AlertViewControler>().BodyLabel.text);
		Do("tap AlertViewControler.OnTrueTap", "wait 1");
		Assert.Equal("MainScene", Application.loadedLevelName);

		List<bool> heard = SaveDataManager.LoadListValueWithKey<bool>("B9gG7he7gg");
		// Marking index 1 of this list true is enough to open the mission scene.
		heard[1] = true;
		SaveDataManager.SaveListValueWithKey("B9gG7he7gg", heard);
		Do("tap MainSceneManager.ToMissionScene", "wait 1");
		Assert.Equal("MissionPreparationScene", Application.loadedLevelName);

		SaveDataManager.SaveIntValueWithKey("GEYEwa8G1e", 1);
		// Cleared first, so the assertion shows the shop turning it on when it loads.
		ShopSceneManager.IsPlayVoice = false;
		Do("scene MainScene", "wait 0.1", "tap MainSceneManager.ToShopScene", "wait 1");
		Assert.Equal("ShopScene", Application.loadedLevelName);
		Assert.True(ShopSceneManager.IsPlayVoice);
	}

	[Fact]
	public void TheStatusBarsFollowStaminaAndExp()
	{
		SignUp();
		Do("tap InformationView.Close", "wait 1", "tap UserStatusView.AddStamina -5");
		UserStatusView usv = Live<UserStatusView>();
		// Signing up starts with 11 stamina, so -5 leaves 6/11. The label changes at once, while
		// the bar only moves toward 6/11 ≈ 0.545 over the next fraction of a second.
		Assert.Equal("6/11", usv.stmCurrent.text);
		Assert.InRange(usv.stmView.fillAmount, 6f / 11 + 0.01f, 0.99f);
		Do("wait 0.2");
		Assert.Equal(6f / 11, usv.stmView.fillAmount, 3);

		Do("tap UserStatusView.AddExp 30", "wait 0.5");
		// The first rank-up is at 50 EXP: 30 leaves 20 to go, and the bar fills toward 30/50 =
		// 0.6, reaching it about a second after the tap.
		Assert.Equal("あと 20 EXP", usv.curtExpLabel.text);
		Assert.InRange(usv.expView.fillAmount, 0.05f, 0.55f);
		Do("wait 0.6");
		Assert.Equal(0.6f, usv.expView.fillAmount, 3);
		Assert.Equal(30, SaveDataManager.LoadIntValueWithKey("userExp"));

		// 166 passes both 50 and 150: two rank-ups, each raising and refilling stamina.
		Do("tap UserStatusView.AddExp 136");
		// 30 + 136 = 166. The next threshold, 300, leaves 134 to go, and each rank-up adds one to
		// the stamina cap, so 11 becomes 13, refilled.
		Assert.Equal("ランク 3 13/13 あと 134 EXP", usv.rankLabel.text + " " + usv.stmCurrent.text + " " + usv.curtExpLabel.text);
	}

	/// <summary>The notice cell whose title label reads so (the banner's is empty).</summary>
	static infoCellItem Cell(string title)
	{
		// Reads the first infoCellItem on each tagged object. It returns null when no title
		// matches, and a caller reading a field of that null then throws.
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("InfoCellItem"))
			if (go.GetComponents<infoCellItem>()[0].TitleLabel.text == title) return go.GetComponents<infoCellItem>()[0];
		return null;
	}
}
